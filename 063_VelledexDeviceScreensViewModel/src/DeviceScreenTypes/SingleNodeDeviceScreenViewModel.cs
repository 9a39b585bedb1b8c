using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.ViewModel.NodeSelection;
using Velledex.DeviceScreens.ViewModel.UtilityViewModel;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;
using Velledex.Utilities.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading.Tasks;
using DeviceViewIdentifier = Velledex.CCS.Common.Data.DeviceViewIdentifier;

namespace Velledex.DeviceScreens.ViewModel.DeviceScreenTypes
{
    /// <summary>
    /// Device Screen ViewModel for a node.
    /// This class handles the specific operations related to NodeIdentifier device.
    /// </summary>
    public partial class SingleNodeDeviceScreenViewModel : DeviceScreenViewModel, IDeviceNodeSelectionCallback, ICompareNodeSelectionCallback
    {
        #region private properties

        /// <summary>
        /// The DeviceScreenDeviceNodeModelHandler
        /// </summary>
        protected IDeviceNodeModelHandler DeviceScreenDeviceNodeModelHandler;

        /// <summary>
        /// The DeviceScreenCompareNodeModelHandler
        /// </summary>
        protected ICompareNodeModelHandler DeviceScreenCompareNodeModelHandler;

        /// <summary>
        /// The private device node selection view model object
        /// </summary>
        private IDeviceNodeSelectionViewModel deviceScreenDeviceNodeSelectionViewModel;

        /// <summary>
        /// The private compare node selection view model object
        /// </summary>
        private ICompareNodeSelectionViewModel deviceScreenCompareNodeSelectionViewModel;

        #endregion previate properties

        #region private readonly properties

        /// <summary>
        /// The current node information
        /// </summary>
        protected readonly INodeDetails CurrentNodeInformation;

        /// <summary>
        /// The device ui service
        /// </summary>
        private readonly IUnsolicitedUiService deviceUiService;

        /// <summary>
        /// The navigation control menu builder factory
        /// </summary>
        protected readonly INavigationControlMenuBuilderFactory NavigationControlMenuBuilderFactory;

        /// <summary>
        /// The navigation control view model factory
        /// </summary>
        protected readonly INavigationControlViewModelFactory NavigationControlViewModelFactory;

        /// <summary>
        /// The is high latency
        /// </summary>
        protected readonly bool IsHighLatency;

        /// <summary>
        /// The default menu source type
        /// </summary>
        protected readonly MenuSourceType DefaultMenuSourceType;

        /// <summary>
        /// OLO-1646 Unified Online/Offline Network Tree
        /// show function block in the navigation tree. i.e. Show properties and diagnostics.
        /// </summary>
        protected readonly bool ShowFunctionBlocks;

        #endregion private readonly properties

        /// <summary>
        /// The deviceScreenDeviceNodeSelectionViewModel, made once the screen's handlers have loaded
        /// </summary>
        public IDeviceNodeSelectionViewModel DeviceScreenDeviceNodeSelectionViewModel
        {
            get { return deviceScreenDeviceNodeSelectionViewModel; }
            set { RaiseAndSetIfChanged("DeviceScreenDeviceNodeSelectionViewModel", ref deviceScreenDeviceNodeSelectionViewModel, value); }
        }

        /// <summary>
        /// The deviceScreenCompareNodeSelectionViewModel is set when the UI binding occurs
        /// </summary>
        public ICompareNodeSelectionViewModel DeviceScreenCompareNodeSelectionViewModel
        {
            get { return deviceScreenCompareNodeSelectionViewModel; }
            set { RaiseAndSetIfChanged("DeviceScreenCompareNodeSelectionViewModel", ref deviceScreenCompareNodeSelectionViewModel, value); }
        }

        /// <summary>
        /// The callback forwarder
        /// </summary>
        private IUnsolicitedUiCallbackForwarder callbackForwarder;

