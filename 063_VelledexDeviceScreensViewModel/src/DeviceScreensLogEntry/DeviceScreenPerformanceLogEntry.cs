/*
 * Log entry that adds the DeviceScreensPerformance category to the caller's categories; entries
 * deriving from it, such as NodeModelHandlerLogEntry, carry this tag as well.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.DeviceScreensLogEntry
{
    public class DeviceScreenPerformanceLogEntry : LogEntry
    {


        public DeviceScreenPerformanceLogEntry(object message, IEnumerable<string> categoriesToLog, TraceEventType severity) : base(message, categoriesToLog, severity)
        {
            base.Categories.Add("DeviceScreensPerformance");
        }
    }
}
