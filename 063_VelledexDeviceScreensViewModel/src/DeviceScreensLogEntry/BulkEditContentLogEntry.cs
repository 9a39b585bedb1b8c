/*
 * Log entry that passes the caller's message, categories and severity to the base and then adds
 * the BulkEditContent category.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.DeviceScreensLogEntry
{
    public class BulkEditContentLogEntry : LogEntry
    {
        public BulkEditContentLogEntry(object message, IEnumerable<string> categoriesToLog, TraceEventType severity) : base(message, categoriesToLog, severity)
        {
            base.Categories.Add("BulkEditContent");
        }
    }
}
