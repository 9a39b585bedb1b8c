/*
 * Performance log entry whose constructor adds NodeModelHandler after the base constructor has
 * added DeviceScreensPerformance, so it carries both.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Velledex.DeviceScreens.ViewModel.DeviceScreensLogEntry
{
    public class NodeModelHandlerLogEntry : DeviceScreenPerformanceLogEntry
    {
        public NodeModelHandlerLogEntry(object message, IEnumerable<string> categoriesToLog, TraceEventType severity) : base(message, categoriesToLog, severity)
        {
            base.Categories.Add("NodeModelHandler");
        }
    }
}
