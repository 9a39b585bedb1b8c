/*
 * Builds the top-level context menu from an IContextMenuProvider. The constructor requests the
 * menu with a null argument and wraps each action item in a ContextMenuItemViewModel, which builds
 * its own submenus. It then exposes the items as MenuItems and sets IsVisible to true. Disposal
 * through IDisposable empties the collection and disposes each item that implements IDisposable.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.Utilities.Common.Interfaces;
using Velledex.Utilities.Common.ViewModels;

namespace Velledex.DeviceScreens.ViewModel.ContextMenu
{
    public class ContextMenuViewModel : BaseViewModel, IContextMenuViewModel, IDisposable
    {
        private ObservableCollection<IMenuItemViewModel> _menuItems;

        protected readonly IContextMenuProvider MenuProvider;
        protected readonly IEventAggregator EventAggregator;

        private bool _isVisible;
        
        /// <summary>
        /// Required constructor for the xaml designer. Do not use in production
        /// </summary>
        public ContextMenuViewModel()
        {
            IsVisible = false;
        }

        /// <summary>
        /// The aggregator is required, but a null menuProvider is allowed: the null-conditional
        /// call yields no menu, and that case is handled by the empty-menu branch below.
        /// </summary>
        public ContextMenuViewModel(ILogger logger, IEventAggregator aggregator, IContextMenuProvider menuProvider): base(logger)
        {
            if (aggregator == null) throw new ArgumentNullException("aggregator");

            MenuProvider = menuProvider;
            EventAggregator = aggregator;

            var menu = MenuProvider?.GetContextMenu(null);
            // On this early return, MenuItems stays null and IsVisible keeps its default of false,
            // so views bound to these properties show no menu.
            if (menu == null || menu.Items().Count <= 0)
            {
                var message = new LogEntry("ContextMenuViewModel: Unable to get the contextMenu or menu is empty", TraceEventType.Error);
                Logger?.Log(message);
                return;
            }

            _menuItems = new ObservableCollection<IMenuItemViewModel>();

            foreach (var item in menu.Items())
            {
                var menuItem = item as IMenuActionItem;
                // Only action items are kept at the top level. Separators are dropped here,
                // although nested lists turn them into separator view models.
                if (item is IMenuActionItem)
                {
                    var menuItemName = menuItem.GetName();
                    var command = menuItem.GetCommand();
                    var subMenu = menuItem.SubMenu();

                    _menuItems.Add(new ContextMenuItemViewModel(Logger, menuItemName, command, subMenu));
                }
            }

            MenuItems = _menuItems;
            IsVisible = true;
        }

        /// <summary>
        /// Because Dispose is implemented explicitly, it can only be called through an IDisposable
        /// reference.
        /// </summary>
        void IDisposable.Dispose()
        {
            ClearMenu(true);
        }

        public ObservableCollection<IMenuItemViewModel> MenuItems
        {
            get { return _menuItems; }
            set { RaiseAndSetIfChanged("Items", ref _menuItems, value); }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set { RaiseAndSetIfChanged("IsVisible", ref _isVisible, value); }
        }

        /// <summary>
        /// When alsoDispose is false, this method does nothing. Otherwise it takes a snapshot
        /// first, so the items can still be disposed after the observable collection is cleared for
        /// bound views.
        /// </summary>
        private void ClearMenu(bool alsoDispose)
        {
            try
            {
                if (alsoDispose && _menuItems != null)
                {
                    var menuItems = _menuItems.ToList();
                    IMenuItemViewModel actionItem = null;

                    _menuItems.Clear();

                    while (menuItems.Count > 0)
                    {
                        actionItem = menuItems.First();

                        // Dispose sits in finally, so each item is disposed even if removing it
                        // throws. Removing the first element on every pass makes the loop end
                        // after one pass per item.
                        try
                        {
                            menuItems.Remove(actionItem);
                        }
                        catch (Exception e)
                        {
                            Logger.Log(new LogEntry($"[{GetType().Name}] An exception occurred while attempting to clear Actions. Exception: {e}.", TraceEventType.Error));
                        }
                        finally
                        {
                            (actionItem as IDisposable)?.Dispose();
                        }
                    }

                    // Setting the field to null makes a second Dispose call skip the whole block.
                    _menuItems = null;
                }
            }
            catch (Exception e)
            {
                // A failure outside the per-item loop is logged rather than rethrown.
                Logger.Log(new LogEntry($"[{GetType().Name}] An exception occurred while disposing DeviceScreenContextMenuViewModel. Exception: {e}.", TraceEventType.Error));
            }
        }
    }
}
