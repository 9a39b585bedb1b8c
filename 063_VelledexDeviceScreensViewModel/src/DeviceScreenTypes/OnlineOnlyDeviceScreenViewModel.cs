/*
 * Drives a device screen that works only against the connected device, with one device node model
 * handler serving every menu it registers. The constructor checks its dependencies and then starts
 * InitializeAsync through the base class's async init operation. That path creates and loads the
 * handler for the model provider's screen type and registers it for four device menus. It then
 * queues registration for unsolicited UI callbacks in the background, sends the device icon, and
 * builds the node's selection view model and the navigation control. Later refreshes go through
 * the selection view model, closing cancels an open edit, and disposal releases the owned parts on
 * a worker thread.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data.DeviceViewIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.ViewModel.UtilityViewModel;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;
using Velledex.Utilities.Common.Interfaces;
using Velledex.DeviceScreens.Common.LanguageResource;

namespace Velledex.DeviceScreens.ViewModel.DeviceScreenTypes
{
    public partial class OnlineOnlyDeviceScreenViewModel : DeviceScreenViewModel
    {

        /// <summary>
        /// Null until HandleNodeModelHandler assigns it from the factory. SendDeviceIcon,
        /// InitializeComponents and HandleClosingDeviceScreen check it for null before use, and it
        /// is the one handler that every registered menu maps to.
        /// </summary>
        protected IDeviceNodeModelHandler DeviceScreenDeviceNodeModelHandler;

        private IDeviceNodeWithoutSelectionViewModel deviceScreenDeviceNodeSelectionViewModel;
        /// <summary>
        /// Replaced on each successful InitializeDeviceNodeAsync. The setter goes through the
        /// base's RaiseAndSetIfChanged with the property name.
        /// </summary>
        public IDeviceNodeWithoutSelectionViewModel DeviceScreenDeviceNodeSelectionViewModel
        {
            get
            {
                return deviceScreenDeviceNodeSelectionViewModel;
            }

            set
            {
                RaiseAndSetIfChanged(nameof(DeviceScreenDeviceNodeSelectionViewModel), ref deviceScreenDeviceNodeSelectionViewModel, value);
            }
        }

        /// <summary>
        /// The _current node information
        /// </summary>
        protected readonly INodeDetails CurrentNodeInformation;

        private readonly IUnsolicitedUiService unsolicitedUiService;

        protected readonly INavigationControlMenuBuilderFactory NavigationControlMenuBuilderFactory;

        /// <summary>
        /// The navigation control view model factory
        /// </summary>
        protected readonly INavigationControlViewModelFactory NavigationControlViewModelFactory;

        /// <summary>
        /// Mode of operations
        /// </summary>
        protected readonly bool IsHighLatency;

        /// <summary>
        /// Default menu source type.
        /// </summary>
        protected readonly MenuSourceType DefaultMenuSourceType;

        /// <summary>
        /// Determines if should show function blocks.
        /// </summary>
        protected readonly bool ShowFunctionBlocks;

        /// <summary>
        /// Created lazily on the first background registration and reused by later ones, so
        /// repeated InitializeComponents calls register the same forwarder instance.
        /// </summary>
        private IUnsolicitedUiCallbackForwarder unsolicitedUiCallbackForwarder;
        /// <summary>
        /// Maps a selected device menu to the handler that GetNodeModelHandler returns; it is
        /// filled by RegisterNodeHandlers.
        /// </summary>
        private readonly IDictionary<DeviceMenu, INodeModelHandler> nodeHandlers = new Dictionary<DeviceMenu, INodeModelHandler>();
        private readonly IEventAggregator eventAggregator;
        /// <summary>
        /// Set by Dispose so that the release work runs at most once.
        /// </summary>
        private bool disposed;

        public OnlineOnlyDeviceScreenViewModel(IDeviceModelProvider modelProvider, DeviceScreenMode mode, ILogger logger, IDeviceMessenger messenger, IDeviceScreenErrorHandler errorHandler, IModelFactory modelFactory, IModelContext modelContext, IDeviceScreenAccessServices deviceScreenAccessServices, IDeviceScreenMainWindowCallback mainWindowCallback, IUnsolicitedUiService unsolicitedUiService, INavigationControlViewModelFactory navigationControlViewModelFactory, INavigationControlMenuBuilderFactory navigationControlMenuBuilderFactory, INodeModelHandlerFactory nodeModelHandlerFactory, INodeSelectionViewModelFactory nodeSelectionViewModelFactory, INodeDetails currentdeviceInformation, IDeviceConnectionStatusServiceAdministrator deviceConnectionStatusServiceAdministrator, IElectronicSignatureService electronicSignatureService, IEventAggregator eventAggregator, IDeviceScreenHostOptions deviceScreenHostOptions) 
            : base(modelProvider, modelFactory, modelContext, mode, logger, messenger, errorHandler, deviceScreenAccessServices, mainWindowCallback, nodeModelHandlerFactory,nodeSelectionViewModelFactory, deviceConnectionStatusServiceAdministrator, electronicSignatureService, eventAggregator, deviceScreenHostOptions)
        {
            // These four dependencies are required here; the remaining arguments go to the base
            // constructor.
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

            // The fields must be assigned before the init operation starts, because
            // InitializeAsync reads CurrentNodeInformation and both navigation factories.
            this.eventAggregator = eventAggregator;
            this.unsolicitedUiService = unsolicitedUiService;
            this.CurrentNodeInformation = currentdeviceInformation;
            this.NavigationControlMenuBuilderFactory=navigationControlMenuBuilderFactory;
            NavigationControlViewModelFactory = navigationControlViewModelFactory; 
            NodeHandlersInitializationFailed = false;

            // Starts the device node setup through the base class's AsyncInitOperation, as the
            // last step once all fields are set.
            AsyncInitOperation.Execute(InitializeAsync);
        }

        private void SendDeviceIcon()
        {
            if (DeviceScreenDeviceNodeModelHandler != null)
            {
                // Pushes the handler's icon to the device screen view model channel; when there is
                // no handler, nothing is sent.
                Messenger.Send(MessengerName.DeviceScreenViewModel, MessageType.UpdateDeviceScreenIcon, DeviceScreenDeviceNodeModelHandler.DeviceIcon);
            }
        }

        /// <summary>
        /// Initializes the components.
        /// </summary>
        protected void InitializeComponents()
        {
            try
            {
                if (DeviceScreenDeviceNodeModelHandler != null)
                {
                    // Unsolicited UI registration is queued as background work, so the logging and
                    // icon message below do not wait for it. Its exceptions are caught and logged
                    // inside the lambda and never reach the outer catch.
                    QueueWork(null, (args) => // Execute in backround
                    {
                        try
                        {
                            if (unsolicitedUiService != null && CurrentNodeInformation != null)
                            {
                                var systemId = CurrentNodeInformation.NodeSystemId;
                                // The view identifier pairs the node system id with the text form
                                // of the node's view data source; the same id is also passed as a
                                // string to the forwarder.
                                DeviceViewIdentifier deviceId = new DeviceViewIdentifier(systemId, CurrentNodeInformation.NodeViewDataSource.ToString());
                                // register for Unsolicited 
                                if (unsolicitedUiCallbackForwarder == null)
                                {
                                    unsolicitedUiCallbackForwarder = new UnsolicitedUiCallbackForwarder(systemId.ToString(),
                                                                                             Messenger, 
                                                                                             ErrorHandler, 
                                                                                             DeviceScreenDeviceNodeModelHandler.RendererBootstrapper,
                                                                                             Logger,
                                                                                             SaveCancelServices,
                                                                                             DeviceScreenDeviceNodeModelHandler.RendererBehavior,
                                                                                             eventAggregator);
                                }

                                // Registration runs each time this work item runs, including when
                                // the forwarder already existed.
                                unsolicitedUiService.RegisterCallback(unsolicitedUiCallbackForwarder, deviceId, null, ModelContext);
                            }
                        }
                        catch (Exception exception)
                        {
                            if (Logger != null)
                            {
                                Logger.Log(new LogEntry($"An exception occurred while registering for Unsolicited UI callacks. Exception: {exception}", TraceEventType.Error));
                            }
                        }
                    },
                                null);

                    if (Logger != null)
                    {
                        Logger.Log(new LogEntry($"DeviceScreenViewModel - CreateView: Creating TopLevelFunctionalGroupsAlias for device {CurrentNodeInformation.NodeSystemId}", TraceEventType.Information));
                    }

                    SendDeviceIcon();
                }
            }
            catch (Exception exception)
            {
                // Failures on the calling thread, such as in logging or sending the icon, are
                // reported through the error handler under the name CreateView instead of being
                // thrown.
                ErrorHandler.HandleError(GetType().Name, "CreateView", DeviceScreenResource.ErrorOnCreateView, exception);
            }
        }

        /// <summary>
        /// Refreshes the node data
        /// </summary>
        /// <returns>
        /// The resulting status
        /// </returns>
        public override async Task<Status> RefresheNodeDataAsync()
        {
            var status = new Status();

            // When the selection view model is null, the default Status created above is
            // returned. Otherwise it is overwritten by the data load result.
            if (DeviceScreenDeviceNodeSelectionViewModel != null)
            {
                status = await DeviceScreenDeviceNodeSelectionViewModel.InitializeDataAsync();
            }

            return status;
        }

        public override async Task<Status> InitializeNodeDataAsync()
        {
            var status = new Status();

            if (DeviceScreenDeviceNodeSelectionViewModel != null)
            {
                // The returned status is this load's result. The status of the following
                // InitializeDeviceNodeAsync is neither checked nor returned, and when its handler
                // load succeeds that call creates a new selection view model in place of this one.
                status = await DeviceScreenDeviceNodeSelectionViewModel.InitializeDataAsync();
                await InitializeDeviceNodeAsync();
            }

            return status;
        }

        /// <summary>
        /// Initializes the screen: its device node.
        /// </summary>
        /// <returns>The status of the initialization.</returns>
        private Task<Status> InitializeAsync()
        {
            return InitializeDeviceNodeAsync();
        }

        /// <summary>
        /// Loads and registers the device node's model handler for the model provider's screen type and, once it loaded, sets up the components,
        /// makes the node's selection view model and builds the navigation control of the node.
        /// </summary>
        /// <returns>The status of the handler's load.</returns>
        private async Task<Status> InitializeDeviceNodeAsync()
        {
            var status = await HandleNodeModelHandler(DeviceModelProvider.GetDeviceScreenType());
            // The handler must load first, because InitializeComponents, the selection view model
            // factory and the navigation control all read DeviceScreenDeviceNodeModelHandler. When
            // the load fails, none of these steps runs and the failed status is returned.
            if (status.IsSuccessful)
            {
                InitializeComponents();
                DeviceScreenDeviceNodeSelectionViewModel = NodeSelectionViewModelFactory.CreateDeviceWithoutSelectionViewModel(DeviceScreenDeviceNodeModelHandler, NodeModelHandlerFactory);
                // The selection view model's data is loaded before SelectedDeviceModel is read, so
                // the navigation control is built for the loaded node; the status of this load is
                // not checked.
                await DeviceScreenDeviceNodeSelectionViewModel.InitializeDataAsync();
                INodeInformation node = DeviceScreenDeviceNodeSelectionViewModel.SelectedDeviceModel;
                // The same node is passed for both node arguments.
                await CreateNavigationControlViewModelAsync(NavigationControlMenuBuilderFactory, NavigationControlViewModelFactory, node, node,
                    DeviceScreenDeviceNodeModelHandler, CurrentNodeInformation);
            }

            return status;
        }

        private async Task<Status> HandleNodeModelHandler(DeviceScreenType deviceScreenType)
        {
            // The factory result is cast to IDeviceNodeModelHandler; the cast throws
            // InvalidCastException if the factory returns another INodeModelHandler type.
            DeviceScreenDeviceNodeModelHandler = (IDeviceNodeModelHandler)NodeModelHandlerFactory?.CreateNodeModelHandler(CurrentNodeInformation, deviceScreenType);

            var status = await DeviceScreenDeviceNodeModelHandler?.InitializeDataAsync();

            if (status.IsSuccessful)
            {
                // Only editable handlers get this view model as their callback for changes in the
                // modified parameter list; other handlers are used as they are.
                var editableNodeModelHandler = DeviceScreenDeviceNodeModelHandler as IEditableNodeModelHandler;
                if (editableNodeModelHandler != null)
                {
                    editableNodeModelHandler.ChangeInModifiedParameterListNotificationCallback = this;
                }
                // Register all Node Handlers
                RegisterNodeHandlers();
            }

            return status;
        }

        protected void RegisterNodeHandlers()
        {
            // All four menus map to the same device node handler, so GetNodeModelHandler returns
            // that one handler for any of them.
            nodeHandlers.Add(DeviceMenu.Device, DeviceScreenDeviceNodeModelHandler);
            nodeHandlers.Add(DeviceMenu.DeviceOnline, DeviceScreenDeviceNodeModelHandler);
            nodeHandlers.Add(DeviceMenu.DeviceFilters,DeviceScreenDeviceNodeModelHandler);
            nodeHandlers.Add(DeviceMenu.OperatorFilter, DeviceScreenDeviceNodeModelHandler);
        }

        public override INodeModelHandler GetNodeModelHandler()
        {
            // A menu without an entry, such as any menu before registration has run, yields null
            // rather than a KeyNotFoundException.
            if(!nodeHandlers.ContainsKey(DeviceMenuSelected))
            {
                return null;
            }
            return nodeHandlers[DeviceMenuSelected];
        }


        public override IDeviceNodeModelHandler GetDeviceNodeModelHandler()
        {
            // Returns the field as it stands, which is null before HandleNodeModelHandler has
            // assigned it.
            return  DeviceScreenDeviceNodeModelHandler;
        }

        /// <summary>
        /// Handle the Dispose Logic
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }
            if (disposing)
            {
                // Owned parts are released on a thread-pool task that is not awaited, so Dispose
                // marks itself done and calls the base without waiting for them.
                Task.Run(DisposeResources).ConfigureAwait(false);
            }
            // Because the flag is set here, a repeated Dispose returns at the guard above.
            disposed = true;
            base.Dispose(disposing);

        }

        /// <summary>
        /// Each part is disposed only if it implements IDisposable; a null part is skipped by the
        /// null-conditional call.
        /// </summary>
        private void DisposeResources()
        {
            (DeviceScreenDeviceNodeModelHandler as IDisposable)?.Dispose();
            (DeviceScreenDeviceNodeSelectionViewModel as IDisposable)?.Dispose();
            (NavigationControlViewModel as IDisposable)?.Dispose();
            (SaveCancelServices as IDisposable)?.Dispose();
        }

        protected override bool HandleClosingDeviceScreen()
        {
            // True only when a handler exists, the process status is neither None nor Processing,
            // and the handler reports an edit in progress. For example, a ProcessStatus of
            // Processing gives false even during an edit.
            var result = DeviceScreenDeviceNodeModelHandler != null
                         && ProcessStatus != DeviceScreenProcessStatusEnum.None
                         && ProcessStatus != DeviceScreenProcessStatusEnum.Processing
                         && DeviceScreenDeviceNodeModelHandler.IsInEditState();
            if(result)
            {
                // With an edit pending, the cancel handling runs before the window closes and the
                // close messages below are not sent.
                HandleCancelBeforeWindowCloses();
            }
            
            if (!result && Messenger != null)
            {
                // Otherwise, provided a messenger exists, the pending views and the EDD file are
                // told to close.
                Messenger.Send(MessengerName.DeviceScreenViewModel, MessageType.ClosePendingViews);
                Messenger.Send(MessengerName.DeviceScreenViewModel, MessageType.CloseEddFile);
            }

            // The caller receives true exactly when the cancel path ran.
            return result;
        }

    }
}
