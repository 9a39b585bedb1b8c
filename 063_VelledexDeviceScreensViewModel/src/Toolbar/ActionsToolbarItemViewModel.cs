/*
 * Shows an actions toolbar button whose drop-down menu is rebuilt from event data. The constructor
 * subscribes to ActionsUpdatedEvent, and each published update goes through the shared
 * AsyncOperation to UpdateActionsDataAsync. That method swaps in a fresh
 * ActionsContextMenuViewModel and then sets IsVisible and IsEnabled from the menu it got.
 */
namespace Velledex.DeviceScreens.ViewModel.Toolbar
{
	using System;
	using System.Threading.Tasks;
	using System.Windows.Input;

	using Velledex.DeviceScreens.Common.Async;
	using Velledex.DeviceScreens.Common.Interfaces;
	using Velledex.DeviceScreens.Interfaces;
	using Velledex.DeviceScreens.ViewModel.ContextMenu;
	using Velledex.DeviceScreens.ViewModel.Events;
	using Velledex.Utilities.Common.Interfaces;
	using Velledex.CCS.Common.Logging.Interfaces;
	using Velledex.Utilities.Common.ViewModels;

	public class ActionsToolbarItemViewModel : BaseViewModel, IDeviceScreenToolbarItemViewModel
	{
		private readonly IDeviceScreenToolbarItem? toolbarItem;
		private readonly IDeviceMessenger deviceMessenger;
		private readonly IDeviceScreenErrorHandler errorHandler;
		private readonly AsyncOperation asyncOperation;
		private bool isActionsMenuVisible;
		private readonly IEventAggregator aggregator;
		private IContextMenuViewModel? contextMenuProvider;
		private bool isVisible;
		private string? name;
		private ICommand? clickCommand;
		private bool isEnabled;

		public ActionsToolbarItemViewModel(IDeviceScreenToolbarItem toolbarItem, IDeviceMessenger messenger,
			ILogger logger, IDeviceScreenErrorHandler errorHandler, bool isActionButtonVisible, IEventAggregator eventAggregator)
			: base(logger)
		{
			if (messenger == null)
			{
				throw new ArgumentNullException(nameof(messenger));
			}
			if (toolbarItem == null)
			{
				throw new ArgumentNullException(nameof(toolbarItem));
			}

			// Fixed for the lifetime of the instance; when false, every ActionsUpdatedEvent is
			// ignored and the menu is never built.
			this.isActionsMenuVisible = isActionButtonVisible;
			this.toolbarItem = toolbarItem;
			this.deviceMessenger = messenger;
			this.errorHandler = errorHandler;
			this.isEnabled = false;
			// The handler reads asyncOperation when an event arrives, not when it subscribes, so
			// it relies on the field being assigned a few lines below before the first publish.
			eventAggregator.GetEvent<ActionsUpdatedEvent>().Subscribe((args) =>
			{
				if (isActionsMenuVisible)
				{
					this.asyncOperation.Execute(() => UpdateActionsDataAsync(args));
				}
			});
			this.asyncOperation = new AsyncOperation(logger);
			this.aggregator = eventAggregator;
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

		#region setup task bar

		public bool IsEnabled 
		{ 
			get => isEnabled; 
			set => RaiseAndSetIfChanged(nameof(IsEnabled), ref isEnabled, value);
		}
		#endregion

		/// <summary>
		/// Runs synchronously and returns a completed task. The button is disabled first, so it
		/// stays disabled while the new menu is built and whenever the menu turns out empty.
		/// </summary>
		public Task UpdateActionsDataAsync(ActionsUpdated updateData)
		{
			if (IsEnabled)
			{
				IsEnabled = false;
			}

			// A new context menu view model is created on every update instead of refreshing the
			// old one. Replacing ContextMenuViewModel raises a change notification so the view
			// rebinds.
			var actionContextMenuViewModel = new ActionsContextMenuViewModel(toolbarItem!.GetContextMenuProvider(), this.deviceMessenger, Logger, this.errorHandler, aggregator);
			actionContextMenuViewModel.UpdateCurrentDeviceView(updateData);
			ContextMenuViewModel = actionContextMenuViewModel;

			// Example: an update that yields zero menu items hides the button and leaves IsEnabled
			// false.
			if (actionContextMenuViewModel.MenuItems == null || actionContextMenuViewModel.MenuItems.Count == 0)
			{
				IsVisible = false;
				return Task.CompletedTask;
			}

			if (!isVisible)
			{
				IsVisible = true;
			}

			// Example: if items exist but none can run, the button is visible but disabled.
			IsEnabled = actionContextMenuViewModel.IsAnyActionCanBeExecuted();

			return Task.CompletedTask;
		}
	}
}
