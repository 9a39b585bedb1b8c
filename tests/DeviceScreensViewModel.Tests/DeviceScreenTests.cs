using System;
using System.Linq;
using System.Threading.Tasks;
using DeviceHost;
using DeviceScreenHost;
using HostRigs;
using Moq;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Specifiers;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.DeviceModel.Core;
using Velledex.DeviceModel.Core.DeviceModelServices;
using Velledex.DeviceModel.Core.NavigationControlMenuBuilders;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Events;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.ViewModel;
using Velledex.DeviceScreens.ViewModel.DeviceScreenTypes;
using Velledex.DeviceScreens.ViewModel.DisplayArea;
using Velledex.DeviceScreens.ViewModel.Factories;
using Velledex.DeviceScreens.ViewModel.Navigation.ListBuilders;
using Velledex.DeviceScreens.ViewModel.Navigation.RootItemViewModels;
using Velledex.DeviceScreens.ViewModel.NavigationMenuProviders;
using Velledex.DeviceScreens.ViewModel.NodeInformation;
using Velledex.DeviceScreens.ViewModel.NodeModelHandler;
using Velledex.DeviceScreens.ViewModel.NodeSelection;
using Velledex.DeviceScreens.ViewModel.Navigation.ItemViewModels;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Containers;
using Velledex.Utilities.Common;
using Xunit;

