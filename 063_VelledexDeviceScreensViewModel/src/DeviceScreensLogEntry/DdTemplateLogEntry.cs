/*
 * Log entry built from a message and severity alone, with the DdTemplate category added to the
 * base entry's categories.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using System.Diagnostics;

namespace Velledex.DeviceScreens.ViewModel.DeviceScreensLogEntry
{
    public class DdTemplateLogEntry : LogEntry
    {
        public DdTemplateLogEntry(object message, TraceEventType severity) : base(message, severity)
        {
            base.Categories.Add("DdTemplate");
        }
    }
}
