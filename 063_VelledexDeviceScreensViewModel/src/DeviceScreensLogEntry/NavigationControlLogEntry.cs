using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.DeviceScreensLogEntry
{
    /// <summary>
    /// Inherits the "DeviceScreensPerformance" tag, so each entry carries both that and
    /// "NavigationControl".
    /// </summary>
    public class NavigationControlLogEntry : DeviceScreenPerformanceLogEntry
    {
        public NavigationControlLogEntry(object message, IEnumerable<string> categoriesToLog, TraceEventType severity) : base(message, categoriesToLog, severity)
        {
            base.Categories.Add("NavigationControl");
        }

        /// <summary>
        /// Initializes an entry with the message alone, at the default severity.
        /// </summary>
        public NavigationControlLogEntry(object message) : this(message, new List<string>(), DefaultSeverity)
        {
        }

        /// <summary>
        /// Initializes an entry with the message and categories, at the default severity.
        /// </summary>
        public NavigationControlLogEntry(object message, IEnumerable<string> categoriesToLog) : this(message, categoriesToLog, DefaultSeverity)
        {
        }

        /// <summary>
        /// Starts a timed trace of the named method; each WriteTraceLogEntry logs a step with the
        /// milliseconds since this entry was made.
        /// </summary>
        public NavigationControlLogEntry(ILogger logger, string methodName) : this(methodName, new List<string>(), TraceEventType.Verbose)
        {
            this.logger = logger;
            this.stopwatch = Stopwatch.StartNew();
        }

        private readonly ILogger logger;
        private readonly Stopwatch stopwatch;

        /// <summary>
        /// Logs the given step of the traced method with the time elapsed since the trace started.
        /// </summary>
        public void WriteTraceLogEntry(string step)
        {
            this.logger.Log(new NavigationControlLogEntry(string.Format("{0}: {1} after {2} ms", Message, step, this.stopwatch.ElapsedMilliseconds),
                new List<string>(), TraceEventType.Verbose));
        }
    }
}
