/*
 * Log entry that prefixes the message with the given name and tags it with both that name and
 * "Diagnostics".
 */
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.CCS.Hsi.Async
{
    public class DiagnosticsLogEntry : LogEntry
    {
        public DiagnosticsLogEntry(string name, object message, TraceEventType severity)
            : base($"{name}: {message}", new List<string> { name, "Diagnostics" }, severity)
        {}
    }
}
