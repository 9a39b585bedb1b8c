using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry
{
	/// <summary>
	/// Entries are tagged "UidRenderer", then "Container", then the label when one is given.
	/// </summary>
	public class ContainerLogEntry : UidRendererLogEntry
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ContainerLogEntry"/> class.
		/// </summary>
		/// <param name="containerLabel">The container label.</param>
		/// <param name="message">The message.</param>
		/// <param name="severity">The severity.</param>
		public ContainerLogEntry( string containerLabel, string message, TraceEventType severity )
			: base( message, severity )
		{
			// "Container" goes in before the label, so the generic tag always precedes the
			// specific container's tag.
			this.Categories.Add( "Container" );
			// The label is added unchecked, so whatever the caller passes, null or empty included,
			// becomes a category.
			this.Categories.Add( containerLabel );
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ContainerLogEntry"/> class.
		/// </summary>
		/// <param name="containerLabel">The container label.</param>
		/// <param name="message">The message.</param>
		/// <param name="severity">The severity.</param>
		/// <param name="categoriesToLog">The categories to log.</param>
		public ContainerLogEntry( string containerLabel, string message, IEnumerable<string> categoriesToLog, TraceEventType severity )
			: base( message, categoriesToLog, severity )
		{
			this.Categories.Add( "Container" );
			this.Categories.Add( containerLabel );
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ContainerLogEntry"/> class.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="categoriesToLog">The categories to log.</param>
		/// <param name="severity">The severity.</param>
		public ContainerLogEntry( string message, IEnumerable<string> categoriesToLog, TraceEventType severity )
			: base( message, categoriesToLog, severity )
		{
			this.Categories.Add( "Container" );
		}
	}
}
