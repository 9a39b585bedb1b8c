using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.DeviceScreens.Common.Logging
{
    /// <summary>
    /// Device Screen log entry class
    /// </summary>
    public class DeviceScreenLogEntry : LogEntry
    {
        /// <summary>
        /// Device Screen Log entry constructor
        /// </summary>
        /// <param name="message">log message</param>
        /// <param name="severity">log entry severity</param>
        public DeviceScreenLogEntry(string message, TraceEventType severity)
            : base(message, severity)
        {
            // Runs after the base constructor, so the fixed tag is added to the categories the
            // base has already set up. Anything that routes or filters on this name must use this
            // exact string.
            Categories.Add("DeviceScreen");
        }

        /// <summary>
        /// Device Screen Log entry constructor
        /// </summary>
        /// <param name="systemId">log system id</param>
        /// <param name="message">log message</param>
        /// <param name="categoriesToLog">log categories</param>
        /// <param name="severity">log entry severity</param>
        public DeviceScreenLogEntry(SystemId systemId, string message, IEnumerable<string> categoriesToLog, TraceEventType severity)
            : base(message, categoriesToLog, severity)
        {
            // This overload tags with the system id only, not "DeviceScreen". The id goes in after
            // the caller's categories, so it comes last.
            Categories.Add(systemId.ToString());
        }
    }
}