        /// <summary>
        /// The device node model handlers
        /// </summary>
        private readonly Dictionary<DeviceMenu, INodeModelHandler> deviceNodeModelHandlers = new Dictionary<DeviceMenu, INodeModelHandler>();

        /// <summary>
        /// The event aggregator
        /// </summary>
        private readonly IEventAggregator eventAggregator;

        /// <summary>
        /// Whether this instance has been disposed
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="SingleNodeDeviceScreenViewModel"/> class.
        /// </summary>
        public SingleNodeDeviceScreenViewModel(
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
            if (unsolicitedUiService == null)
            {
                throw new ArgumentNullException("unsolicitedUiService");
            }

            if (currentdeviceInformation == null)
            {
                throw new ArgumentNullException("currentdeviceInformation");
            }

            if (navigationControlViewModelFactory == null)
            {
                throw new ArgumentNullException("navigationControlViewModelFactory");
            }

            if (navigationControlMenuBuilderFactory == null)
            {
                throw new ArgumentNullException("navigationControlMenuBuilderFactory");
            }

            // Unlike the services checked above, the event aggregator is not checked for null
            // here. It is passed on to the callback forwarder as it stands.
            this.eventAggregator = eventAggregator;

            this.deviceUiService = unsolicitedUiService;

            this.CurrentNodeInformation = currentdeviceInformation;

            this.NavigationControlMenuBuilderFactory = navigationControlMenuBuilderFactory;

            this.NavigationControlViewModelFactory = navigationControlViewModelFactory;

            // This flag is cleared for the new instance before asynchronous initialization begins.
            this.NodeHandlersInitializationFailed = false;

            // Initialization starts from the constructor without being awaited. Members that read
            // handlers or selection view models may run before those are set, which is why most of
            // them check for null first.
            AsyncInitOperation.Execute(this.InitializeAsync);
        }

        /// <summary>
        /// Sends the device icon of the device node model handler.
        /// </summary>
        private void SendDeviceIcon()
        {
            if (this.DeviceScreenDeviceNodeModelHandler != null)
            {
                this.Messenger.Send(MessengerName.Device, MessageType.UpdateDeviceScreenIcon, this.DeviceScreenDeviceNodeModelHandler.DeviceIcon);
            }
        }

        /// <summary>
        /// Initializes the components.
        /// </summary>
        protected new void InitializeComponents()
        {
            try
            {
                if (this.DeviceScreenDeviceNodeModelHandler != null)
                {
                    // View creation is queued as background work. The icon message below is sent
                    // without waiting for the unsolicited-prompt registration to finish.
                    this.QueueWork(null, this.CreateView, this.CreateView_Completed);

                    if (this.Logger != null)
                    {
                        this.Logger.Log(new LogEntry("DeviceScreenViewModel - CreateView: Creating TopLevelFunctionalGroupsAlias for device " + this.CurrentNodeInformation.NodeSystemId, TraceEventType.Information));
                    }

                    this.SendDeviceIcon();
                }
            }
            catch (Exception ex)
            {
                this.ErrorHandler.HandleError(
                    this.GetType().Name,
                    "CreateView",
                    Common.LanguageResource.DeviceScreenResource.ErrorOnCreateView,
                    ex,
                    ErrorDisposition.Continue,
                    null,
                    ErrorDisplayType.ShowBoth);
            }
        }

        /// <summary>
        /// Does the things that need to occur after the CreateView is complete.
        /// </summary>
        /// <param name="args">The <see cref="RunWorkerCompletedEventArgs" /> instance containing the event data.</param>
        private void CreateView_Completed(RunWorkerCompletedEventArgs args)
        {
            // Nothing Implemented
        }

