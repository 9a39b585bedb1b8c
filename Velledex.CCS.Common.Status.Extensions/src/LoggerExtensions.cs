using System.Diagnostics;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.CCS.Common.Status.Extensions
{
    /// <summary>
    /// Logs a message with a severity without building the log entry at the call site.
    /// </summary>
    public static class LoggerExtensions
    {
        public static void Log(this ILogger logger, string message, TraceEventType severity)
        {
            logger.Log(new LogEntry(message, severity));
        }

        /// <summary>Logs a message about a device; the device's system id is the entry's category.</summary>
        public static void Log(this ILogger logger, SystemId device, string message, TraceEventType severity)
        {
            logger.Log(new LogEntry(message, new[] { string.Format("{0}", device) }, severity));
        }
    }
}
