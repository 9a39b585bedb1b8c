/*
 * Builds renderer log entries tagged UipMessageBoxService. The shorter constructors chain to the
 * four-argument one, which adds the tag after UipRendererLogEntry adds UipRenderer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Data;

namespace Velledex.CCS.UipHosting.UipRenderer.Logging
{
    public class UipMessageBoxServiceLogEntry : UipRendererLogEntry
    {
        #region Constructor

        public UipMessageBoxServiceLogEntry(object message, List<string> categories, Dictionary<string, object> extendedProperties, TraceEventType severity) : base(message, categories, extendedProperties, severity)
        {
            this.Categories.Add("UipMessageBoxService");
        }
        public UipMessageBoxServiceLogEntry(object message, List<string> categories, TraceEventType severity): this(message, categories, null, severity)
        { }

        public UipMessageBoxServiceLogEntry(object message, TraceEventType severity) : this(message, null, severity)
        { }

        /// <summary>
        /// Chains straight to the base class rather than to this class's own constructors, so it
        /// must add the UipMessageBoxService tag itself before the identifiers. The result is
        /// UipRenderer, UipMessageBoxService, system id, UIP id.
        /// </summary>
        public UipMessageBoxServiceLogEntry(object message, SystemId systemId, Guid uipId, TraceEventType severity) : base(message, null, severity)
        {
            this.Categories.Add("UipMessageBoxService");
            this.Categories.Add(systemId.ToString());
            this.Categories.Add(uipId.ToString());
        }

        #endregion Constructor
    }
}
