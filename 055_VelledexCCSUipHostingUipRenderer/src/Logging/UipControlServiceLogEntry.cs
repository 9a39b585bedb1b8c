/*
 * Builds renderer log entries for the control service. Each constructor chains to the
 * four-argument one, which lets UipRendererLogEntry add UipRenderer and then adds one more
 * category.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.CCS.UipHosting.UipRenderer.Logging
{
    public class UipControlServiceLogEntry : UipRendererLogEntry
    {
        #region Constructor

        public UipControlServiceLogEntry(object message, List<string> categories, Dictionary<string, object> extendedProperties, TraceEventType severity) : base(message, categories, extendedProperties, severity)
        {
            // The added tag is the UipStandardAction string, the same one UipFrameLogEntry adds,
            // so a filter on that category matches entries of both classes.
            this.Categories.Add("UipStandardAction");
        }

        public UipControlServiceLogEntry(object message, List<string> categories, TraceEventType severity) : this(message, categories, null, severity)
        { }

        public UipControlServiceLogEntry(object message, TraceEventType severity) : this(message, null, severity)
        { }

        #endregion Constructor
    }
}
