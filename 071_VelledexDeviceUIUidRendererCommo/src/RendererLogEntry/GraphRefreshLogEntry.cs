using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry
{
    /// <summary>
    /// Shares the "Graph" parent tag with the axis resolver entries, so filtering on "Graph" picks
    /// up both kinds.
    /// </summary>
    public class GraphRefreshLogEntry : GraphLogEntry
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GraphRefreshLogEntry"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="severity">The severity.</param>
        public GraphRefreshLogEntry( string message, TraceEventType severity )
            : base( message, severity )
        {
            // This follows "Graph", which the base constructor has already added.
            this.Categories.Add( "GraphRefresh" );
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GraphRefreshLogEntry"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="categoriesToLog">The categories to log.</param>
        /// <param name="severity">The severity.</param>
        public GraphRefreshLogEntry( string message, IEnumerable<string> categoriesToLog, TraceEventType severity )
            : base( message, categoriesToLog, severity )
        {
            this.Categories.Add( "GraphRefresh" );
        }
    }
}
