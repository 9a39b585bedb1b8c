using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry
{
	/// <summary>
	/// Derives from UidRendererLogEntry, so entries carry "UidRenderer" then "Parameter".
	/// </summary>
	public class ParameterLogEntry : UidRendererLogEntry
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ParameterLogEntry"/> class.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="severity">The severity.</param>
		public ParameterLogEntry( string message, TraceEventType severity )
			: base( message, severity )
		{
			this.Categories.Add( "Parameter" );
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ParameterLogEntry"/> class.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="categoriesToLog">The categories to log.</param>
		/// <param name="severity">The severity.</param>
		public ParameterLogEntry( string message, IEnumerable<string> categoriesToLog, TraceEventType severity )
			: base( message, categoriesToLog, severity )
		{
			// Appended after the caller's categories and "UidRenderer".
			this.Categories.Add( "Parameter" );
		}
	}
}
