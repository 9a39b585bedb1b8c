using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry
{
    /// <summary>
    /// Derives straight from LogEntry, not UidRendererLogEntry, so chart entries never carry the
    /// "UidRenderer" tag.
    /// </summary>
    public class ChartLogEntry : LogEntry
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ChartLogEntry"/> class with Information severity.
        /// </summary>
        /// <param name="message">The message.</param>
        public ChartLogEntry( string message )
            : this( message, TraceEventType.Information )
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ChartLogEntry"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="severity">The severity.</param>
        public ChartLogEntry( string message, TraceEventType severity )
            : base( message, severity )
        {
            this.Categories.Add( "Chart" );
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ChartLogEntry"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="categoriesToLog">The categories to log.</param>
        /// <param name="severity">The severity.</param>
        public ChartLogEntry( string message, IEnumerable<string> categoriesToLog, TraceEventType severity )
            : base( message, categoriesToLog, severity )
        {
            // Added after the caller's categories, so a caller that already passes "Chart" ends up
            // with it twice.
            this.Categories.Add( "Chart" );
        }
    }
}
