/*
 * Base log entry for comparisons: both constructors forward the message, severity and any extra
 * categories to LogEntry, then add "Compare", which the container and parameter entries inherit
 * before adding their own tag.
 */
using System.Collections.Generic;
using System.Diagnostics;

using Velledex.CCS.Common.Logging.Interfaces;


namespace Velledex.DeviceUI.Compare.Common.LogEntry
{
    public class CompareLogEntry : Velledex.CCS.Common.Logging.Interfaces.LogEntry
    {
        #region Constructors and Destructors

        public CompareLogEntry(string message, TraceEventType severity)
            : base(message, severity)
        {
            Categories.Add("Compare");
        }

        public CompareLogEntry(string message, IEnumerable<string> categoriesToLog, TraceEventType severity)
            : base(message, categoriesToLog, severity)
        {
            Categories.Add("Compare");
        }

        #endregion
    }
}
