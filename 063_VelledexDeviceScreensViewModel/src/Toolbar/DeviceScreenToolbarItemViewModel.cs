/*
 * Adapts an IDeviceScreenToolbarItem into a bindable toolbar button. The constructor copies the
 * item's name and converts its GDI+ bitmap icon into a WPF BitmapImage. It wraps the item's
 * command in an async command whose exceptions are logged, and builds a context menu view model,
 * which is an empty one when the item supplies no provider. Dispose releases the wrapped item when
 * it is disposable.
 */
namespace Velledex.DeviceScreens.ViewModel.Toolbar
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.IO;
	using System.Windows.Input;
	using System.Windows.Media.Imaging;

	using Velledex.DeviceScreens.Common.Interfaces;
	using Velledex.DeviceScreens.Common.ViewModels;
	using Velledex.DeviceScreens.Interfaces;
	using Velledex.Utilities.Common.Command;
	using Velledex.Utilities.Common.Interfaces;
	using Velledex.DeviceScreens.ViewModel.ContextMenu;
	using Velledex.CCS.Common.Logging.Interfaces;

	public class DeviceScreenToolbarItemViewModel : DeviceScreenBaseViewModel, IDeviceScreenToolbarItemViewModel
	{
		protected readonly IDeviceScreenToolbarItem ToolbarItem;
		protected readonly IEventAggregator Aggregator;
		private IContextMenuViewModel contextMenuProvider;
		private bool					isVisible;
		private bool disposed;
		private string? name;
		private ICommand? clickCommand;
		private BitmapImage? icon;

		public DeviceScreenToolbarItemViewModel(IDeviceScreenToolbarItem toolbarItem, IEventAggregator aggregator, ILogger logger, IDeviceScreenErrorHandler errorHandler)
			: base(logger, errorHandler)
		{
			if (toolbarItem == null)
			{
				throw new ArgumentNullException(nameof(toolbarItem));
			}

			Name = toolbarItem.Name;
			ToolbarItem = toolbarItem;
			Aggregator = aggregator;

			if (toolbarItem.Icon != null)
			{
				Icon = BitmapToBitmapImage(toolbarItem.Icon);
			}

			if (toolbarItem.Command != null)
			{
				// The lambda reads ToolbarItem.Command at click time, so the item's current
				// command is executed, not necessarily the one seen here.
				ClickCommand = new CommonAsyncCommand((o) => { Execute(ToolbarItem.Command); });
			}

			IsVisible = true;

			if (toolbarItem.GetContextMenuProvider() != null)
			{
				ContextMenuViewModel = new ContextMenuViewModel(logger, aggregator, toolbarItem.GetContextMenuProvider());
			}
			else
			{
				// A parameterless menu view model is used so ContextMenuViewModel is never left
				// null for bindings.
				ContextMenuViewModel = new ContextMenuViewModel();
			}
		}

		public IContextMenuViewModel ContextMenuViewModel
		{ 
			get => contextMenuProvider;
			set => RaiseAndSetIfChanged(nameof(ContextMenuViewModel), ref contextMenuProvider, value);
		}

		public bool IsVisible 
		{ 
			get => isVisible; 
			set => RaiseAndSetIfChanged(nameof(IsVisible), ref isVisible, value);
		}

		public string? Name 
		{ 
			get => name; 
			private set => RaiseAndSetIfChanged(nameof(Name), ref name, value);
		}

		public ICommand? ClickCommand
		{ 
			get => clickCommand; 
			private set => RaiseAndSetIfChanged(nameof(ClickCommand), ref clickCommand, value);
		}

		public BitmapImage? Icon
		{
			get => icon;
			protected set => RaiseAndSetIfChanged(nameof(Icon), ref icon, value);
		}

		/// <summary>
		/// Round-trips the bitmap through an in-memory PNG because WPF cannot bind a
		/// System.Drawing.Bitmap directly.
		/// </summary>
		private BitmapImage BitmapToBitmapImage(Bitmap image)
		{
			BitmapImage bitmapImage;
			using (MemoryStream stream = new MemoryStream())
			{
				image.Save(stream, ImageFormat.Png);
				// Saving leaves the stream positioned at its end; rewinding lets the decoder read
				// the image from the start.
				stream.Position = 0;
				bitmapImage = new BitmapImage();
				bitmapImage.BeginInit();
				bitmapImage.StreamSource = stream;
				// OnLoad decodes the whole image during EndInit, so the BitmapImage stays usable
				// after the using block disposes the stream.
				bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
				bitmapImage.EndInit();
			}
			return bitmapImage;
		}

		private void Execute(ICommand? command)
		{
			if (command != null)
			{
				try
				{
					command.Execute(null);
				}
				catch (Exception ex)
				{
					// Exceptions from the command are logged with the item's name and the
					// exception object rather than rethrown, so a failing tool does not escape the
					// click handler.
					var logEntry = new LogEntry($"Error launching {Name}", new List<string> { nameof(DeviceScreenToolbarItemViewModel) }, TraceEventType.Error);
					logEntry.ExtendedProperties.Add("Exception", ex);
					Logger?.Log(logEntry);
				}
			}
			else
			{
				// Only reachable if the item's Command became null after construction; Debug.Fail
				// acts only in debug builds.
				Debug.Fail("Command property is not set");
			}
		}

		protected override void Dispose(bool disposing)
		{
			// The disposed flag makes repeated calls no-ops, so the toolbar item and the base
			// class are each disposed at most once.
			if (!disposed)
			{
				if (disposing)
				{
					if (ToolbarItem is IDisposable disposable)
					{
						disposable.Dispose();
					}
				}
				disposed = true;
				base.Dispose(disposing);
			}
		}
	}
}
