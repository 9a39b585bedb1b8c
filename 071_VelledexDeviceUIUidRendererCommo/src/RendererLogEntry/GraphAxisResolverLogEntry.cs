using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry
{
    /// <summary>
    /// Derives from GraphLogEntry, so entries carry "Graph" followed by "GraphAxisResolver". They
    /// never carry "UidRenderer".
    /// </summary>
    public class GraphAxisResolverLogEntry : GraphLogEntry
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GraphAxisResolverLogEntry"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="severity">The severity.</param>
        public GraphAxisResolverLogEntry( string message, TraceEventType severity )
            : base( message, severity )
        {
            this.Categories.Add( "GraphAxisResolver" );
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="GraphAxisResolverLogEntry"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="categoriesToLog">The categories to log.</param>
        /// <param name="severity">The severity.</param>
        public GraphAxisResolverLogEntry( string message, IEnumerable<string> categoriesToLog, TraceEventType severity )
            : base( message, categoriesToLog, severity )
        {
            // Added after the base adds "Graph" to the caller's categories. For example, passing
            // ["X"] gives X, Graph, GraphAxisResolver.
            this.Categories.Add( "GraphAxisResolver" );
        }
    }
}