        /// <summary>
        /// Does the things for Creating the DeviceScreen View.
        /// </summary>
        /// <param name="args">The <see cref="DoWorkEventArgs" /> instance containing the event data.</param>
        private void CreateView(DoWorkEventArgs args)
        {
            try
            {
                // Registration needs the node's system id, because the view identifier is formed
                // from that id and the node's view data source text.
                if (this.deviceUiService != null && this.CurrentNodeInformation != null)
                {
                    SystemId systemId = this.CurrentNodeInformation.NodeSystemId;
                    DeviceViewIdentifier.DeviceViewIdentifier deviceViewIdentifier = new DeviceViewIdentifier.DeviceViewIdentifier(systemId, this.CurrentNodeInformation.NodeViewDataSource.ToString());

                    // A forwarder that already exists is reused on later runs instead of being
                    // replaced, so prompts keep going to the same messenger and error handler.
                    if (this.callbackForwarder != null)
                    {
                        this.deviceUiService.RegisterCallback(this.callbackForwarder, deviceViewIdentifier, null, this.ModelContext);
                    }
                    else
                    {
                        // The forwarder is built from the device handler's renderer bootstrapper
                        // and behavior. That handler must be set before this work runs;
                        // InitializeComponents queues this work only when it is not null.
                        this.callbackForwarder = new UnsolicitedUiCallbackForwarder(
                        systemId.ToString(),
                        Messenger,
                        this.ErrorHandler,
                        this.DeviceScreenDeviceNodeModelHandler.RendererBootstrapper,
                        this.Logger,
                        this.SaveCancelServices,
                        this.DeviceScreenDeviceNodeModelHandler.RendererBehavior,
                        this.eventAggregator);
                        this.deviceUiService.RegisterCallback(this.callbackForwarder, deviceViewIdentifier, null, this.ModelContext);
                    }
                }
            }
            catch (Exception ex)
            {
                if (this.Logger != null)
                {
                    this.Logger.Log(new LogEntry(string.Format("An exception occurred while registering for Unsolicited UI callacks. Exception: {0}", ex), TraceEventType.Error));
                }
            }
        }

        /// <summary>
        /// Used when the user has clicked Cancel from the Node Selection and Diagnostics Menu.
        /// </summary>
        public override void RevertToLastSelectedNodeForNodeSelection()
        {
            // This throws NullReferenceException if the selection view model has not yet been
            // bound.
            this.DeviceScreenDeviceNodeSelectionViewModel.RevertToLastSelectedNode();
        }

        /// <summary>
        /// Initializes the asynchronous
        /// </summary>
        protected async Task<Status> InitializeAsync()
        {
            Status loadMenuStatus = new Status();
            Stopwatch sw = Stopwatch.StartNew();
            DeviceScreenType deviceScreenType = DeviceScreenType.Online;

            // The stopwatch is stopped straight after it starts, so this first timing only
            // measures the gap between the two calls.
            sw.Stop();
            System.Diagnostics.Trace.WriteLine(string.Format("!!LT-MSG-TIME-DSCREATE-CreateDSViewModel.InitializeDeviceScreen:{0}ms", sw.ElapsedMilliseconds));

            sw.Reset();
            sw.Start();
            // The menus and handlers are loaded before the selection view model is made. When they
            // fail it stays null, and the node data, network information and navigation steps are
            // skipped.
            loadMenuStatus = await this.LoadMenuNavigationAndView(deviceScreenType);
            if (loadMenuStatus.IsSuccessful)
            {
                this.InitializeComponents();
                this.DeviceScreenDeviceNodeSelectionViewModel = this.NodeSelectionViewModelFactory.CreateDeviceSelectionViewModel(
                    this.DeviceScreenDeviceNodeModelHandler, deviceScreenType, this, this.NodeModelHandlerFactory, this);
            }

            if (this.CurrentNodeInformation != null && this.DeviceScreenDeviceNodeSelectionViewModel != null)
            {
                await this.DeviceScreenDeviceNodeSelectionViewModel.InitializeDataAsync();

                // This second check is needed because the selection view model can be replaced by
                // binding during the await above.
                if (this.DeviceScreenDeviceNodeSelectionViewModel != null)
                {
                    this.DeviceScreenDeviceNodeSelectionViewModel.RefreshSelectionList(true);
                    // Read-only state depends on the refreshed selection, so the binding is told
                    // to re-read it afterwards.
                    RaisePropertyChanged("IsReadOnly");
                }

                await this.HandleDeviceScreenNetworkInformationRetrivalAsync();
                await this.CreateNavigationControlViewModelAsync();
            }

            sw.Stop();
            System.Diagnostics.Trace.WriteLine(string.Format("!!LT-MSG-TIME-DSCREATE-LoadMenuNavigationAndView:{0}ms", sw.ElapsedMilliseconds));

            return loadMenuStatus;
        }

