/*
 * Builds renderer log entries tagged UipCustomAction. The shorter constructors pass null for
 * categories or extended properties and chain to the four-argument one, which adds this tag after
 * UipRendererLogEntry has added UipRenderer.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.CCS.UipHosting.UipRenderer.Logging
{
    public class UipCustomActionLogEntry : UipRendererLogEntry
    {
        #region Constructor

        public UipCustomActionLogEntry(object message, List<string> categories, Dictionary<string, object> extendedProperties, TraceEventType severity) : base(message, categories, extendedProperties, severity)
        {
            // Same string as UipRendererLoggingCategories.UipCustomAction, so that constant
            // matches these entries.
            this.Categories.Add("UipCustomAction");
        }

        public UipCustomActionLogEntry(object message, List<string> categories, TraceEventType severity) : this(message, categories, null, severity)
        { }

        public UipCustomActionLogEntry(object message, TraceEventType severity) : this(message, null, severity)
        { }

        #endregion Constructor
    }
}
