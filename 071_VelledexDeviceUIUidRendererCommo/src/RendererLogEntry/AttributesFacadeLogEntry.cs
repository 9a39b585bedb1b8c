using System.Collections.Generic;
using System.Diagnostics;

namespace Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry
{
    /// <summary>
    /// Derives from UidRendererLogEntry, so each entry carries "UidRenderer" followed by
    /// "AttributesFacade".
    /// </summary>
    public class AttributesFacadeLogEntry : UidRendererLogEntry
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AttributesFacadeLogEntry"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="categoriesToLog">The categories to log.</param>
        /// <param name="severity">The severity.</param>
        public AttributesFacadeLogEntry( string message, IEnumerable<string> categoriesToLog, TraceEventType severity )
            : base( message, categoriesToLog, severity )
        {
            // Runs after the base constructors, so this tag follows any caller categories and
            // "UidRenderer".
            this.Categories.Add( "AttributesFacade" );
        }
    }
}