        /// <summary>
        /// Builds the navigation control of the selected node with the menu builder and loads each root menu's tree for that node.
        /// </summary>
        private Task CreateNavigationControlViewModelAsync()
        {
            return this.CreateNavigationControlViewModelAsync(this.NavigationControlMenuBuilderFactory, this.NavigationControlViewModelFactory,
                this.DeviceScreenDeviceNodeSelectionViewModel.SelectedDeviceModel, this.DeviceScreenDeviceNodeSelectionViewModel.GetCurrentNodeInformation(),
                this.DeviceScreenDeviceNodeModelHandler, this.CurrentNodeInformation);
        }

        /// <summary>
        /// Refreshs the node data asynchronous.
        /// </summary>
        /// <returns>State.</returns>
        public override async Task<Status> RefresheNodeDataAsync()
        {
            Status refreshNodeDataStatus = new Status();

            if (this.DeviceScreenDeviceNodeSelectionViewModel != null)
            {
                // The selection list is refreshed before its data is reloaded, the reverse of the
                // order used in InitializeAsync.
                this.DeviceScreenDeviceNodeSelectionViewModel.RefreshSelectionList(true);
                refreshNodeDataStatus = await this.DeviceScreenDeviceNodeSelectionViewModel.InitializeDataAsync();
            }

            return refreshNodeDataStatus;
        }

        /// <summary>
        /// Initializes the node asynchronous
        /// </summary>
        public override async Task<Status> InitializeNodeDataAsync()
        {
            Status refreshNodeDataStatus = new Status();

            if (this.DeviceScreenDeviceNodeSelectionViewModel != null)
            {
                this.DeviceScreenDeviceNodeSelectionViewModel.RefreshSelectionList(true);
                refreshNodeDataStatus = await this.DeviceScreenDeviceNodeSelectionViewModel.InitializeDataAsync();
                // Network information is fetched only after the node data has loaded, and only
                // when a selection view model exists.
                await this.HandleDeviceScreenNetworkInformationRetrivalAsync();
            }

            return refreshNodeDataStatus;
        }

        /// <summary>
        /// Sets the node for time control.
        /// </summary>
        /// <param name="selectedLabel">The selected label.</param>
        /// <param name="sysId">The system unique identifier.</param>
        public override void SetNodeForTimeControl(string selectedLabel, SystemId sysId)
        {
            if (this.DeviceScreenDeviceNodeSelectionViewModel != null)
            {
                this.DeviceScreenDeviceNodeSelectionViewModel.SetOnlineNodeForSwitch(selectedLabel, sysId);
            }
        }

        /// <summary>
        /// Retrieves the device's connection status over the network; a device that is not connected puts the screen into its offline status.
        /// </summary>
        /// <returns>The task of the operation.</returns>
        private async Task HandleDeviceScreenNetworkInformationRetrivalAsync()
        {
            var connectionStatus = await this.DeviceConnectionStatusServiceAdministrator.GetDeviceConnectionStatus(this.CurrentNodeInformation.NodeSystemId);
            if (connectionStatus != AmsDeviceConnectionStatus.Connected)
            {
                this.UpdateDeviceScreenStatus(DeviceScreenStatus.Offline);
            }
        }