// One test at a time: DeviceHost's simulated devices are one per process, and 097's renderer bootstrapper keeps its factories
// in a static service locator that each bootstrap replaces.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DeviceScreensViewModel.Tests
{
    /// <summary>
    /// PT-301's screen on DeviceHost's stack: the screen's factories wired as DeviceScreenBootstrapper (089) wires them with the
    /// host services of examples/DeviceScreenHost, and the shell and screen view models made as DeviceScreen (132) makes them
    /// (DisplayDeviceScreen, then View, which asks DeviceScreenViewModelFactory for the screen of the model provider's type:
    /// PT-301's screen, its compare screen against its offline configuration, or its bulk-edit screen); no window.
    /// </summary>
    public class OpenedDeviceScreen : StartedDeviceStack
    {
        public OpenedDeviceScreen()
            : this(DeviceScreenType.Online)
        {
        }

        protected OpenedDeviceScreen(DeviceScreenType screenType)
            : base("DeviceScreensViewModel.Tests")
        {
            var logger = Stack.Logger;
            var events = new EventAggregator();
            var messenger = new DeviceMessenger();
            var errorHandler = new DeviceScreenErrorHandler(logger, messenger);
            var access = new DeviceScreenAccessServices(new DeviceAccessServices(), errorHandler);
            var typeInfo = new DeviceTypeInfoProvider();
            var connection = new DeviceConnectionStatus(Settings.Devices.Select(d => d.Id));
            var models = Stack.Client.ModelFactory;
            var context = new ModelContext();
            var items = new UidItemListProvider(logger);
            var itemFactory = new UidNavigationItemViewModelFactory(items, logger, events);
            var listBuilder = new NavigationMenuItemListBuilder(items, itemFactory, logger);
            var bulkEditItemFactory = new BulkEditUidNavigationItemViewModelFactory(items, listBuilder, logger, events);
            var compareItemFactory = new CompareUidNavigationItemViewModelFactory(items, listBuilder, logger, events);
            var roots = new MainRootNavigationItemViewModelFactory(listBuilder, new NavigationMenuItemListBuilder(items, bulkEditItemFactory, logger), itemFactory,
                new CompareNavigationMenuItemListBuilder(items, compareItemFactory, logger), compareItemFactory, items, logger, events);
            roots.BlockNavigationItemViewModelListProvider = new BulkEditBlockNavigationItemViewModelListProvider(bulkEditItemFactory, compareItemFactory, logger);
            var nodeModels = new NodeModelFactory(logger);
            nodeModels.RegisterAccessControl(ViewDataSource.Online, (id, c) => models.Create<IAccessControl, DeviceSpecifier>(new DeviceSpecifier(id), c));
            nodeModels.RegisterAccessControl(ViewDataSource.Offline, (id, c) => models.Create<IAccessControl, DeviceSpecifier>(new DeviceSpecifier(id), c));
            nodeModels.RegisterView(ViewDataSource.Online, (editState, id, c) => editState == EditModeState.Editing
                ? models.Create<IOnlineDeviceEditView, DeviceSpecifier>(new DeviceSpecifier(id), c)
                : (IView)models.Create<IOnlineDeviceView, DeviceSpecifier>(new DeviceSpecifier(id), c));
            nodeModels.RegisterView(ViewDataSource.Offline, (editState, id, c) => editState == EditModeState.Editing
                ? models.Create<IOfflineDeviceEditView, DeviceSpecifier>(new DeviceSpecifier(id), c)
                : (IView)models.Create<IOfflineDeviceView, DeviceSpecifier>(new DeviceSpecifier(id), c));
            var administrator = new DeviceModelAdministrator(logger, new PrePostCommitActions(), events);
            var labels = new ContainerDefaultLabelProvider();
            var handlers = new NodeModelHandlerFactory(nodeModels, context, logger, errorHandler, access, labels, typeInfo, administrator, connection);
            foreach (var type in new[] { DeviceScreenType.Online, DeviceScreenType.Compare })
            {
                handlers.RegisterNodeModelHandler(type, d => new DeviceNodeModelHandler(d, nodeModels, context, logger, errorHandler, access, labels, typeInfo,
                    administrator, connection, events));
            }
            handlers.RegisterNodeModelHandler(DeviceScreenType.BulkEdit, d => new BulkEditNodeModelHandler(d, nodeModels, context, logger, errorHandler, access, labels,
                typeInfo, administrator, connection, events));
            var information = new DeviceScreenInformation { DeviceScreenType = screenType, DeviceProtocol = Protocol.Hart };
            var node = new NodeDetails { NodeSystemId = new SystemId("PT-301"), NodeViewDataSource = ViewDataSource.Online, DeviceProtocol = Protocol.Hart, DeviceTag = "PT-301" };
            var provider = new DeviceModelProvider(information, logger);
            // The toolbar's view model is a test double: 063's loads WPF images.
            var toolbar = Mock.Of<IDeviceScreenToolBarViewModel>();
            Shell = new DeviceScreenShellViewModel(logger, messenger, errorHandler, node.DeviceTag, node.DeviceType, node.DeviceRevision, node.DeviceProtocol, toolbar, null, events)
            {
                DeviceScreenViewModel = new EmptyDeviceScreenViewModel(logger, errorHandler)
            };
            // As 132's DeviceScreenViewModelFactory makes the screen of the type, but without an electronic signature service:
            // its contract names a WPF Window, which Mono cannot load (only a save asks it).
            var navigation = new NavigationControlViewModelFactory(logger, messenger, errorHandler, typeInfo);
            var menus = new NavigationControlMenuBuilderFactory(logger, errorHandler, messenger, roots, new NavigationRootMenuSorter(logger), typeInfo);
            var selection = new NodeSelectionViewModelFactory(logger, new NodeSelectionListProvider(new NodeInformationProvider(), logger), connection, events);
            var unsolicited = Stack.Client.Bootstrapper.UnsolicitedUiService;
            var offline = new NodeDetails { NodeSystemId = node.NodeSystemId, NodeViewDataSource = ViewDataSource.Offline, DeviceProtocol = Protocol.Hart, DeviceTag = "PT-301" };
            Screen = screenType == DeviceScreenType.Compare
                ? new CompareDeviceScreenViewModel(provider, DeviceScreenMode.Standalone, logger, messenger, errorHandler, models, context, access, Shell, unsolicited,
                    navigation, menus, handlers, selection, node, offline, connection, null, events, null)
                : screenType == DeviceScreenType.BulkEdit
                    ? new OnlineOnlyDeviceScreenViewModel(provider, DeviceScreenMode.Standalone, logger, messenger, errorHandler, models, context, access, Shell, unsolicited,
                        navigation, menus, handlers, selection, node, connection, null, events, null)
                    : (DeviceScreenViewModel)new SingleNodeDeviceScreenViewModel(provider, DeviceScreenMode.Standalone, logger, messenger, errorHandler, models, context,
                        access, Shell, unsolicited, navigation, menus, handlers, selection, node, connection, null, events, null);
            Shell.UpdateMainViewModel(Screen, node, provider, null, null);
            Assert.True(Screen.AsyncInitOperation.Task.Result.IsSuccessful);
        }

        public DeviceScreenShellViewModel Shell { get; }

        public DeviceScreenViewModel Screen { get; }

        /// <summary>
        /// Selects a top-level menu as the navigation view does (selected, then its refresh command sends the selection to the shell)
        /// and gives its display area.
        /// </summary>
        public DisplayAreaViewModel Select(DeviceMenu menu)
        {
            var root = (NavigationItemViewModel)Screen.NavigationControlViewModel.RootMenus[menu];
            root.IsSelected = true;
            root.RefreshRendererCommand.Execute(null);
            return (DisplayAreaViewModel)((IRootNavigationItemViewModel)root).DisplayAreaViewModel;
        }

        /// <summary>A parameter's value as the device answers it now.</summary>
        public string ReadFromDevice(string parameter)
        {
            var view = Stack.Client.ModelFactory.Create<IOnlineDeviceView, DeviceSpecifier>(new DeviceSpecifier(new SystemId("PT-301")), new ModelContext());
            return ((string)((Value)view.GetParameter(parameter).Data.GetValue(0).Data).Data).TrimEnd();
        }

        protected override void BeforeShutdown()
        {
            ((IEditableNodeModelHandler)Screen.GetDeviceNodeModelHandler()).ExitLockAsync().Wait();
        }
    }

    public class DeviceScreenTests : IClassFixture<OpenedDeviceScreen>
    {
        private readonly OpenedDeviceScreen _screen;

        public DeviceScreenTests(OpenedDeviceScreen screen)
        {
            _screen = screen;
        }

        [Fact]
        public void NavigationTree_ListsTheDevicesTopLevelMenusAndTheirMenus()
        {
            Assert.Same(_screen.Screen, _screen.Shell.DeviceScreenViewModel);
            var roots = _screen.Screen.NavigationControlViewModel.RootMenus.Values.OrderBy(r => r.RootMenuType).ToList();

            // the online rule's menus that PT-301's description has, each listing its window (pages and groups are content, not menus)
            Assert.Equal(new[] { "Process variables", "Configure", "Diagnostics" }, roots.Select(r => r.Label));
            Assert.All(roots, r => Assert.Equal(r.Label, Assert.Single(r.Children).Label));
        }

        [Fact]
        public async Task SelectingTheConfigureMenu_ShowsItsRendererWithTheRangeGroupsParametersAndTheDevicesValues()
        {
            var configure = _screen.Screen.NavigationControlViewModel.RootMenus[DeviceMenu.Configure];
            var window = (NavigationItemViewModel)configure.Children.Single();

            // as the navigation view selects an item: it is selected, then its refresh command sends the selection
            window.IsSelected = true;
            window.RefreshRendererCommand.Execute(null);

            var area = (DisplayAreaViewModel)configure.DisplayAreaViewModel;
            Assert.True(await Eventually(() => area.DeviceScreenUidRendererViewModel?.UidRendererViewModel is TopLevelMenuViewModel), "the menu got no renderer");
            var renderer = (TopLevelMenuViewModel)area.DeviceScreenUidRendererViewModel.UidRendererViewModel;
            Assert.True(await Eventually(() => renderer.ItemList?.OfType<GroupContainerViewModel>().SingleOrDefault()?.ItemList?.Count == 6), "the range menu got no items");
            var range = renderer.ItemList.OfType<GroupContainerViewModel>().Single();
            Assert.Equal("Range", range.Label);
            Assert.Equal(new[] { "PV unit", "Upper range value", "Lower range value", "Damping", "Transfer function", "Alarm selection" },
                range.ItemList.Cast<ParameterViewModel>().Select(p => p.Label));

            // its parameters show the device's values once the device is read (the information model publishes static values on a read)
            var tag = renderer.ItemList.OfType<ParameterViewModel>().Single(p => p.Label == "Tag");
            var view = _screen.Stack.Client.ModelFactory.Create<IOnlineDeviceView, DeviceSpecifier>(new DeviceSpecifier(new SystemId("PT-301")), new ModelContext());
            Assert.True(await Eventually(() => view.GetParameter("tag").Data.GetValue(0).Status.IsSuccessful && tag.Value.Data != null), "the tag got no value");
            Assert.Equal("PT-301", ((string)tag.Value.Data).TrimEnd());
        }

        internal static async Task<bool> Eventually(Func<bool> condition)
        {
            var until = DateTime.UtcNow.AddSeconds(30);
            while (!condition())
            {
                if (DateTime.UtcNow > until)
                {
                    return false;
                }

                await Task.Delay(20);
            }

            return true;
        }
    }
}
