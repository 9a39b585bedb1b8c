using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry
{
    /// <summary>
    /// Derives from LogEntry, so critical parameters screen entries are not tagged "UidRenderer".
    /// </summary>
    public class CriticalParametersLogEntry : LogEntry
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CriticalParametersLogEntry"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="severity">The severity.</param>
        public CriticalParametersLogEntry( string message, TraceEventType severity )
            : base( message, severity )
        {
            // This is the only category added when the caller passes none.
            this.Categories.Add( "CriticalParameters" );
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CriticalParametersLogEntry"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="categoriesToLog">The categories to log.</param>
        /// <param name="severity">The severity.</param>
        public CriticalParametersLogEntry( string message, IEnumerable<string> categoriesToLog, TraceEventType severity )
            : base( message, categoriesToLog, severity )
        {
            // Appended after the caller's categories. A duplicate of a caller-supplied tag is not
            // filtered here.
            this.Categories.Add( "CriticalParameters" );
        }
    }
}
