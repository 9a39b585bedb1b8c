using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry
{
    /// <summary>
    /// Built on ContainerLogEntry, so "Container" always comes before "GroupContainer".
    /// </summary>
    public class GroupContainerLogEntry : ContainerLogEntry
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GroupContainerLogEntry"/> class.
        /// </summary>
        /// <param name="containerLabel">The container label.</param>
        /// <param name="message">The message.</param>
        /// <param name="severity">The severity.</param>
        public GroupContainerLogEntry( string containerLabel, string message, TraceEventType severity ) : base ( containerLabel, message, severity )
        {
            this.Categories.Add( "GroupContainer" );
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupContainerLogEntry"/> class.
        /// </summary>
        /// <param name="containerLabel">The container label.</param>
        /// <param name="message">The message.</param>
        /// <param name="severity">The severity.</param>
        /// <param name="categoriesToLog">The categories to log.</param>
        public GroupContainerLogEntry( string containerLabel, string message, IEnumerable<string> categoriesToLog, TraceEventType severity )
            : base( message, categoriesToLog, severity )
        {
            this.Categories.Add( "GroupContainer" );
            this.Categories.Add( containerLabel );
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GroupContainerLogEntry"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="categoriesToLog">The categories to log.</param>
        /// <param name="severity">The severity.</param>
        public GroupContainerLogEntry( string message, IEnumerable<string> categoriesToLog, TraceEventType severity )
            : base( message, categoriesToLog, severity )
        {
            // This overload has no label, so only the generic tags are added.
            this.Categories.Add( "GroupContainer" );
        }
    }
}