        /// <summary>
        /// Loads the menu navigation and view.
        /// </summary>
        /// <param name="deviceScreenType">Type of the device screen.</param>
        /// <returns>Load menu status</returns>
        private async Task<Status> LoadMenuNavigationAndView(DeviceScreenType deviceScreenType)
        {
            // The cast is unchecked. A factory that returns a handler that is not an
            // IDeviceNodeModelHandler throws here. A null factory leaves the handler null, and the
            // InitializeDataAsync call on the next line then throws NullReferenceException.
            this.DeviceScreenDeviceNodeModelHandler = (IDeviceNodeModelHandler)this.NodeModelHandlerFactory?.CreateNodeModelHandler(this.CurrentNodeInformation, deviceScreenType);

            Status loadMenuStatus = await this.DeviceScreenDeviceNodeModelHandler.InitializeDataAsync();
            // If the device handler fails to load, the method returns before the compare handler
            // is created or any handler is registered. GetNodeModelHandler then returns null for
            // every menu.
            if (!loadMenuStatus.IsSuccessful)
            {
                return loadMenuStatus;
            }

            // The compare handler is built with the current node as both the reference node and
            // the only member of the comparison list, so the compare view starts out comparing the
            // device with itself.
            this.DeviceScreenCompareNodeModelHandler = this.NodeModelHandlerFactory?.CreateCompareNodeModelHandler(this.CurrentNodeInformation, new List<INodeDetails>() { this.CurrentNodeInformation });

            var editableModelHandler = this.DeviceScreenDeviceNodeModelHandler as IEditableNodeModelHandler;
            if (editableModelHandler != null)
            {
                // The device handler reports changes to its modified-parameter list to this view
                // model only when it also implements IEditableNodeModelHandler. A read-only
                // handler sends no such notifications.
                editableModelHandler.ChangeInModifiedParameterListNotificationCallback = this;
            }

            var editableCompareModelHandler = this.DeviceScreenCompareNodeModelHandler;
            if (editableCompareModelHandler != null)
            {
                editableCompareModelHandler.ChangeInModifiedParameterListNotificationCallback = this;
            }

            // Handlers are registered only after both handlers have loaded. If compare loading
            // fails, the device handler has been created but no menu maps to it.
            loadMenuStatus = await this.DeviceScreenCompareNodeModelHandler.InitializeDataAsync();
            if (loadMenuStatus.IsSuccessful)
            {
                this.RegisterNodeHandlers();
            }

            return loadMenuStatus;
        }

        /// <summary>
        /// Handles the closing device screen.
        /// </summary>
        /// <returns>True/False</returns>
        protected override bool HandleClosingDeviceScreen()
        {
            // The screen counts as in edit only when no save is in progress or being cancelled. A
            // close that arrives during a save or a cancel therefore skips the cancel-before-close
            // path, even when the handler still reports an edit state.
            bool isInEdit = this.DeviceScreenDeviceNodeModelHandler != null
                && this.ProcessStatus != DeviceScreenProcessStatusEnum.InProgress
                && this.ProcessStatus != DeviceScreenProcessStatusEnum.Canceling
                && this.DeviceScreenDeviceNodeModelHandler.IsInEditState();

            // When there are unsaved edits, the edit is cancelled and the tree selection reverted
            // before the window closes. A true return value tells the caller that this cancel path
            // was taken.
            if (isInEdit)
            {
                // Cancel Prior to and Revert Tree Node Selection back to the originally selected tree node
                this.HandleCancelBeforeWindowCloses();
            }

            // Only do these other items if a Cancel Before Close was not triggered.
            if (!isInEdit && this.Messenger != null)
            {
                this.Messenger.Send(MessengerName.Device, MessageType.FavoritesNodeTreeNodes);
                this.Messenger.Send(MessengerName.Device, MessageType.SearchItemTreeNodes);
            }

            return isInEdit;
        }

