using System.Collections.Generic;
using System.Diagnostics;

using Velledex.CCS.Common.Data;

namespace Velledex.CCS.UipHosting.UipRenderer.Logging
{
    /// <summary>
    /// Represents an entry to log for the UIP Renderer window shell.
    /// </summary>
    public class UipWindowShellLogEntry : UipRendererLogEntry
    {
        /// <summary>
        /// Constructor for when the logger service is used by someone that doesn't natively
        /// use a LogEntry type themselves.
        /// </summary>
        /// <param name="message">Message to log to the system.</param>
        /// <param name="severity">Severity.</param>
        public UipWindowShellLogEntry(object message, List<string> categories, Dictionary<string, object> extendedProperties, TraceEventType severity) : base(message, categories, extendedProperties, severity)
        {
            // Tags every window shell entry with a fixed category, appended after any caller
            // categories; the overload taking system and UIP ids also passes through here first.
            Categories.Add("UipWindowShell");
        }

        /// <summary>
        /// Constructor for when the logger service is used by someone that doesn't natively
        /// use a LogEntry type themselves.
        /// </summary>
        /// <param name="message">Message to log to the system.</param>
        /// <param name="severity">Severity.</param>
        public UipWindowShellLogEntry(object message, List<string> categories, TraceEventType severity) : this(message, categories, null, severity)
        {

        }

        /// <summary>
        /// Constructor for when the logger service is used by someone that doesn't natively
        /// use a LogEntry type themselves.
        /// </summary>
        /// <param name="message">Message to log to the system.</param>
        /// <param name="severity">Severity.</param>
        public UipWindowShellLogEntry(object message, TraceEventType severity) : this(message, null, severity)
        {

        }

        /// <summary>
        /// Chains to the two-argument overload, so the entry ends up with the "UipWindowShell"
        /// category followed by the system id and then the UIP id.
        /// </summary>
        public UipWindowShellLogEntry(object message, SystemId systemId, System.Guid uipId, TraceEventType severity) : this(message, null, severity)
        {
            Categories.Add(systemId.ToString());
            Categories.Add(uipId.ToString());
        }
    }
}
