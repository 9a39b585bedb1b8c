/*
 * Builds the context menu of device actions for the current device view and tells callers whether
 * any of its entries can be run. UpdateCurrentDeviceView asks the provider for the view's menu,
 * converts each item into an item view model, drops the items that cannot run or are not allowed,
 * and publishes the result as one new collection. The same instance is handed to the action host
 * services as its callback, which sends renderer errors back here. A single lock serialises
 * rebuilds. IsAnyActionCanBeExecuted then reads the last published list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Common.HostServices;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.ViewModel.Events;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;
using Velledex.Utilities.Common.ViewModels;
using IMenu = Velledex.DeviceScreens.Interfaces.IMenu;
using IMenuActionItem = Velledex.DeviceScreens.Interfaces.IMenuActionItem;
using IMenuItem = Velledex.DeviceScreens.Interfaces.IMenuItem;
using IMenuMethodItem = Velledex.DeviceScreens.Interfaces.IMenuMethodItem;
using IMenuSeparatorItem = Velledex.DeviceScreens.Interfaces.IMenuSeparatorItem;
using ErrorDisplayType = Velledex.DeviceScreens.Interfaces.ErrorDisplayType;

namespace Velledex.DeviceScreens.ViewModel.ContextMenu
{
    /// <summary>
    /// Acts as both the menu view model and the host-services callback, so the host services
    /// created here report back to this same object.
    /// </summary>
    public class ActionsContextMenuViewModel : BaseViewModel, IContextMenuViewModel, IDisposable, IContent, IHostServicesCallback
    {
        #region private fields

        private readonly IContextMenuProvider _contextMenuProvider;
        private readonly IDeviceMessenger _deviceMessenger;
        private readonly IDeviceScreenErrorHandler _screenErrorHandler;
        private ActionHostServices _actionHostServices;
        /// <summary>
        /// One shared instance is added at every separator position, so a list can hold the same
        /// object several times.
        /// </summary>
        private readonly IMenuSeparatorItemViewModel _menuSeparatorItemViewModel = new ContextMenuSeparatorItemViewModel();
        /// <summary>
        /// Guards UpdateCurrentDeviceView so two rebuilds cannot interleave or both create the host
        /// services.
        /// </summary>
        private readonly object _padLock = new object();
        private readonly IEventAggregator _eventAggregator;
        private ObservableCollection<IMenuItemViewModel> _menuItems;
        private bool _isVisible;
        #endregion

        public ActionsContextMenuViewModel(IContextMenuProvider actionsContextMenuProvider,
            IDeviceMessenger messenger,
            ILogger logger,
            IDeviceScreenErrorHandler errorHandler,
            IEventAggregator eventAggregator) : base(logger)
        {
            // Only the messenger is checked for null; the other dependencies are stored as given
            // and fail later, inside the caught rebuild, if missing.
            if (messenger == null)
            {
                throw new ArgumentNullException("messenger");
            }

            _contextMenuProvider = actionsContextMenuProvider;
            _deviceMessenger = messenger;
            _screenErrorHandler = errorHandler;
            _eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Holds the current list of context menu items.
        /// </summary>
        public ObservableCollection<IMenuItemViewModel> MenuItems
        {
            get { return _menuItems; }
            set { RaiseAndSetIfChanged(ref _menuItems, value); }
        }


        /// <summary>
        /// Determines whether the menu is visible.
        /// </summary>
        public bool IsVisible
        {
            get { return _isVisible; }
            set { RaiseAndSetIfChanged(ref _isVisible, value); }
        }

        /// <summary>
        /// Upates the view model with the device information.
        /// </summary>
        /// <param name="updateData"></param>
        public void UpdateCurrentDeviceView(ActionsUpdated updateData)
        {
            lock (_padLock)
            {
                try
                {
                    if (updateData.View != null)
                    {
                        // Created once, on the first update that has a view, and then reused;
                        // later updates with a different bootstrapper or behavior keep the first
                        // ones.
                        if (_actionHostServices == null)
                        {
                            _actionHostServices = new ActionHostServices(Logger, _screenErrorHandler, 
                                                                         _deviceMessenger, 
                                                                         updateData.RendererBootstrapper, 
                                                                         updateData.RendererBehavior, 
                                                                         this, this);
                        }

                        // An update without a view skips the whole rebuild and leaves the previous
                        // MenuItems in place.
                        var menu = _contextMenuProvider.GetContextMenu(updateData.View);

                        // The list is built locally and assigned only at the end, so bindings see
                        // one complete change; if any step throws, MenuItems keeps its old value.
                        var menuItems = new ObservableCollection<IMenuItemViewModel>();

                        foreach (var contextMenuItem in menu.Items())
                        {
                            switch (contextMenuItem)
                            {
                                case IMenuSeparatorItem _:
                                    menuItems.Add(_menuSeparatorItemViewModel);
                                    continue;
                                case IMenuMethodItem methodItem: {
                                    var subMenu = methodItem.SubMenu();
                                    // A method item is shown when it has no submenu or a non-empty
                                    // one, and only if user methods may run. For example, an empty
                                    // submenu list is not null and has no items, so the entry is
                                    // dropped.
                                    if ((subMenu == null || subMenu.Any()) && updateData.RendererBehavior.ShouldAllowUserMethodsToRun)
                                    {
                                        var header = methodItem.GetName();
                                        var command = methodItem.GetCommand();
                                        var action = methodItem.GetAction();
                                        var menuMethod = new ActionsMethodContextMenuItemViewModel(header, command,
                                            subMenu,
                                            action, updateData.RendererBehavior,
                                            updateData.RendererBehavior.ShouldAllowUserMethodsToRun,
                                            _actionHostServices, Logger, _screenErrorHandler);
                                        menuItems.Add(menuMethod);
                                    }
                                    continue;
                                }
                                case IModifyCriticalParamsMenuItem _: {
                                    // A missing (null) flag counts as disabled.
                                    var isModifyCriticalParamsEnabled = updateData.IsModifyCriticalParamsActionEnabled ?? false;
                                    if (!isModifyCriticalParamsEnabled) {
                                        continue;
                                    }
                                    var modifyCriticalParamsExecuteAction = (contextMenuItem as IModifyCriticalParamsMenuItem).GetCommand();
                                    // The entry is added only when its command can run right now;
                                    // otherwise it is left out, not shown greyed.
                                    var canExecute = modifyCriticalParamsExecuteAction.CanExecute(null);
                                    if (canExecute) {
                                        var header =(contextMenuItem as IModifyCriticalParamsMenuItem).GetName();
                                        var menuItem = new ActionsModifyCriticalParamsMenuItemViewModel(Logger, header, modifyCriticalParamsExecuteAction, _eventAggregator);

                                        menuItems.Add(menuItem);
                                        // The flag is set after the item is already in the
                                        // collection.
                                        menuItem.IsMenuItemEnabled = true;
                                    }
                                    continue;
                                }
                                case IMenuActionItem actionItem: {
                                    IMenuActionItemViewModel actionItemViewModel = null;
                                    var command = actionItem.GetCommand();
                                    var subMenu = actionItem.SubMenu();
                                    if (subMenu != null)
                                    {
                                        // With a submenu, the entry appears, enabled, only if at
                                        // least one action directly in that submenu can run.
                                        if (CanExecuteAnyAction(subMenu))
                                        {
                                            actionItemViewModel = new ActionsContextMenuItemViewModel(actionItem.GetName(),
                                                command, actionItem.SubMenu(), Logger, _screenErrorHandler)
                                            {
                                                IsMenuItemEnabled = true
                                            };
                                        }
                                    }
                                    else if (command.CanExecute(null))
                                    {
                                        actionItemViewModel = new ActionsContextMenuItemViewModel(actionItem.GetName(),
                                            command, null, Logger, _screenErrorHandler);
                                    }

                                    if (actionItemViewModel != null)
                                    {
                                        menuItems.Add(actionItemViewModel);
                                    }
                                    continue;
                                }
                                // Item types not matched above are left out of the menu.
                                default:
                                    continue;
                            }
                        }
                        MenuItems = menuItems;
                    }
                }
                catch (Exception ex)
                {
                    // Failures are logged, not rethrown, so a bad menu leaves the previous items
                    // visible rather than breaking the caller.
                    Logger?.Log(new LogEntry("Error updating the current device view.",
                        new List<string> { "DeviceScreenMenuActionItemViewModel" }, TraceEventType.Error)
                    {
                        ExtendedProperties = { { "Exception", ex } }
                    });
                }
            }
        }

        /// <summary>
        /// Looks only one level deep: non-action items are skipped and nested submenus are not
        /// searched. An empty list gives false.
        /// </summary>
        private bool CanExecuteAnyAction(IEnumerable<IMenuItem> menuItems)
        {
            foreach (var menuItem in menuItems)
            {
                var actionItem = menuItem as IMenuActionItem;

                if (actionItem != null && actionItem.GetCommand().CanExecute(null))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns if action can be executed
        /// </summary>
        /// <returns></returns>
        public bool IsAnyActionCanBeExecuted()
        {
            // Covers both the case before any rebuild has published a list and the case of an
            // empty list.
            if (MenuItems == null || !MenuItems.Any())
            {
                return false;
            }

            // A menu made only of separators has nothing to run.
            if (MenuItems.All(item => item is IMenuSeparatorItemViewModel))
            {
                return false;
            }

            // Only IMenuActionItemViewModel entries that are enabled count; any other item type
            // counts as not runnable.
            return MenuItems.Any(item =>
            {
                if (item is IMenuSeparatorItemViewModel)
                {
                    return false;
                }

                var actionItem = item as IMenuActionItemViewModel;

                return actionItem != null && actionItem.IsMenuItemEnabled;
            });
        }

        /// <summary>
        /// Callback from the host services; edit-progress notices do not change this menu.
        /// </summary>
        public void NotifyEditInProgress(bool isEditInProgress)
        {
            // ignore
        }

        /// <summary>
        /// Renderer errors from the host services arrive here. Each one is reported as a halting
        /// popup with a fixed message, whatever the notification holds.
        /// </summary>
        public void OnRendererError(IErrorNotification errorNotification)
        {
            try
            {
                _screenErrorHandler.HandleError("DeviceScreenMethodMethodMenuItemViewModel", "OnRendererError", "Not Implemented",
                                                DeviceScreens.Interfaces.ErrorDisposition.Halt, null, ErrorDisplayType.Popup);
            }
            catch (Exception exception)
            {
                // If reporting the error itself throws, a second report is made that carries the
                // exception, still as a halting popup.
                _screenErrorHandler.HandleError("DeviceScreenMethodMethodMenuItemViewModel", "OnRendererError",
                                                DeviceScreenResource.ErrorOnHandlerErrorCallBack,
                                                exception, DeviceScreens.Interfaces.ErrorDisposition.Halt, null, ErrorDisplayType.Popup);

            }
        }

        public void Dispose()
        {
        }
    }
}
