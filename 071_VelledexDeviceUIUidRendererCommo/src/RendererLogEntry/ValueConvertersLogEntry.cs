using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry
{
    /// <summary>
    /// Accepts an object message and needs a category list. It derives straight from LogEntry, so
    /// there is no "UidRenderer" tag.
    /// </summary>
    public class ValueConvertersLogEntry : LogEntry
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ValueConvertersLogEntry"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="categoriesToLog">The categories to log.</param>
        /// <param name="severity">The severity.</param>
        public ValueConvertersLogEntry( object message, IEnumerable<string> categoriesToLog, TraceEventType severity )
            : base( message, categoriesToLog, severity )
        {
            // This is appended after the caller's categories.
            this.Categories.Add( "ValueConverters" );
        }
    }
}
