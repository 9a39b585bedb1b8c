using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry
{
    /// <summary>
    /// This is the parent of the graph refresh and axis resolver entries. It derives straight from
    /// LogEntry.
    /// </summary>
    public class GraphLogEntry : LogEntry
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GraphLogEntry"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="severity">The severity.</param>
        public GraphLogEntry( string message, TraceEventType severity )
            : base( message, severity )
        {
            this.Categories.Add( "Graph" );
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GraphLogEntry"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="categoriesToLog">The categories to log.</param>
        /// <param name="severity">The severity.</param>
        public GraphLogEntry( string message, IEnumerable<string> categoriesToLog, TraceEventType severity )
            : base( message, categoriesToLog, severity )
        {
            // Comes after the caller's categories and before any subclass tag.
            this.Categories.Add( "Graph" );
        }
    }
}
