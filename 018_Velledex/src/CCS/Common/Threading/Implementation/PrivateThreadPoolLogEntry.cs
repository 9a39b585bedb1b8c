using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.CCS.Common.Threading.Implementation
{
    /// <summary>
    /// Log entry written by the private thread pool, in the "General" and "PrivateThreadPool" categories.
    /// </summary>
    public class PrivateThreadPoolLogEntry : LogEntry
    {
        public PrivateThreadPoolLogEntry(string message, TraceEventType severity)
            : base(message, new List<string> { LoggerCategories.General, "PrivateThreadPool" }, severity)
        {
        }
    }
}
