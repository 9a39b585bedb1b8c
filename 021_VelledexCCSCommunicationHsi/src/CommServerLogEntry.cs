namespace Velledex.CCS.Communication.Hsi.FDICommServer.Common
{
    using Velledex.CCS.Common.Data;
    using Velledex.CCS.Common.Logging.Interfaces;
    using System.Collections.Generic;
    using System.Diagnostics;

    /// <summary>
    /// Log a message needed for debugging or for audit purposes.
    /// </summary>
    public class CommServerLogEntry : LogEntry
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CommServerLogEntry"/> class.
        /// </summary>
        /// <param name="message">Message to write to log.</param>
        /// <param name="severity">Severity of exception.</param>
        public CommServerLogEntry(string message, TraceEventType severity)
            : base(message, severity)
        {
            // Every entry carries these two fixed categories so all server messages can be
            // filtered together; they are added after whatever the base constructor has set.
            this.Categories.Add("FDI Comm Server");
            this.Categories.Add("Communication");
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CommServerLogEntry"/> class.
        /// </summary>
        /// <param name="name">name of the log specifically related to the HSI client</param>
        /// <param name="message">Message to write to log.</param>
        /// <param name="severity">Severity of exception.</param>
        public CommServerLogEntry(SystemId name, string message, TraceEventType severity)
            : this(message, severity)
        {
            // The system id is added as its formatted text, after the two fixed categories, so it
            // is always the third category here.
            this.Categories.Add(string.Format("{0}", name));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CommServerLogEntry"/> class.
        /// </summary>
        /// <param name="message">Message to write to log.</param>
        /// <param name="categoryToLog">Category to log.</param>
        /// <param name="severity">Severity of exception.</param>
        public CommServerLogEntry(string message, string categoryToLog, TraceEventType severity)
            : base(message, new List<string> { categoryToLog }, severity)
        {
            // The caller's category is passed to the base first, so it comes before the two fixed
            // categories in the list.
            this.Categories.Add("FDI Comm Server");
            this.Categories.Add("Communication");
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CommServerLogEntry"/> class.
        /// </summary>
        /// <param name="name">name of the log specifically related to the HSI client</param>
        /// <param name="message">Message to write to log.</param>
        /// <param name="categoryToLog">Category to log.</param>
        /// <param name="severity">Severity of exception.</param>
        public CommServerLogEntry(string name, string message, string categoryToLog, TraceEventType severity)
            : this(message, categoryToLog, severity)
        {
            // A null name is stored as an empty category rather than a null entry, so the list
            // never holds null from this parameter.
            this.Categories.Add(name ?? string.Empty);
        }
    }
}
