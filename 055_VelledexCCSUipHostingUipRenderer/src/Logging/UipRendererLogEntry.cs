/*
 * Base log entry for the renderer, from which UipFrameLogEntry, UipProgressLogEntry and the other
 * renderer entries derive. Its four-argument constructor adds the UipRenderer category after
 * LogEntry has taken the message, categories, extended properties and severity.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Velledex.CCS.UipHosting.UipRenderer.Logging
{
    public class UipRendererLogEntry : Velledex.CCS.Common.Logging.Interfaces.LogEntry
    {
        #region Constructor

        public UipRendererLogEntry(object message, List<string> categories, Dictionary<string, object> extendedProperties, TraceEventType severity) : base(message, categories, extendedProperties, severity)
        {
            this.Categories.Add("UipRenderer");
        }
        public UipRendererLogEntry(object message, List<string> categories, TraceEventType severity): this(message, categories, null, severity)
        { }

        /// <summary>
        /// Passes null for both categories and extended properties by way of the three-argument
        /// constructor.
        /// </summary>
        public UipRendererLogEntry(object message, TraceEventType severity) : this(message, null, severity)
        { }

        #endregion Constructor
    }
}
