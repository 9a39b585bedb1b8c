/*
 * Log entry for container comparisons: each constructor first runs the compare base, which adds
 * "Compare", then appends "Container", so the entry carries both tags in that order.
 */
using System.Collections.Generic;
using System.Diagnostics;

using Velledex.CCS.Common.Logging.Interfaces;


namespace Velledex.DeviceUI.Compare.Common.LogEntry
{
    public class CompareContainerLogEntry : CompareLogEntry
    {
        #region Constructors and Destructors

        public CompareContainerLogEntry(string message, TraceEventType severity)
            : base(message, severity)
        {
            Categories.Add("Container");
        }

        public CompareContainerLogEntry(string message, IEnumerable<string> categoriesToLog, TraceEventType severity)
            : base(message, categoriesToLog, severity)
        {
            Categories.Add("Container");
        }

        #endregion
    }
}
