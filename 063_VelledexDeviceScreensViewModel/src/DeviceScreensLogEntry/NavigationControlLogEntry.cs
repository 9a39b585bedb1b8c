using System.Collections.Generic;
using System.Diagnostics;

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
    }
}
