/*
 * Log entry for node selection in two forms: a message-only one tagged NodeSelectionLogEntry, and
 * one tagged with the given system id's text instead.
 */
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.DeviceScreensLogEntry
{
    public class NodeSelectionLogEntry : LogEntry
    {
        public NodeSelectionLogEntry(string message, TraceEventType severity) : base(message, severity)
        {
            base.Categories.Add("NodeSelectionLogEntry");
        }

        public NodeSelectionLogEntry(SystemId systemId, string message, IEnumerable<string> categoriesToLog, TraceEventType severity) : base(message, categoriesToLog, severity)
        {
            // A null ToString result becomes an empty category name.
            base.Categories.Add(systemId.ToString() ?? "");
        }

    }
}
