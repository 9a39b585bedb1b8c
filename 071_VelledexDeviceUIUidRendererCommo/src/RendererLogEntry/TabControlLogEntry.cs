using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry
{
    /// <summary>
    /// Its only constructor accepts an object message rather than a string, and it derives straight
    /// from LogEntry.
    /// </summary>
    public class TabControlLogEntry : LogEntry
    {
       
        /// <summary>
        /// Initializes a new instance of the <see cref="TabControlLogEntry"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="categoriesToLog">The categories to log.</param>
        /// <param name="severity">The severity.</param>
        public TabControlLogEntry( object message, IEnumerable<string> categoriesToLog, TraceEventType severity )
            : base( message, categoriesToLog, severity )
        {
            // This is appended after the caller's categories. No "UidRenderer" tag is added.
            this.Categories.Add( "TabControl" );
        }
    }
}
