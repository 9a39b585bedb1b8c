using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.DeviceViewIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.ViewModel.Events;
using Velledex.DeviceScreens.ViewModel.NodeSelection;
using Velledex.DeviceScreens.ViewModel.UtilityViewModel;
using Velledex.DeviceScreens.ViewModel.Specifiers;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;
using Velledex.Utilities.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Velledex.DeviceScreens.ViewModel.DeviceScreenTypes
{
    /// <summary>
    /// This is View Model class for compare view(refer UI Alias inside Framework folder for UI).
    /// This knows about different type of node selection view models in compare section and also knows about right and left node.
    /// </summary>
    public class CompareDeviceScreenViewModel : DeviceScreenViewModel, ICompareNodeSelectionCallback, IDeviceNodeSelectionCallback
    {
        /// <summary>
        /// The navigation control menu builder factory.
        /// </summary>
        private readonly INavigationControlMenuBuilderFactory navigationControlMenuBuilderFactory;

        /// <summary>
        /// The navigation control view model factory.
        /// </summary>
        private readonly INavigationControlViewModelFactory navigationControlViewModelFactory;

        /// <summary>
        /// The unsolicited UI service.
        /// </summary>
        private readonly IUnsolicitedUiService unsolicitedUiService;

        /// <summary>
        /// The current node information.
        /// </summary>
        protected readonly INodeDetails CurrentNodeInformation;

        /// <summary>
        /// Creates an instance of the menu builder for the navigation control.
        /// </summary>
        protected readonly INavigationControlMenuBuilderFactory NavigationControlMenuBuilderFactory;

        /// <summary>
        /// Creates the view model for the navigation control.
        /// </summary>
        protected readonly INavigationControlViewModelFactory NavigationControlViewModelFactory;

        /// <summary>
        /// Indicates whether the connection has a high latency.
        /// </summary>
        protected readonly bool IsHighLatency;

        /// <summary>
        /// Indicates whether function blocks are shown.
        /// </summary>
        protected readonly bool ShowFunctionBlocks;

        /// <summary>
        /// The default menu source type.
        /// </summary>
        protected readonly MenuSourceType DefaultMenuSourceType;

        /// <summary>
        /// The device type info provider.
        /// </summary>
        protected readonly IDeviceTypeInfoProvider _deviceTypeInfoProvider;

        /// <summary>
        /// The Event Aggregator used to communicate with subscribers.
        /// </summary>
        private readonly IEventAggregator eventAggregator;

        /// <summary>
        /// The node handlers per device menu.
        /// </summary>
        private readonly Dictionary<DeviceMenu, INodeModelHandler> nodeHandlers = new Dictionary<DeviceMenu, INodeModelHandler>();

        /// <summary>
        /// The device information the current device is compared to.
        /// </summary>
        private INodeDetails compareToDeviceInformation;

        /// <summary>
        /// The unsolicited UI callback forwarder.
        /// </summary>
        private IUnsolicitedUiCallbackForwarder unsolicitedUiCallbackForwarder;

        /// <summary>
        /// The device node model handler.
        /// </summary>
        private IDeviceNodeModelHandler deviceNodeModelHandler;

        /// <summary>
        /// The compare node model handler.
        /// </summary>
        private ICompareNodeModelHandler nodeModelHandler;

        /// <summary>
        /// The device node selection view model.
        /// </summary>
        private IDeviceNodeSelectionViewModel deviceScreenDeviceNodeSelectionViewModel;

        /// <summary>
        /// The compare node selection view model.
        /// </summary>
        private ICompareNodeSelectionViewModel deviceScreenCompareNodeSelectionViewModel;

        /// <summary>
        /// Indicates whether this instance is disposed.
        /// </summary>
        private bool isDisposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="CompareDeviceScreenViewModel" /> class.
        /// </summary>
        /// <param name="modelProvider">The device model provider.</param>
        /// <param name="mode">Device Screen Mode</param>
        /// <param name="logger">The logger.</param>
        /// <param name="messenger">The messenger.</param>
        /// <param name="errorHandler">The error handler.</param>
        /// <param name="modelFactory">ModelFactory</param>
        /// <param name="modelContext">ModelContext</param>
        /// <param name="deviceScreenAccessServices">Device Screen Access Service</param>
        /// <param name="mainWindowCallback">The Callback for Main Window</param>
        /// <param name="unsolicitedUiService">The Unsolicited UI Service</param>
        /// <param name="nodeModelHandlerFactory">The node model handler factory.</param>
        /// <param name="navigationControlViewModelFactory">Creates the view model for the navigation control.</param>
        /// <param name="navigationControlMenuBuilderFactory">Creates an instance of the menu builder for the navigation control.</param>
        /// <param name="nodeSelectionViewModelFactory">
        /// The node selection view model factory.
        /// </param>
        /// <param name="currentdeviceInformation">The current device Information.</param>
        /// <param name="compareTodeviceInformation">The left side selected device information </param>
        /// <param name="deviceConnectionStatusServiceAdministrator">If it is null then  DeviceStatusPanelViewModel is not instantiated</param>
        /// <param name="electronicSignatureService">Electronic Signature Module Service implementation.</param>
        /// <param name="eventAggregator">The Event Aggregator used to communicate with subscribers.</param>
        /// <param name="deviceScreenHostOptions">Host Options to configure whether optional non-default devicescreen features are active.</param>
        public CompareDeviceScreenViewModel(
            IDeviceModelProvider modelProvider,
            DeviceScreenMode mode,
            ILogger logger,
            IDeviceMessenger messenger,
            IDeviceScreenErrorHandler errorHandler,
            IModelFactory modelFactory,
            IModelContext modelContext,
            IDeviceScreenAccessServices deviceScreenAccessServices,
            IDeviceScreenMainWindowCallback mainWindowCallback,
            IUnsolicitedUiService unsolicitedUiService,
            INavigationControlViewModelFactory navigationControlViewModelFactory,
            INavigationControlMenuBuilderFactory navigationControlMenuBuilderFactory,
            INodeModelHandlerFactory nodeModelHandlerFactory,
            INodeSelectionViewModelFactory nodeSelectionViewModelFactory,
            INodeDetails currentdeviceInformation,
            INodeDetails compareTodeviceInformation,
            IDeviceConnectionStatusServiceAdministrator deviceConnectionStatusServiceAdministrator,
            IElectronicSignatureService electronicSignatureService,
            IEventAggregator eventAggregator,
            IDeviceScreenHostOptions deviceScreenHostOptions)
            : base(
                modelProvider,
                modelFactory,
                modelContext,
                mode,
                logger,
                messenger,
                errorHandler,
                deviceScreenAccessServices,
                mainWindowCallback,
                nodeModelHandlerFactory,
                nodeSelectionViewModelFactory,
                deviceConnectionStatusServiceAdministrator,
                electronicSignatureService,
                eventAggregator,
                deviceScreenHostOptions)
        {
            // eventAggregator is not checked here. A null value only fails later, during the
            // asynchronous load, where it is caught and turned into a failed status.
            if (navigationControlViewModelFactory == null)
            {
                throw new ArgumentNullException("navigationControlViewModelFactory");
            }

            if (navigationControlMenuBuilderFactory == null)
            {
                throw new ArgumentNullException("navigationControlMenuBuilderFactory");
            }

            if (unsolicitedUiService == null)
            {
                throw new ArgumentNullException("unsolicitedUiService");
            }

            this.eventAggregator = eventAggregator;
            this.unsolicitedUiService = unsolicitedUiService;
            this.CurrentNodeInformation = currentdeviceInformation;
            this.NavigationControlMenuBuilderFactory = navigationControlMenuBuilderFactory;
            this.NavigationControlViewModelFactory = navigationControlViewModelFactory;
            // The private and protected factory fields always hold the same instances, so either
            // name may be used.
            this.navigationControlMenuBuilderFactory = this.NavigationControlMenuBuilderFactory;
            this.navigationControlViewModelFactory = navigationControlViewModelFactory;
            this.compareToDeviceInformation = compareTodeviceInformation;
            //// Setup the default selected page.
            this.DeviceModelProvider.SelectedPage = Page.Compare;

            // Loading starts here but runs asynchronously, so the constructor returns before any
            // handler or selection panel exists. Members that read them must handle null until
            // DoInitializationAsync has finished.
            this.AsyncInitOperation.Execute(() => this.DoInitializationAsync());
        }

        /// <summary>
        /// Gets or sets the device node selection view model.
        /// </summary>
        public IDeviceNodeSelectionViewModel DeviceScreenDeviceNodeSelectionViewModel
        {
            get
            {
                return this.deviceScreenDeviceNodeSelectionViewModel;
            }

            set
            {
                this.RaiseAndSetIfChanged("DeviceScreenDeviceNodeSelectionViewModel", ref this.deviceScreenDeviceNodeSelectionViewModel, value);
            }
        }

        /// <summary>
        /// Gets or sets the compare node selection view model.
        /// </summary>
        public ICompareNodeSelectionViewModel DeviceScreenCompareNodeSelectionViewModel
        {
            get
            {
                return this.deviceScreenCompareNodeSelectionViewModel;
            }

            set
            {
                this.RaiseAndSetIfChanged("DeviceScreenCompareNodeSelectionViewModel", ref this.deviceScreenCompareNodeSelectionViewModel, value);
            }
        }

        /// <summary>
        /// This is a common load of View Model for Initializing the NodeModelHandler, NodeSelectionViewModel, 
        /// </summary>
        /// <returns>The Task containing Status</returns>
        private async Task<Status> DoInitializationAsync()
        {
            // The status stays null if the handler factory is missing, and the check below treats
            // null as a failure.
            Status initializationStatus = null;
            try
            {
                this.UpdateDeviceScreenStatus(DeviceScreenProcessStatusEnum.Initializing);

                var compareToDevices = new List<INodeDetails>
                            {
                                this.compareToDeviceInformation
                            };

                //// Initialization of NodeModelHandler need to be complete before accessing the properties.
                this.nodeModelHandler =
                    this.NodeModelHandlerFactory?.CreateCompareNodeModelHandler(this.CurrentNodeInformation, compareToDevices);
                if (this.nodeModelHandler != null)
                {
                    initializationStatus =
                        await this.nodeModelHandler.InitializeDataAsync();
                }

                // A null status means the factory returned no handler, and it is treated the same
                // as a failed load. The flag is set so that no node handlers are registered and
                // nothing further is built.
                if (initializationStatus == null
                    || !initializationStatus.IsSuccessful)
                {
                    this.NodeHandlersInitializationFailed = true;
                    return initializationStatus;
                }

                this.NodeHandlersInitializationFailed = false;
                // RegisterNodeHandlers uses Dictionary.Add, so it must run only once per instance.
                // A second call would throw on the duplicate menu keys.
                this.RegisterNodeHandlers();

                if (this.DeviceScreenMainWindowCallback != null)
                {
                    this.DeviceScreenMainWindowCallback.UpdateWindowLabel();
                }

                this.UpdateDeviceScreenStatus(DeviceScreenProcessStatusEnum.Ready);

                // This instance is passed as both callback arguments because it implements both
                // selection callback interfaces. The handler passed is the "compare from" side of
                // the compare handler, so it is null if no compare handler was created.
                this.DeviceScreenDeviceNodeSelectionViewModel =
                this.NodeSelectionViewModelFactory.CreateDeviceSelectionViewModel((IDeviceNodeModelHandler)this.nodeModelHandler?.CompareFromNodeModelHandler, DeviceScreenType.Compare, this, this.NodeModelHandlerFactory, this);
                // The order matters: the current device comes first and the compared device
                // second. This list is handed to the compare selection panel.
                var selectedDeviceInformation = new List<INodeDetails>();
                selectedDeviceInformation.Add(this.CurrentNodeInformation);
                selectedDeviceInformation.Add(this.compareToDeviceInformation);
                if (this.DeviceScreenDeviceNodeSelectionViewModel != null)
                {
                    initializationStatus = await this.DeviceScreenDeviceNodeSelectionViewModel.InitializeDataAsync();
                }

                // If the device selection view model is null, the status from the handler load is
                // kept. A successful handler load therefore lets the screen continue without a
                // device panel.
                if (initializationStatus == null
                    || !initializationStatus.IsSuccessful)
                {
                    return initializationStatus;
                }

                var selectedNodeInformation = new SelectedNodeInformation();
                // This step dereferences the device selection view model unconditionally. Reaching
                // it with a null view model throws, and the outer catch turns that into a failed
                // status.
                selectedNodeInformation.SelectedNode = this.DeviceScreenDeviceNodeSelectionViewModel.SelectedDeviceModel;
                selectedNodeInformation.DeviceNodeModelHandler =
                    this.DeviceScreenDeviceNodeSelectionViewModel.DeviceNodeModelHandler;
                // Subscribers learn the initial device selection only after its panel has loaded
                // successfully. A failed or early return above means this event is never
                // published.
                this.eventAggregator.GetEvent<DeviceNodeSelectionInitializationCompletedEvent>().Publish(selectedNodeInformation);

                // A reference-configuration compare and a node-to-node compare differ here only in
                // the screen type passed to the factory.
                if (this.DeviceModelProvider.GetDeviceScreenType() == DeviceScreenType.ReferenceConfigurationCompare)
                {
                    this.DeviceScreenCompareNodeSelectionViewModel =
                    this.NodeSelectionViewModelFactory.CreateCompareDeviceSelectionViewModel(this.Messenger, this.nodeModelHandler, DeviceScreenType.ReferenceConfigurationCompare, selectedDeviceInformation, this, this.NodeModelHandlerFactory, this, this.CurrentNodeInformation.AuditTrailSelecteDateTime);
                }
                else
                {
                    this.DeviceScreenCompareNodeSelectionViewModel =
                        this.NodeSelectionViewModelFactory.CreateCompareDeviceSelectionViewModel(this.Messenger, this.nodeModelHandler, DeviceScreenType.Compare, selectedDeviceInformation, this, this.NodeModelHandlerFactory, this, this.CurrentNodeInformation.AuditTrailSelecteDateTime);
                }

                if (this.DeviceScreenCompareNodeSelectionViewModel != null)
                {
                    initializationStatus = await this.DeviceScreenCompareNodeSelectionViewModel.InitializeDataAsync();
                }
                if (initializationStatus == null
                    || !initializationStatus.IsSuccessful)
                {
                    return initializationStatus;
                }

                ////// Create the rooNavigation view model.
                await this.CreateRootNavigationViewModel();

                // The device handler is assigned by CreateRootNavigationViewModel, so registration
                // can only take effect from here on.
                this.RegisterUnsolicitedUi();

                // The menu must exist before this event goes out. CompareFromNodeModelHandler and
                // its RendererBehavior are dereferenced without a check, so both must be set
                // whenever the compare handler exists.
                if (this.nodeModelHandler != null)
                {
                    this.eventAggregator.GetEvent<ActionsUpdatedEvent>().Publish(new ActionsUpdated(this.nodeModelHandler.DeviceView,
                            this.nodeModelHandler.CompareFromNodeModelHandler.RendererBootstrapper,
                            this.nodeModelHandler.CompareFromNodeModelHandler.RendererBehavior,
                            this.nodeModelHandler.CompareFromNodeModelHandler.RendererBehavior.ShouldAllowUserMethodsToRun));
                }
            }
            catch (Exception ex)
            {
                // Any exception, including the one rethrown from CreateRootNavigationViewModel, is
                // reported once through the error handler. It is then converted to a failed status
                // instead of propagating to the async init operation.
                var message = string.Format(DeviceScreenResource.ErrorOnConstructor, this.GetType().Name);
                this.ErrorHandler.HandleError(this.GetType().Name, this.GetType().Name, message, ex);
                initializationStatus = new Status(ex, StatusType.Failed);
            }

            return initializationStatus;
        }

        /// <summary>
        /// Refresh NodeSelectionViewModels
        /// </summary>
        public override void RevertToLastSelectedNodeForNodeSelection()
        {
            // call RevertToLastSelectedNode to device node selection view model
            this.DeviceScreenDeviceNodeSelectionViewModel.RevertToLastSelectedNode();
        }

        /// <summary>
        /// Creates the root navigation view model for the compared nodes.
        /// </summary>
        /// <returns>Returns the Task</returns>
        private async Task CreateRootNavigationViewModel()
        {
            try
            {
                // deviceNodeModelHandler is first assigned here. Code that ran earlier in the load
                // saw it as null.
                this.deviceNodeModelHandler = (IDeviceNodeModelHandler)this.nodeModelHandler?.CompareFromNodeModelHandler;
                var deviceHandler = this.deviceNodeModelHandler as IEditableNodeModelHandler;
                if (deviceHandler != null)
                {
                    // Only handlers that support editing get this instance as their change
                    // callback. This callback is how the screen learns about changes to the
                    // modified-parameter list.
                    deviceHandler.ChangeInModifiedParameterListNotificationCallback =
                        this;
                }

                // The compare handler is assigned to the editable interface directly, so both
                // sides report modified-parameter changes to this screen.
                IEditableNodeModelHandler clHandler = this.nodeModelHandler;
                if (clHandler != null)
                {
                    clHandler.ChangeInModifiedParameterListNotificationCallback =
                        this;
                }

                var navigationControlNodeInformations = new List<INodeInformation>();
                // The menu builder receives one node per compare selection, in the panel's list
                // order. An empty selection list gives a builder with no nodes.
                this.DeviceScreenCompareNodeSelectionViewModel.CompareNodeSelectionList.ForEach(
                    compareNodeSelection => navigationControlNodeInformations.Add(compareNodeSelection.SelectedDeviceModel));

                // The device selection panel must already be initialized, because its current node
                // is the controller passed to the builder.
                var controller = this.DeviceScreenDeviceNodeSelectionViewModel.GetCurrentNodeInformation();
                var navigationMenuBuilder =
                    this.NavigationControlMenuBuilderFactory.GetBuilder(
                        this.DeviceModelProvider,
                        navigationControlNodeInformations,
                        this.SaveCancelServices,
                        this.DisplayAreaViewModelFactory,
                        controller,
                        this.nodeModelHandler);

                //// Create the main Navigation Control
                this.NavigationControlViewModel =
                    this.NavigationControlViewModelFactory.CreateNavigationControlViewModel(
                        this.SaveCancelServices,
                        this as ISaveCancelCallback,
                        navigationMenuBuilder);

                // Setup the node model handler factory.
                this.NavigationControlViewModel.NodeModelHandlerFactory = this.NodeModelHandlerFactory;
                // Items are initialized only when the created view model supports it. Otherwise
                // the menu is left with whatever the factory produced.
                if (this.NavigationControlViewModel is INavigationItemViewModelInitializer)
                {
                    var initializationSpecifier =
                        new NavigationItemViewModelInitializerSpecifier(this.ErrorHandler);
                    await ((INavigationItemViewModelInitializer)this.NavigationControlViewModel)
                        .InitializeItemsAsync();
                    foreach (IRootNavigationItemViewModel root in this.NavigationControlViewModel.RootMenus.Values)
                    {
                        await root.InitializeItemsAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                var message = string.Format(DeviceScreenResource.ErrorOnConstructor, this.GetType().Name);
                this.ErrorHandler.HandleError(this.GetType().Name, this.GetType().Name, message, ex);
                // The exception is reported here and then wrapped and rethrown. Because
                // DoInitializationAsync catches it again, it is reported a second time there and
                // ends up as a failed status.
                throw new Exception(this.ErrorHandler.ExceptionMessageReThrow, ex);
            }
        }

        /// <summary>
        /// Registers the callback forwarder with the Unsolicited UI Service.
        /// </summary>
        /// <param name="e">The work event arguments.</param>
        private void RegisterUnsolicitedUiRequests(DoWorkEventArgs e)
        {
            try
            {
                // Without a service or a current node there is nothing to register against, so the
                // method silently does nothing.
                if (this.unsolicitedUiService == null
                    || this.CurrentNodeInformation == null)
                {
                    return;
                }

                var systemId = this.CurrentNodeInformation.NodeSystemId;
                // The callback is keyed by the device's system id together with the text form of
                // its view data source. A different data source for the same device therefore
                // registers separately.
                var deviceViewIdentifier = new DeviceViewIdentifier(
                    systemId,
                    this.CurrentNodeInformation.NodeViewDataSource.ToString());
                // The forwarder is created once and reused on later registrations. It captures the
                // renderer objects of the device handler that is current at creation time.
                if (this.unsolicitedUiCallbackForwarder == null)
                {
                    this.unsolicitedUiCallbackForwarder = new UnsolicitedUiCallbackForwarder(
                        systemId.ToString(),
                        this.Messenger,
                        this.ErrorHandler,
                        this.deviceNodeModelHandler.RendererBootstrapper,
                        this.Logger,
                        this.SaveCancelServices,
                        this.deviceNodeModelHandler.RendererBehavior,
                        this.eventAggregator);
                }

                // The forwarder must implement IActionRequestCallback. If it does not, the cast
                // throws and the catch below logs it.
                this.unsolicitedUiService.RegisterCallback(
                    (IActionRequestCallback)this.unsolicitedUiCallbackForwarder,
                    deviceViewIdentifier,
                    null,
                    this.ModelContext);
            }
            catch (Exception ex)
            {
                // This runs as queued background work, so failures are only logged and never reach
                // the user or the error handler.
                if (this.Logger != null)
                {
                    this.Logger.Log(
                        new LogEntry(
                            string.Format("An exception occurred while registering for Unsolicited UI callacks. Exception: {0}", ex),
                            TraceEventType.Error));
                }
            }
        }

        /// <summary>
        /// Called when the registration with the Unsolicited UI Service is completed.
        /// </summary>
        /// <param name="e">The completed event arguments.</param>
        private void RegisterUnsolicitedUiRequestsCompletedEventHandler(RunWorkerCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Sends the device icon of the device node model handler.
        /// </summary>
        private void SendDeviceIcon()
        {
            // The icon is sent only once a device handler exists. Before that, no message is sent.
            if (this.deviceNodeModelHandler != null)
            {
                this.Messenger.Send(
                    MessengerName.DeviceMessenger,
                    MessageType.UpdateDeviceScreenIcon,
                    this.deviceNodeModelHandler.DeviceIcon);
            }
        }

        /// <summary>
        /// Close the device screen
        /// </summary>
        public void CloseDeviceScreen()
        {
            this.Messenger.Send(
                MessengerName.DeviceMessenger,
                MessageType.CloseMainWindow,
                null);
        }

        /// <summary>
        /// Get Node Model Handler
        /// </summary>
        /// <returns>Node Model Handler</returns>
        public override INodeModelHandler GetNodeModelHandler()
        {
            return this.nodeModelHandler;
        }

        /// <summary>
        /// Get Device Node Model Handler
        /// </summary>
        /// <returns>Device Node Model Handler</returns>
        public override IDeviceNodeModelHandler GetDeviceNodeModelHandler()
        {
            return this.deviceNodeModelHandler;
        }

        /// <summary>
        /// Refresh the Process Value Navigation Tree With Selected Node
        /// </summary>
        /// <param name="nodeInformation">The Selected Node Information</param>
        /// <returns>Returns the Task</returns>
        public async Task RefreshProcessVariableNavigationTreeAsync(ISelectedNodeInformation nodeInformation)
        {
            // Trees are refreshed only when the navigation view model supports updating. Before
            // the menu is built, the view model is null and this call does nothing.
            var updater = this.NavigationControlViewModel as IRootNavigationItemViewModelUpdater;
            if (updater != null)
            {
                await updater.RefreshProcessVariableNavigationTreeAsync(nodeInformation);
            }
        }

        /// <summary>
        /// Refresh the Diagnosis Navigation Tree With Selected Node
        /// </summary>
        /// <param name="nodeInformation">The Selected Node Information</param>
        /// <returns>Returns the Task</returns>
        public async Task RefreshDiagnosticsNavigationTreeAsync(ISelectedNodeInformation nodeInformation)
        {
            var updater = this.NavigationControlViewModel as IRootNavigationItemViewModelUpdater;
            if (updater != null)
            {
                await updater.RefreshDiagnosticsNavigationTreeAsync(nodeInformation);
            }
        }

        /// <summary>
        /// Refresh the Maintenance Navigation Tree With Selected Node
        /// </summary>
        /// <param name="nodeInformation">The Selected Node Information</param>
        /// <returns>Returns the Task</returns>
        public async Task RefreshMaintenanceNavigationTreeAsync(ISelectedNodeInformation nodeInformation)
        {
            var updater = this.NavigationControlViewModel as IRootNavigationItemViewModelUpdater;
            if (updater != null)
            {
                await updater.RefreshMaintenanceNavigationTreeAsync(nodeInformation);
            }
        }

        /// <summary>
        /// Refreshes the compare navigation tree asynchronous.
        /// </summary>
        /// <param name="selectedNodeInformations">The selected node informations.</param>
        /// <returns>Returns the Task</returns>
        public async Task RefreshCompareNavigationTreeAsync(List<ISelectedNodeInformation> selectedNodeInformations)
        {
            var updater = this.NavigationControlViewModel as IRootNavigationItemViewModelUpdater;
            if (updater != null)
            {
                this.SetSelectedRootNavigationItemPath(selectedNodeInformations);
                await updater.RefreshCompareNavigationTreeAsync(selectedNodeInformations);
            }
        }

        /// <summary>
        /// Refresh the Configuration Navigation Tree With Selected Node
        /// </summary>
        /// <param name="nodeView">The Selected Node Information</param>
        /// <returns>Returns the Task</returns>
        public async Task RefreshConfigureNavigationTreeAsync(ISelectedNodeInformation nodeView)
        {
            var updater = this.NavigationControlViewModel as IRootNavigationItemViewModelUpdater;
            if (updater != null)
            {
                await updater.RefreshConfigureNavigationTreeAsync(nodeView);
            }
        }

        /// <summary>
        /// To RefreshOfflineConfigureNavigationTreeAsync after re-selection of Node.
        /// </summary>
        /// <param name="nodeView">The Selected Node Information</param>
        /// <returns>Returns the Task</returns>
        public async Task RefreshOfflineConfigureNavigationTreeAsync(ISelectedNodeInformation nodeView)
        {
            var updater = this.NavigationControlViewModel as IRootNavigationItemViewModelUpdater;
            if (updater != null)
            {
                await updater.RefreshOfflineConfigureNavigationTreeAsync(nodeView);
            }
        }

        /// <summary>
        /// Display Message.
        /// </summary>
        /// <param name="message">The message to display.</param>
        public void DisplayMessage(IPopUpMessage message)
        {
            this.Messenger.Send(
                MessengerName.DeviceMessenger,
                MessageType.DisplayMessage,
                message);
        }

        /// <summary>
        /// Enable/Disable Copy All Buttons.
        /// </summary>
        /// <param name="isEnabled">if set to <c>true</c> [is enabled].</param>
        public override void ActivateCopyAllButtons(bool isEnabled)
        {
            (this.DeviceScreenCompareNodeSelectionViewModel
            as Velledex.DeviceScreens.ViewModel.NodeSelection.CompareNodeSelectionViewModel)?.ActivateCopyAllButtons(isEnabled);
        }

        /// <summary>
        /// Sets the node for time control.
        /// </summary>
        /// <param name="selectedLabel">The selected label.</param>
        /// <param name="sysId">The system ID.</param>
        public override void SetNodeForTimeControl(string selectedLabel, SystemId sysId)
        {
            if (this.DeviceScreenDeviceNodeSelectionViewModel != null)
            {
                // SetOnlineNodeForSwitch is skipped while the panel does not exist yet, for
                // example during loading.
                this.DeviceScreenDeviceNodeSelectionViewModel.SetOnlineNodeForSwitch(selectedLabel, sysId);
            }
        }

        /// <summary>
        /// Handling of popup dialog before window closes
        /// </summary>
        /// <returns>The User cancelling notification.</returns>
        protected override bool HandleClosingDeviceScreen()
        {
            // Closing is held up only while a loaded screen is in an edit state. During closing or
            // initializing the window may close without asking.
            bool isCancel = this.nodeModelHandler != null
                && this.ProcessStatus != DeviceScreenProcessStatusEnum.Closing
                && this.ProcessStatus != DeviceScreenProcessStatusEnum.Initializing
                && this.nodeModelHandler.IsInEditState();
            // A true result cancels the window close. The user is asked to resolve the open edits
            // first.
            if (isCancel)
            {
                this.HandleCancelBeforeWindowCloses();
            }
            else
            {
                if (this.Messenger != null)
                {
                    // Messenger callbacks are unregistered only when the close actually goes
                    // ahead. If the close is cancelled they stay active.
                    this.Messenger.Send(
                        MessengerName.DeviceMessenger,
                        MessageType.UnRegisterForContentCallbacks,
                        null);
                    this.Messenger.Send(
                        MessengerName.DeviceMessenger,
                        MessageType.UnRegisterForCompareNodeSelectionCallback,
                        null);
                }
            }

            return isCancel;
        }

        /// <summary>
        /// Register this device screen with the Unsolicited UI Service
        /// </summary>
        protected void RegisterUnsolicitedUi()
        {
            try
            {
                if (this.deviceNodeModelHandler != null)
                {
                    // enqueue the callback forwarder registration.
                    this.QueueWork(
                        null,
                        this.RegisterUnsolicitedUiRequests,
                        this.RegisterUnsolicitedUiRequestsCompletedEventHandler);

                    if (this.Logger != null)
                    {
                        // This log reads the current node's system id, so CurrentNodeInformation
                        // must be set whenever a device handler exists.
                        this.Logger.Log(
                            new LogEntry(
                                "DeviceScreenViewModel - CreateView: " +
                                "Creating TopLevelFunctionalGroupsAlias for device " +
                                this.CurrentNodeInformation.NodeSystemId?.ToString(),
                                TraceEventType.Information));
                    }

                    this.SendDeviceIcon();
                }
            }
            catch (Exception ex)
            {
                // Errors here are reported but not rethrown, so the load continues without
                // registering for device-initiated dialogs.
                this.ErrorHandler.HandleError(this.GetType().Name, "CreateView", DeviceScreenResource.ErrorOnCreateView, ex);
            }
        }

        /// <summary>
        /// Register Node Handlers
        /// </summary>
        protected void RegisterNodeHandlers()
        {
            // Configure and Compare share the device handler, while NodeCompare maps to the
            // compare handler. A null handler is stored as a null value.
            this.nodeHandlers.Add(DeviceMenu.Configure, this.deviceNodeModelHandler);
            this.nodeHandlers.Add(DeviceMenu.Compare, this.deviceNodeModelHandler);
            this.nodeHandlers.Add(DeviceMenu.NodeCompare, this.nodeModelHandler);
        }

        /// <summary>
        /// Dispose Device Screen View Model
        /// </summary>
        /// <param name="disposing">True/False based on need for disposing</param>
        protected override void Dispose(bool disposing)
        {
            // Repeated Dispose calls return here, so the children are released at most once.
            if (this.isDisposed)
            {
                return;
            }

            if (disposing)
            {
                // Child objects are disposed on a thread-pool task that is not awaited. Dispose
                // returns, and the base class disposes, before that work finishes. The children
                // are read on that thread, so they should not be replaced after Dispose.
                Task.Run(() =>
                {
                    if (this.deviceNodeModelHandler is IDisposable)
                    {
                        this.deviceNodeModelHandler.Dispose();
                    }

                    if (this.nodeModelHandler is IDisposable)
                    {
                        this.nodeModelHandler.Dispose();
                    }

                    if (this.DeviceScreenDeviceNodeSelectionViewModel is IDisposable)
                    {
                        this.DeviceScreenDeviceNodeSelectionViewModel.Dispose();
                    }

                    if (this.DeviceScreenCompareNodeSelectionViewModel is IDisposable)
                    {
                        this.DeviceScreenCompareNodeSelectionViewModel.Dispose();
                    }

                    if (this.NavigationControlViewModel is IDisposable)
                    {
                        ((IDisposable)this.NavigationControlViewModel).Dispose();
                    }

                    // SaveCancelServices is disposed here as well. After this, nothing may call
                    // save or cancel on it.
                    if (this.SaveCancelServices != null)
                    {
                        this.SaveCancelServices.Dispose();
                    }
                }).ConfigureAwait(false);
            }

            // The flag is set before the background disposal completes, so it records that
            // disposal was started, not that it has finished.
            this.isDisposed = true;

            base.Dispose(disposing);
        }
    }
}
