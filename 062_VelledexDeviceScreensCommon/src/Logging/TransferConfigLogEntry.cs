using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.DeviceScreens.Common.Logging
{
    /// <summary>
    /// Transfer Config log entry class
    /// </summary>
    public class TransferConfigLogEntry : LogEntry
    {
        /// <summary>
        /// Transfer Config Log entry constructor
        /// </summary>
        /// <param name="message">log message</param>
        /// <param name="severity">log entry severity</param>
        public TransferConfigLogEntry(string message, TraceEventType severity)
            : base(message, severity)
        {
            // Runs after the base constructor. Anything that filters on this name must use this
            // exact string.
            Categories.Add("TransferConfig");
        }

        /// <summary>
        /// Transfer Config Log entry constructor
        /// </summary>
        /// <param name="message">log message</param>
        /// <param name="categoriesToLog">log categories</param>
        /// <param name="severity">log entry severity</param>
        public TransferConfigLogEntry(string message, IEnumerable<string> categoriesToLog, TraceEventType severity)
            : base(message, categoriesToLog, severity)
        {
            // Unlike the other entry types, this overload keeps the fixed tag and has no system
            // id. The tag is added after the caller's categories.
            Categories.Add("TransferConfig");
        }
    }
}
