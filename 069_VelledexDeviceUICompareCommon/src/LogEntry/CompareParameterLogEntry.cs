/*
 * Log entry for parameter comparisons: the compare base adds "Compare" during construction, then
 * this class appends "Parameter", so the entry carries both tags in that order.
 */
using System.Collections.Generic;
using System.Diagnostics;

using Velledex.CCS.Common.Logging.Interfaces;


namespace Velledex.DeviceUI.Compare.Common.LogEntry
{
    public class CompareParameterLogEntry : CompareLogEntry
    {
        #region Constructors and Destructors

        public CompareParameterLogEntry(string message, TraceEventType severity)
            : base(message, severity)
        {
            Categories.Add("Parameter");
        }

        public CompareParameterLogEntry(string message, IEnumerable<string> categoriesToLog, TraceEventType severity)
            : base(message, categoriesToLog, severity)
        {
            Categories.Add("Parameter");
        }

        #endregion
    }
}
