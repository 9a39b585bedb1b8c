using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry
{
	/// <summary>
	/// Base entry for renderer logging. Subclasses add their own tag after "UidRenderer", so the
	/// tags run from general to specific.
	/// </summary>
	public class UidRendererLogEntry : LogEntry
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="UidRendererLogEntry" /> class.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="severity">The severity.</param>
		public UidRendererLogEntry( string message, TraceEventType severity )
			: base( message, severity )
		{
			// Without caller categories, "UidRenderer" is the first tag added here.
			this.Categories.Add( "UidRenderer" );
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="UidRendererLogEntry"/> class.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="categoriesToLog">The categories to log.</param>
		/// <param name="severity">The severity.</param>
		public UidRendererLogEntry( string message, IEnumerable<string> categoriesToLog, TraceEventType severity )
			: base( message, categoriesToLog, severity )
		{
			// Appended after the caller's categories, so it follows whatever the caller passed.
			this.Categories.Add( "UidRenderer" );
		}
	}
}
