using System.Collections.Generic;
using System.Diagnostics;

namespace Velledex.CCS.UipHosting.UipRenderer.Logging
{
    /// <summary>
    /// Represents an entry to log for the UipRenderer Standard Actions.
    /// </summary>
    public class UipStandardActionLogEntry : UipRendererLogEntry
    {
        /// <summary>
        /// Constructor for when the logger service is used by someone that doesn't natively
        /// use a LogEntry type themselves.
        /// </summary>
        /// <param name="message">Message to log to the system.</param>
        /// <param name="severity">Severity.</param>
        public UipStandardActionLogEntry(object message, List<string> categories, Dictionary<string, object> extendedProperties, TraceEventType severity) : base(message, categories, extendedProperties, severity)
        {
            // Tags every standard action entry with a fixed category, appended after any
            // categories the caller supplied, so these entries can be filtered as a group.
            Categories.Add("UipStandardAction");
        }

        /// <summary>
        /// Constructor for when the logger service is used by someone that doesn't natively
        /// use a LogEntry type themselves.
        /// </summary>
        /// <param name="message">Message to log to the system.</param>
        /// <param name="severity">Severity.</param>
        public UipStandardActionLogEntry(object message, List<string> categories, TraceEventType severity) : this(message, categories, null, severity)
        {

        }

        /// <summary>
        /// Constructor for when the logger service is used by someone that doesn't natively
        /// use a LogEntry type themselves.
        /// </summary>
        /// <param name="message">Message to log to the system.</param>
        /// <param name="severity">Severity.</param>
        public UipStandardActionLogEntry(object message, TraceEventType severity) : this(message, null, severity)
        {

        }
    }
}
