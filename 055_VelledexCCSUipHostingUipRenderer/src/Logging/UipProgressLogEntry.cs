/*
 * Builds renderer log entries tagged UipProgress. Every constructor chains down to the
 * four-argument one, so the tag is added once, after UipRenderer.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.CCS.UipHosting.UipRenderer.Logging
{
    public class UipProgressLogEntry : UipRendererLogEntry
    {
        #region Constructor

        public UipProgressLogEntry(object message, List<string> categories, Dictionary<string, object> extendedProperties, TraceEventType severity) : base(message, categories, extendedProperties, severity)
        {
            this.Categories.Add("UipProgress");
        }
        public UipProgressLogEntry(object message, List<string> categories, TraceEventType severity): this(message, categories, null, severity)
        { }

        /// <summary>
        /// Passes null categories, and the four-argument constructor still adds UipRenderer and
        /// UipProgress to the entry's Categories.
        /// </summary>
        public UipProgressLogEntry(object message, TraceEventType severity) : this(message, null, severity)
        { }

        #endregion Constructor
    }
}
