namespace Velledex.DeviceUI.BulkEdit.Implementation.BulkEditLogEntry
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using Velledex.CCS.Common.Logging.Interfaces;

    /// <summary>
    /// This class defines the information recorded in bulk edit log area for BulkEditMenu Log Entries.
    /// </summary>
    public class BulkEditMenuLogEntry : LogEntry
    {
        /// <summary>
        /// Initializes a new instance of the BulkEditMenuLogEntry class.
        /// </summary>
        /// <param name="message">The log message.</param>
        /// <param name="categoriesToLog">The categories to log.</param>
        /// <param name="severity">Severity type.</param>
        public BulkEditMenuLogEntry(object message, IEnumerable<string> categoriesToLog, TraceEventType severity)
            : base(message, categoriesToLog, severity)
        {
            // Every bulk edit entry, including the derived ones, gets this category after those
            // passed in; a duplicate already passed in is added again only if Categories allows
            // it.
            this.Categories.Add("BulkEditUidRenderer");
        }
    }
}
