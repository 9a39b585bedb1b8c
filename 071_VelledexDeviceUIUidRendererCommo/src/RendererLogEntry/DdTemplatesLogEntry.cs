using System.Diagnostics;
using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry
{
    /// <summary>
    /// Has only a single constructor with no category list, so "DdTemplates" is always the only tag
    /// added by this type.
    /// </summary>
    public class DdTemplatesLogEntry : LogEntry
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DdTemplatesLogEntry"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="severity">The severity.</param>
        public DdTemplatesLogEntry( string message, TraceEventType severity )
            : base( message, severity )
        {
            this.Categories.Add( "DdTemplates" );
        }
    }
}
