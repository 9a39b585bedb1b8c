using System.Diagnostics;
using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.CCS.Configuration.EddWrapperSupport
{
    /// <summary>
    /// Logs a message under one category, as the service's console tracing does.
    /// </summary>
    public static class LoggerExtensions
    {
        public static void Log(this ILogger logger, string message, string category)
        {
            logger.Log(new LogEntry(message, new[] { category }, TraceEventType.Information));
        }
    }
}