        /// <summary>
        /// Registers the node handlers.
        /// </summary>
        protected void RegisterNodeHandlers()
        {
            // Dictionary.Add throws on a duplicate key, so this method may run only once per
            // instance. A second call, for example after a reload, would throw ArgumentException
            // on the first menu. Every menu except Compare shares the single device handler.
            this.deviceNodeModelHandlers.Add(DeviceMenu.Configure, this.DeviceScreenDeviceNodeModelHandler);
            this.deviceNodeModelHandlers.Add(DeviceMenu.ConfigureOffline, this.DeviceScreenDeviceNodeModelHandler);
            this.deviceNodeModelHandlers.Add(DeviceMenu.Favorites, this.DeviceScreenDeviceNodeModelHandler);
            this.deviceNodeModelHandlers.Add(DeviceMenu.BulkParameterEdit, this.DeviceScreenDeviceNodeModelHandler);
            this.deviceNodeModelHandlers.Add(DeviceMenu.ProcessVariables, this.DeviceScreenDeviceNodeModelHandler);
            this.deviceNodeModelHandlers.Add(DeviceMenu.DeviceDiagnostics, this.DeviceScreenDeviceNodeModelHandler);
            this.deviceNodeModelHandlers.Add(DeviceMenu.Compare, this.DeviceScreenCompareNodeModelHandler);
        }

        /// <summary>
        /// Activates the copy all buttons.
        /// </summary>
        /// <param name="isEnabled">if set to <c>true</c> [is enabled].</param>
        public override void ActivateCopyAllButtons(bool isEnabled)
        {
            (this.DeviceScreenCompareNodeSelectionViewModel as CompareNodeSelectionViewModel)?.ActivateCopyAllButtons(isEnabled);
        }

