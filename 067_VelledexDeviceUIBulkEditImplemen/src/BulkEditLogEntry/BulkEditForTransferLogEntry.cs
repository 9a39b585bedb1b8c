namespace Velledex.DeviceUI.BulkEdit.Implementation.BulkEditLogEntry
{
    using System.Collections.Generic;
    using System.Diagnostics;

    /// <summary>
    /// This class defines the information recorded in bulk edit menu for ForTransfer Log Entries.
    /// </summary>
    public class BulkEditForTransferLogEntry : BulkEditMenuLogEntry
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BulkEditForTransferLogEntry" /> class.
        /// </summary>
        /// <param name="message">The log message.</param>
        /// <param name="categoriesToLog">The categories to log.</param>
        /// <param name="severity">Severity type.</param>
        public BulkEditForTransferLogEntry(object message, IEnumerable<string> categoriesToLog, TraceEventType severity)
            : base(message, categoriesToLog, severity)
        {
            // The base constructor runs first, so entries carry the categories passed in, then
            // "BulkEditUidRenderer", then "ForTransfer".
            this.Categories.Add("ForTransfer");
        }
    }
}
