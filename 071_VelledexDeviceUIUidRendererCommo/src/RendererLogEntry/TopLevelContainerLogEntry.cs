using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry
{
	/// <summary>
	/// Derives from UidRendererLogEntry, so entries carry "UidRenderer" then "TopLevelContainer".
	/// Unlike ContainerLogEntry, no container label is taken.
	/// </summary>
	public class TopLevelContainerLogEntry : UidRendererLogEntry
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="TopLevelContainerLogEntry"/> class.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="severity">The severity.</param>
		public TopLevelContainerLogEntry( string message, TraceEventType severity )
			: base( message, severity )
		{
			this.Categories.Add( "TopLevelContainer" );
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="TopLevelContainerLogEntry"/> class.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="categoriesToLog">The categories to log.</param>
		/// <param name="severity">The severity.</param>
		public TopLevelContainerLogEntry( string message, IEnumerable<string> categoriesToLog, TraceEventType severity )
			: base( message, categoriesToLog, severity )
		{
			// This follows the caller's categories and "UidRenderer".
			this.Categories.Add( "TopLevelContainer" );
		}
	}
}
