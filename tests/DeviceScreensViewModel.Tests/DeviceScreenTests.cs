using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using DeviceHost;
using DeviceScreenHost;
using HostRigs;
using Moq;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Specifiers;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;
using Velledex.DeviceModel.Core;
using Velledex.DeviceModel.Core.DeviceModelServices;
using Velledex.DeviceModel.Core.NavigationControlMenuBuilders;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Events;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.Messages;
using Velledex.DeviceScreens.Common.ScanDevice;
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
using Velledex.DeviceUI.Actions.Bootstrapping;
using Velledex.DeviceUI.Actions.Implementation.ViewModels;
using Velledex.DeviceUI.Actions.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Containers;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Parameters;
using Velledex.DeviceUI.UidRenderer.Interfaces;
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
        /// <summary>
        /// In DeviceScreen's (132, WPF) place on the messenger: takes the messages sent to the screen's host, and does its
        /// EnableSaveAndCancel entry for a standalone screen, which has the shell enable or disable Save and Cancel.
        /// </summary>
        public sealed class ScreenHost : IMessengerMember
        {
            public IDeviceScreenMainWindowCallback MainWindow { get; set; }

            public BlockingCollection<Tuple<MessageType, object>> Messages { get; } = new BlockingCollection<Tuple<MessageType, object>>();

            public MessengerName MemberName => MessengerName.DeviceScreenHost;

            public IDeviceMessenger Messenger { get; set; }

            public void Receive(MessageType type, object message)
            {
                if (type == MessageType.EnableSaveAndCancel)
                {
                    MainWindow.ActivateActionButtons((bool)message);
                }
                else
                {
                    Messages.Add(Tuple.Create(type, message));
                }
            }
        }

        public OpenedDeviceScreen()
            : this(DeviceScreenType.Online)
        {
        }

        protected OpenedDeviceScreen(DeviceScreenType screenType, string device = "PT-301", Protocol protocol = Protocol.Hart)
            : base("DeviceScreensViewModel.Tests")
        {
            var logger = Stack.Logger;
            var events = Events = new EventAggregator();
            var messenger = Messenger = new DeviceMessenger();
            var host = Host = new ScreenHost();
            messenger.Register(host);
            var errorHandler = ErrorHandler = new DeviceScreenErrorHandler(logger, messenger);
            var access = new DeviceScreenAccessServices(new DeviceAccessServices(), errorHandler);
            var typeInfo = new DeviceTypeInfoProvider();
            var connection = new DeviceConnectionStatus(Settings.Devices.Select(d => d.Id));
            var models = Stack.Client.ModelFactory;
            var context = Context = new ModelContext();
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
            var information = new DeviceScreenInformation { DeviceScreenType = screenType, DeviceProtocol = protocol };
            var node = Node = new NodeDetails { NodeSystemId = new SystemId(device), NodeViewDataSource = ViewDataSource.Online, DeviceProtocol = protocol, DeviceTag = device };
            var provider = new DeviceModelProvider(information, logger);
            // The toolbar's view model is a test double: 063's loads WPF images.
            var toolbar = Mock.Of<IDeviceScreenToolBarViewModel>();
            Shell = new DeviceScreenShellViewModel(logger, messenger, errorHandler, node.DeviceTag, node.DeviceType, node.DeviceRevision, node.DeviceProtocol, toolbar, null, events)
            {
                DeviceScreenViewModel = new EmptyDeviceScreenViewModel(logger, errorHandler)
            };
            host.MainWindow = Shell;
            // As 132's DeviceScreenViewModelFactory makes the screen of the type, but without an electronic signature service:
            // its contract names a WPF Window, which Mono cannot load (only a save asks it).
            var navigation = new NavigationControlViewModelFactory(logger, messenger, errorHandler, typeInfo);
            var menus = new NavigationControlMenuBuilderFactory(logger, errorHandler, messenger, roots, new NavigationRootMenuSorter(logger), typeInfo);
            var selection = new NodeSelectionViewModelFactory(logger, new NodeSelectionListProvider(new NodeInformationProvider(), logger), connection, events);
            var unsolicited = Stack.Client.Bootstrapper.UnsolicitedUiService;
            var offline = new NodeDetails { NodeSystemId = node.NodeSystemId, NodeViewDataSource = ViewDataSource.Offline, DeviceProtocol = protocol, DeviceTag = device };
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

        public ScreenHost Host { get; }

        public EventAggregator Events { get; }

        public DeviceMessenger Messenger { get; }

        public DeviceScreenErrorHandler ErrorHandler { get; }

        public ModelContext Context { get; }

        public NodeDetails Node { get; }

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

        /// <summary>Selects the Configure window in the tree, as the navigation view does, and gives the renderer its display area shows.</summary>
        public async Task<TopLevelMenuViewModel> ShowConfigure()
        {
            var configure = Screen.NavigationControlViewModel.RootMenus[DeviceMenu.Configure];
            var window = (NavigationItemViewModel)configure.Children.Single();

            // as the navigation view selects an item: it is selected, then its refresh command sends the selection
            window.IsSelected = true;
            window.RefreshRendererCommand.Execute(null);

            var area = (DisplayAreaViewModel)configure.DisplayAreaViewModel;
            // the selection and the refresh may each show the menu, the second replacing the first: the renderer returned is
            // the one shown once its items are there
            TopLevelMenuViewModel renderer = null;
            Assert.True(await DeviceScreenTests.Eventually(() => (renderer = area.DeviceScreenUidRendererViewModel?.UidRendererViewModel as TopLevelMenuViewModel)?.ItemList?.Any() == true), "the menu got no renderer");
            return renderer;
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

            // The device's configuration is taken down (the information model's delete of its access control ends its polling
            // and subscriptions) before the stack stops its HSIs: reads failing on a stopped HSI otherwise go on in the process,
            // well over a core's worth for LT-2140's screen, and slow the tests after this one.
            var administration = Stack.InformationModel.AdministrationActivityManager;
            var deleting = administration.BeginDeleteAccessControl(new DeleteAccessControlSpecifier(Node.NodeSystemId,
                new CallContext(Context.UserContext, Context.LanguageName, 0, "teardown")), _ => { }, null);
            if (deleting.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(30)))
            {
                administration.EndDeleteAccessControl(deleting);
            }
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
            var renderer = await _screen.ShowConfigure();
            Assert.True(await Eventually(() => renderer.ItemList?.OfType<GroupContainerViewModel>().SingleOrDefault()?.ItemList?.Count == 6), "the range menu got no items");
            var range = renderer.ItemList.OfType<GroupContainerViewModel>().Single();
            Assert.Equal("Range", range.Label);
            Assert.Equal(new[] { "PV unit", "Upper range value", "Lower range value", "Damping", "Transfer function", "Alarm selection" },
                range.ItemList.Cast<ParameterViewModel>().Select(p => p.Label));

            // its parameters show the device's values (the simulated device's upper range value differs from the description's default)
            var values = range.ItemList.Cast<ParameterViewModel>().ToDictionary(p => p.Label, p => p.Value);
            Assert.True(await Eventually(() => values.Values.All(v => v.Data != null)), "the range group's parameters got no values");
            Assert.Equal(12, Convert.ToInt32(values["PV unit"].Data));
            Assert.Equal(100.0, Convert.ToDouble(values["Upper range value"].Data));
            Assert.Equal(0.0, Convert.ToDouble(values["Lower range value"].Data));
            Assert.Equal("kPa", range.ItemList.OfType<FloatArithmeticParameterViewModel>().First().Units.ToString());
            Assert.Equal(ItemState.Ready, range.State);
        }

        [Fact]
        public async Task TheConfigureMenusMethod_RunsInItsActionDialogAsTheScreenLaunchesIt_AndWritesTheTypedMessage()
        {
            var renderer = await _screen.ShowConfigure();
            var host = _screen.Host;
            Assert.True(await Eventually(() => renderer.ItemList?.OfType<ActionViewModel>().Any() == true), "the menu has no method");
            var method = renderer.ItemList.OfType<ActionViewModel>().Single();
            Assert.Equal("Write message", method.Label.Data);

            // the method's button sends OpenUserAction to the screen's host
            method.LaunchCommand.Execute(null);
            Assert.True(host.Messages.TryTake(out var sent, TimeSpan.FromSeconds(30)), "the method was not launched");
            Assert.Equal(MessageType.OpenUserAction, sent.Item1);
            var launch = Assert.IsType<UidActionMessage>(sent.Item2);

            // what ScreenLauncher.HandleUserActionLaunch and ShowUserAction do, without the window: the user action
            // bootstrapper (122) bootstraps the method's dialog from the content's action host services, the close callback
            // is registered, then the action is invoked. The content view model (063's UidUserActionScreenContentViewModel)
            // holds the window icon, a WPF type Mono cannot load, so its host services are made here as its base class
            // makes them: 062's ActionHostServices over the message's renderer and that renderer's parameter factory.
            var logger = _screen.Stack.Logger;
            var specifier = launch.ClientInvokeActionSpecifier;
            var content = Mock.Of<IUidContentViewModel>();
            var screenServices = new Velledex.DeviceScreens.Common.HostServices.ActionHostServices(logger, _screen.ErrorHandler, _screen.Messenger,
                launch.RendererBootstrapper, specifier.RendererBehavior, content, content);
            var services = new ActionHostServices(specifier.Label, logger, specifier.Actions, launch.RendererBootstrapper,
                launch.RendererBootstrapper.GetParameterViewModelFactory(screenServices), screenServices, specifier.RendererBehavior, false);
            var tracker = new ScanDeviceProgressTracker(_screen.Stack.Client.ModelFactory, _screen.Context, logger, _screen.Events);
            tracker.Track(_screen.Node);
            var dialog = Assert.IsType<UserActionViewModel>(new UserActionBootstrapper(logger, tracker, _screen.Events).Bootstrap(services));
            var closed = new TaskCompletionSource<ActionStateEnum>();
            dialog.RegisterCloseNotificationCallback((state, _) => closed.TrySetResult(state), null);
            dialog.InvokeActionCommand.Execute(null);
            launch.AsyncResult.SetAsCompleted(new Status(null, StatusType.OK, true), null, false);

            // the acknowledgement step: its prompt holds the device's message
            var view = _screen.Stack.Client.ModelFactory.Create<IOnlineDeviceView, DeviceSpecifier>(new DeviceSpecifier(new SystemId("PT-301")), new ModelContext());
            Assert.True(await Eventually(() => dialog.Prompt?.StartsWith("The device's message is: ") == true), "no acknowledgement: " + dialog.Prompt);
            var read = view.GetParameter("message").Data.GetValue(0);
            var device = ((string)((Value)read.Data).Data).TrimEnd();
            Assert.StartsWith("The device's message is: " + device, dialog.Prompt);
            Assert.Null(dialog.ResponseObject);
            dialog.InvokeActionCommand.Execute(null);

            // the input step: the method's message as the renderer's parameter view model, holding the device's value
            Assert.True(await Eventually(() => dialog.Prompt == "Enter the new message" && dialog.ResponseObject != null), "no input: " + dialog.Prompt);
            var message = Assert.IsAssignableFrom<ParameterViewModel>(dialog.ResponseObject);
            Assert.True(await Eventually(() => message.Value?.Data != null), "the input has no value");
            Assert.Equal(device, ((string)message.Value.Data).TrimEnd());
            Assert.False(message.IsReadOnly);

            // typed in the edit box (its binding sets the value's data) and written when the editor loses the focus (113's
            // UidParameterControl runs the parameter's SaveCommand); Next sends it to the device and the method ends; the user's last
            // click closes the dialog (132's close callback closes the window)
            ((ValueAttributeViewModel)message.Value).Data = "TYPED IN THE DIALOG";
            message.SaveCommand.Execute(null);
            dialog.InvokeActionCommand.Execute(null);
            Assert.True(await Eventually(() => dialog.State == ActionStateEnum.Completed), "the method did not complete: " + dialog.State);
            Assert.Null(dialog.ResponseObject);
            dialog.InvokeActionCommand.Execute(null);
            Assert.True(closed.Task.Wait(TimeSpan.FromSeconds(30)), "the dialog did not close");
            Assert.Equal(ActionStateEnum.Completed, closed.Task.Result);
            Assert.Equal("TYPED IN THE DIALOG", ((string)((Value)view.GetParameter("message").Data.GetValue(0).Data).Data).TrimEnd());
        }

        [Fact]
        public async Task AnEditOfTheTag_EntersEditMode_EnablesSaveAndCancel_AndTheWindowsCancelRevertsIt()
        {
            var tag = (await _screen.ShowConfigure()).ItemList.OfType<ParameterViewModel>().Single(p => p.Label == "Tag");
            var handler = _screen.Screen.GetDeviceNodeModelHandler();
            var services = _screen.Screen.SaveCancelServices;
            Assert.True(await Eventually(() => tag.Value.Data != null), "the tag got no value");
            string before = ReadTag(handler.DeviceView);

            // the user's edit in the tag's editor (its binding sets the value's data; the parameter control saves it when the
            // editor loses the focus); the device's modified-variable list reports it
            ((ValueAttributeViewModel)tag.Value).Data = "PT-388";
            tag.SaveCommand.Execute(null);

            Assert.True(await Eventually(() => services.IsEditInProgress && _screen.Shell.EnableSaveButton && _screen.Shell.EnableCancelButton), "the edit did not reach Save and Cancel");
            Assert.True(handler.IsInEditState());
            Assert.Equal("PT-388", ReadTag(handler.DeviceView));

            // the window's Cancel button
            _screen.Shell.CancelCommand.Execute(null);

            Assert.True(await Eventually(() => !services.IsEditInProgress && !_screen.Shell.EnableSaveButton && !_screen.Shell.EnableCancelButton), "the cancel did not end the edit");
            Assert.False(handler.IsInEditState());
            // the edit is dropped, not only hidden: the edited view reads the device's value again
            Assert.Equal(before, ReadTag(handler.DeviceView));
        }

        private static string ReadTag(IView view)
        {
            var read = view.GetParameter("tag").Data.GetValue(0);
            Assert.True(read.Status.IsSuccessful);
            return ((string)Assert.IsType<Value>(read.Data).Data).TrimEnd();
        }

        internal static async Task<bool> Eventually(Func<bool> condition)
        {
            var until = DateTime.UtcNow.AddSeconds(60);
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
