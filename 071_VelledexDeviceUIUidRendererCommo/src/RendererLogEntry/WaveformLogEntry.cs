using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry
{
	/// <summary>
	/// Derives straight from LogEntry, so waveform entries carry no "UidRenderer" tag.
	/// </summary>
	public class WaveformLogEntry : LogEntry
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WaveformLogEntry"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="severity">The severity.</param>
        public WaveformLogEntry( string message, TraceEventType severity )
            : base( message, severity )
        {
            this.Categories.Add( "Waveform" );
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WaveformLogEntry"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="categoriesToLog">The categories to log.</param>
        /// <param name="severity">The severity.</param>
        public WaveformLogEntry( string message, IEnumerable<string> categoriesToLog, TraceEventType severity )
            : base( message, categoriesToLog, severity )
        {
            // This is appended after the caller's categories. A duplicate is not filtered.
            this.Categories.Add( "Waveform" );
        }
    }
}
