/*
 * Adapts log entries to a static framework logger. The constructor writes a header line and a
 * column line to the Error log. Each later entry goes through Log, which returns at once when
 * logging is off. When on, the bare message may go to the console, and a formatted line goes to
 * the Error log for critical, error and warning entries or to the Audit log for information and
 * verbose ones. LogFormat fills in the message and then calls Log.
 */
using Framework.Logger;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;

namespace Velledex.DeviceScreens.Common
{
    /// <summary>
    /// Cif logger
    /// </summary>
    public class CifLogger : ILogger
    {
        #region Private Fields

        /// <summary>
        /// Guards only the file-write switch, so lines from concurrent callers reach the framework
        /// logger one at a time; console output is written outside it.
        /// </summary>
        private readonly object _lock = new object();
        private readonly bool _shouldLog;
        private readonly bool _logToFile;
        private readonly bool _logToConsole;
        private readonly ILogs _logs;

        #endregion

        public CifLogger(ILogs logs, bool shouldLog, bool logToFile, bool logToConsole)
        {
            _logs = logs;
            _shouldLog = shouldLog;
            _logToFile = logToFile;
            _logToConsole = logToConsole;
            // Both header lines are written whether or not logging is enabled, because no flag is
            // checked here.
            Logger.Log(_logs.Error, $"======================Start of Log======================{Environment.NewLine}",  Array.Empty<object>());
            Logger.Log(_logs.Error, $"[category], [EventId], [Severity], [Priority], [Message]{Environment.NewLine}",  Array.Empty<object>());
        }

        #region ILogger Implementation

        /// <summary>
        /// Log
        /// </summary>
        /// <param name="entry"></param>
        public void Log(LogEntry entry)
        {
            if (!_shouldLog) return;

            if (_logToConsole)
            {
                Console.WriteLine(entry.Message);
            }

            if(_logToFile)
            {
                var toWrite = GetLogMessage(entry);

                lock (_lock)
                {
                    // Severities not listed, such as Start, Stop or Transfer, fall through the
                    // switch and are not written to file, though they still reach the console.
                    switch (entry.Severity)
                    {
                        case TraceEventType.Critical:
                        case TraceEventType.Error:
                        case TraceEventType.Warning:
                            Logger.Log(_logs.Error, toWrite,  Array.Empty<object>());
                            break;
                        case TraceEventType.Information:
                            Logger.Log(_logs.Audit, toWrite,  Array.Empty<object>());
                            break;
                        case TraceEventType.Verbose:
                            Logger.Log(_logs.Audit, toWrite,  Array.Empty<object>());
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Log format
        /// </summary>
        /// <param name="entry"></param>
        /// <param name="format"></param>
        /// <param name="args"></param>
        public void LogFormat(LogEntry entry, string format, params object[] args)
        {
            // Overwrites the caller's entry message, so the same entry object carries the
            // formatted text after the call.
            entry.Message = string.Format(format, args);
            Log(entry);
        }

        /// <summary>
        /// Should log
        /// </summary>
        /// <param name="entry"></param>
        /// <returns></returns>
        public bool ShouldLog(LogEntry entry)
        {
            // Ignores the entry and returns the constructor flag, so every entry gets the same
            // answer.
            return _shouldLog;
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Get log message format
        /// </summary>
        /// <param name="entry"></param>
        /// <returns></returns>
        private string GetLogMessage(LogEntry entry)
        {
            // For categories UI and Device, event id 5, severity Error, priority 1 and message
            // Ready, this yields Categories [UI, Device], EventId [5], Severity [Error], Priority
            // [1], Ready followed by a newline.
            return $"Categories [{GetCategories(entry.Categories.ToList())}], EventId [{entry.EventId}], Severity [{entry.Severity}], Priority [{entry.Priority}], {entry.Message}{Environment.NewLine}";
        }

        /// <summary>
        /// Get categories
        /// </summary>
        /// <param name="categories"></param>
        /// <returns></returns>
        private string GetCategories(IList<string> categories)
        {
            StringBuilder sb;
            int i;
            for (sb = new StringBuilder(), i = 0; i < categories.Count; i++)
            {
                // Each item after the first is prefixed with a comma and space; an empty list
                // yields an empty string.
                if (i > 0)
                {
                    sb.Append(", " + categories[i]);
                    continue;
                }

                sb.Append(categories[0]);
            }

            return sb.ToString();
        }

        #endregion
    }
}
