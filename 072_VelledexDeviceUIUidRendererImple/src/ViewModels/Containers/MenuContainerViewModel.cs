using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.MenuContainedItems;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;
using Velledex.Utilities.Common.Command;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Containers
{
    /// <summary>
    /// A menu of the UID shown as a menu button: opening it loads its items as menu entries
    /// (parameters, methods, texts, images, charts, edit displays, further menus and windows),
    /// and choosing an entry closes it again.
    /// </summary>
    public class MenuContainerViewModel : ContainerViewModel, IMenuContainerViewModel
    {
        private readonly IItemViewModelFactory<IUidBase> _menuFactory;
        private readonly object _menuItemsLock = new object();
        private ItemCollection<IMenuItem> _menuItems = new ItemCollection<IMenuItem>();
        private bool _isSubMenuOpen;
        private bool _disposed;

        public MenuContainerViewModel(IUidBase uidItem, ILogger logger, IActionNotificationService hostActionNotificationService,
            IItemViewModelFactory<IUidBase> menuFactory, ILayoutManagerFactory layoutManagerFactory, IEventAggregator eventAggregator, Protocol deviceProtocol)
            : base(uidItem, logger, hostActionNotificationService, layoutManagerFactory, eventAggregator, false)
        {
            _menuFactory = menuFactory;
            DeviceProtocol = deviceProtocol;
            LaunchCommand = new RelayCommand(_ => Launch());
            LoadItemsCommand = new CommonAsyncCommand(_ => LoadMenuItemsAsync());
        }

        /// <summary>The protocol of the device the menu belongs to.</summary>
        public Protocol DeviceProtocol { get; }

        /// <summary>Opens the menu as a window of its own.</summary>
        public ICommand LaunchCommand { get; private set; }

        /// <summary>Loads the menu's entries (when the menu is opened).</summary>
        public ICommand LoadItemsCommand { get; private set; }

        public ItemCollection<IMenuItem> MenuItems
        {
            get => _menuItems;
            private set => RaiseAndSetIfChanged(nameof(MenuItems), ref _menuItems, value);
        }

        public bool IsSubMenuOpen
        {
            get => _isSubMenuOpen;
            set => RaiseAndSetIfChanged(nameof(IsSubMenuOpen), ref _isSubMenuOpen, value);
        }

        /// <summary>Told when an entry of this menu (or of a menu in it) was launched.</summary>
        public IMenuItemCallback SelectionNotifierCallback { get; set; }

        /// <summary>Asks the host to open the menu as a window; a failure is logged.</summary>
        public void Launch()
        {
            try
            {
                SubWindowLaunchNotificationCallback.Invoke(UidNode);
            }
            catch (Exception ex)
            {
                Logger.Log(new LogEntry($"[{GetType().Name}] Error: {ex}", System.Diagnostics.TraceEventType.Error));
            }
        }

        /// <summary>An entry was launched: the menu closes and tells the menu it is in.</summary>
        public void OnLaunchCompleted()
        {
            IsSubMenuOpen = false;
            SelectionNotifierCallback?.OnLaunchCompleted();
        }

        /// <summary>
        /// Reads the items of the menu's content and makes a menu entry of each (items of no
        /// known kind are left out), then reads each entry's data.
        /// </summary>
        public async Task LoadMenuItemsAsync()
        {
            var items = ((Content as IUidLayoutContent)?.GetItems())?.ItemsList ?? new List<SingleResult<IUidBase>>();
            var entries = new List<IMenuItem>();
            foreach (var item in items.Where(result => result?.Status?.IsSuccessful == true && result.Data != null).Select(result => result.Data))
            {
                var entry = CreateMenuItem(item);
                if (entry != null)
                {
                    entries.Add(entry);
                }
            }

            lock (_menuItemsLock)
            {
                MenuItems = new ItemCollection<IMenuItem>();
                foreach (var entry in entries)
                {
                    MenuItems.Add(entry);
                }
            }

            await Task.WhenAll(entries.OfType<IItemViewModelDataInitialization>().Select(entry => entry.InitializeDataAsync()));
        }

        /// <summary>The menu entry of one item of the menu.</summary>
        private IMenuItem CreateMenuItem(IUidBase item)
        {
            switch (item)
            {
                case IUidParameter _:
                    return new MenuContainedParameterViewModel(item, Logger, HostActionNotificationService, SubWindowLaunchNotificationCallback, this, View);
                case IUidAction _:
                    return new MenuContainedActionViewModel(item, Logger, HostActionNotificationService, View);
                case IUidText _:
                    return new MenuContainedStaticTextViewModel(item, Logger, HostActionNotificationService, View);
                case IUidImage _:
                    return new MenuContainedImageViewModel(item, Logger, HostActionNotificationService, SubWindowLaunchNotificationCallback, this, View);
                case IUidChart _:
                    return new MenuContainedChartViewModel(item, Logger, HostActionNotificationService, SubWindowLaunchNotificationCallback, this, View);
                case IUidEditDisplay _:
                    return new MenuContainedEditDisplayViewModel(item, Logger, HostActionNotificationService, SubWindowLaunchNotificationCallback, this, View);
                case IUidMenu _ when _menuFactory != null:
                    var menu = _menuFactory.CreateItemViewModel(item);
                    if (menu is MenuContainerViewModel subMenu)
                    {
                        subMenu.SelectionNotifierCallback = this;
                        subMenu.SubWindowLaunchNotificationCallback = SubWindowLaunchNotificationCallback;
                        subMenu.View = View;
                    }

                    return menu as IMenuItem;
                case IUidLayout _:
                    return new MenuContainedContainerViewModel(item, Logger, HostActionNotificationService, SubWindowLaunchNotificationCallback, this, View);
                default:
                    return null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                Task.Run(async () => await UnsubscribeAsync()).ConfigureAwait(false);
                lock (_menuItemsLock)
                {
                    foreach (var entry in MenuItems.OfType<IDisposable>().ToList())
                    {
                        entry.Dispose();
                    }

                    MenuItems.Clear();
                }

                SubWindowLaunchNotificationCallback = null;
                LaunchCommand = null;
                LoadItemsCommand = null;
            }

            _disposed = true;
            base.Dispose(disposing);
        }

        /// <summary>A menu takes one cell (its button).</summary>
        protected override void AssignSpanCount()
        {
            XSpanCount = 1;
            YSpanCount = 1;
        }
    }
}
