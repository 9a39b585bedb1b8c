using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Data;

namespace Velledex.CCS.UipHosting.UipRenderer.Logging
{
    /// <summary>
    /// Represents an entry to log for the UipRenderer ViewModel
    /// </summary>
    public class UipRendererViewModelLogEntry : UipRendererLogEntry
    {
        /// <summary>
        /// Constructor for when the logger service is used by someone that doesn't natively
        /// use a LogEntry type themselves.
        /// </summary>
        /// <param name="message">Message to log to the system.</param>
        /// <param name="severity">Severity.</param>
        public UipRendererViewModelLogEntry(object message, SystemId systemId, 
            System.Guid uipId, List<string> categories, Dictionary<string, object> extendedProperties, TraceEventType severity) : base(message, categories, extendedProperties, severity)
        {
            // The base constructor has already built Categories from the caller's list, so these
            // tags are appended after any categories the caller passed. Passing null categories
            // relies on the base to create the list before these calls.
            Categories.Add(systemId.ToString());
            Categories.Add(uipId.ToString());
        }

        /// <summary>
        /// Constructor for when the logger service is used by someone that doesn't natively
        /// use a LogEntry type themselves.
        /// </summary>
        /// <param name="message">Message to log to the system.</param>
        /// <param name="severity">Severity.</param>
        public UipRendererViewModelLogEntry(object message, SystemId systemId, System.Guid uipId, List<string> categories, TraceEventType severity) : this(message, systemId, uipId, categories, null, severity)
        {

        }

        /// <summary>
        /// Constructor for when the logger service is used by someone that doesn't natively
        /// use a LogEntry type themselves.
        /// </summary>
        /// <param name="message">Message to log to the system.</param>
        /// <param name="severity">Severity.</param>
        public UipRendererViewModelLogEntry(object message, SystemId systemId, System.Guid uipId, TraceEventType severity) : this(message, systemId, uipId, null, severity)
        {

        }
    }
}