        /// <summary>
        /// Gets the node model handler.
        /// </summary>
        /// <returns>Node Model Handler.</returns>
        public override INodeModelHandler GetNodeModelHandler()
        {
            // Menus that are not registered, or any menu selected before registration has
            // finished, return null. Callers must handle the null.
            if (this.deviceNodeModelHandlers.ContainsKey(this.DeviceMenuSelected))
            {
                return this.deviceNodeModelHandlers[this.DeviceMenuSelected];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the device node model handler.
        /// </summary>
        /// <returns>Device Node Model Handler.</returns>
        public override IDeviceNodeModelHandler GetDeviceNodeModelHandler()
        {
            return this.DeviceScreenDeviceNodeModelHandler;
        }

        /// <summary>
        /// Refreshs the process variable navigation tree asynchronous.
        /// </summary>
        /// <param name="nodeInformation">The node information.</param>
        /// <returns>Task.</returns>
        public async Task RefreshProcessVariableNavigationTreeAsync(ISelectedNodeInformation nodeInformation)
        {
            // Each tree refresh does nothing when the navigation view model does not implement the
            // updater interface.
            if (this.NavigationControlViewModel is IRootNavigationItemViewModelUpdater viewModel)
            {
                await viewModel.RefreshProcessVariableNavigationTreeAsync(nodeInformation);
            }
        }

        /// <summary>
        /// Refreshs the diagnostics navigation tree asynchronous.
        /// </summary>
        /// <param name="nodeInformation">The node information.</param>
        /// <returns>Task.</returns>
        public async Task RefreshDiagnosticsNavigationTreeAsync(ISelectedNodeInformation nodeInformation)
        {
            if (this.NavigationControlViewModel is IRootNavigationItemViewModelUpdater viewModel)
            {
                await viewModel.RefreshDiagnosticsNavigationTreeAsync(nodeInformation);
            }
        }

        /// <summary>
        /// Refreshs the maintenance navigation tree asynchronous.
        /// </summary>
        /// <param name="nodeInformation">The node information.</param>
        /// <returns>Task.</returns>
        public async Task RefreshMaintenanceNavigationTreeAsync(ISelectedNodeInformation nodeInformation)
        {
            if (this.NavigationControlViewModel is IRootNavigationItemViewModelUpdater viewModel)
            {
                await viewModel.RefreshMaintenanceNavigationTreeAsync(nodeInformation);
            }
        }

        /// <summary>
        /// Refreshs the configure navigation tree asynchronous.
        /// </summary>
        /// <param name="nodeInformation">The node information.</param>
        /// <returns>Task.</returns>
        public async Task RefreshConfigureNavigationTreeAsync(ISelectedNodeInformation nodeInformation)
        {
            if (this.NavigationControlViewModel is IRootNavigationItemViewModelUpdater viewModel)
            {
                await viewModel.RefreshConfigureNavigationTreeAsync(nodeInformation);
            }
        }

        /// <summary>
        /// Refreshs the offline configure navigation tree asynchronous.
        /// </summary>
        /// <param name="nodeInformation">The node information.</param>
        /// <returns>Task.</returns>
        public async Task RefreshOfflineConfigureNavigationTreeAsync(ISelectedNodeInformation nodeInformation)
        {
            if (this.NavigationControlViewModel is IRootNavigationItemViewModelUpdater viewModel)
            {
                await viewModel.RefreshOfflineConfigureNavigationTreeAsync(nodeInformation);
            }
        }

        /// <summary>
        /// Handles the messenger display message.
        /// </summary>
        /// <param name="message">The message.</param>
        public void DisplayMessage(IPopUpMessage message)
        {
            // The messenger is not null-checked here, unlike in HandleClosingDeviceScreen.
            this.Messenger.Send(MessengerName.Device, MessageType.DisplayMessage, message);
        }

        /// <summary>
        /// Closes the device screen.
        /// </summary>
        public void CloseDeviceScreen()
        {
            this.Messenger.Send(MessengerName.Device, MessageType.CloseMainWindow);
        }

        /// <summary>
        /// Refreshes the compare navigation tree asynchronous.
        /// </summary>
        /// <param name="nodeInformations">The node informations.</param>
        /// <returns>Refresh task.</returns>
        public async Task RefreshCompareNavigationTreeAsync(List<ISelectedNodeInformation> nodeInformations)
        {
            if (this.NavigationControlViewModel is IRootNavigationItemViewModelUpdater viewModel)
            {
                this.SetSelectedRootNavigationItemPath(nodeInformations);
                // Code after this await may continue off the UI thread, so nothing that touches
                // bound UI state should be added after it.
                await viewModel.RefreshCompareNavigationTreeAsync(nodeInformations).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Releases managed resources
        /// </summary>
        /// <param name="disposing">if it is disposing</param>
        protected override void Dispose(bool disposing)
        {
            // Dispose can be called more than once; the flag makes later calls return early, so
            // neither the handler cleanup nor the base disposal runs twice.
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                // The handlers, selection view models, navigation view model and save/cancel
                // services are disposed on a thread-pool task that is not awaited. Dispose
                // therefore returns, and the base class is disposed, before this cleanup has
                // finished. Nothing here may rely on these objects being released by the time
                // Dispose returns.
                System.Threading.Tasks.Task.Run(() =>
                {
                    if (this.DeviceScreenDeviceNodeModelHandler is IDisposable)
                    {
                        this.DeviceScreenDeviceNodeModelHandler.Dispose();
                    }

                    (this.DeviceScreenCompareNodeModelHandler as IDisposable)?.Dispose();
                    (this.DeviceScreenDeviceNodeSelectionViewModel as IDisposable)?.Dispose();
                    (this.DeviceScreenCompareNodeSelectionViewModel as IDisposable)?.Dispose();
                    (this.NavigationControlViewModel as IDisposable)?.Dispose();
                    this.SaveCancelServices?.Dispose();
                }).ConfigureAwait(false);
            }

            // The flag is set before the background cleanup completes, so a second Dispose call
            // will not wait for it or repeat it.
            this.disposed = true;

            base.Dispose(disposing);
        }
    }
}
