namespace Velledex.DeviceUI.BulkEdit.Implementation.BulkEditLogEntry
{
    using System.Collections.Generic;
    using System.Diagnostics;

    /// <summary>
    /// This class defines the information recorded in bulk edit UID view log area for OtherParameters Log Entries.
    /// </summary>
    public class BulkEditOtherParametersLogEntry : BulkEditMenuLogEntry
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BulkEditOtherParametersLogEntry" /> class.
        /// </summary>
        /// <param name="message">The log message.</param>
        /// <param name="categoriesToLog">The categories to log.</param>
        /// <param name="severity">Severity type.</param>
        public BulkEditOtherParametersLogEntry(object message, List<string> categoriesToLog, TraceEventType severity)
            : base(message, categoriesToLog, severity)
        {
            // Added after the base adds "BulkEditUidRenderer", so these entries match both the
            // general bulk edit category and "OtherParameters".
            this.Categories.Add("OtherParameters");
        }
    }
}
