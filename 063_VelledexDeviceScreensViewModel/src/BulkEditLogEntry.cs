#region Using Clauses

using System.Collections.Generic;
using System.Diagnostics;

using Velledex.CCS.Common.Logging.Interfaces;

#endregion

/// <summary>
/// Represents a log entry to be written.
/// </summary>
/// <seealso cref="LogEntry"/>
/// <inheritdoc/>
internal class BulkEditLogEntry : LogEntry
{
    #region Construction

    /// <summary>
    /// Initializes a new instance of the <see cref="BulkEditLogEntry"/> class.
    /// </summary>
    /// <param name="message">The message.</param>
    /// <param name="categories">The categories.</param>
    /// <param name="traceEventType">Type of the trace event.</param>
    public BulkEditLogEntry(object message, IEnumerable<string> categories, TraceEventType traceEventType)
        : base(message, categories, traceEventType)
    {
        //Add Category to Log Message
        this.Categories.Add("BulkEditDisplayArea");
    }

    #endregion
}
