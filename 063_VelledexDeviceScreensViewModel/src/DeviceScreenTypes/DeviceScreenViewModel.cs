using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Async;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Common.Messages;
using Velledex.DeviceScreens.Common.ViewModels;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.ViewModel.ContentViewModel;
using Velledex.DeviceScreens.ViewModel.Factories;
using Velledex.DeviceScreens.ViewModel.NodeSelection;
using Velledex.DeviceScreens.ViewModel.UtilityViewModel;
using Velledex.DeviceUI.UidRenderer.Common.Behaviors;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.DeviceScreenTypes
{
    /// <summary>
    /// Base of the device screen view models (single node, compare, online only, empty): holds the
    /// screen's services, its save/cancel services (the screen is their callback), its navigation
    /// control and the node model handlers, and runs save, cancel and close through the save/cancel
    /// services.
    /// </summary>
    public abstract class DeviceScreenViewModel : DeviceScreenBaseViewModel, IDeviceScreenUiViewModel, ISaveCancelCallback, IDeviceSelectionNotificationCallback, IDisplayAreaCallback
    {
        private readonly List<IDeviceScreenError> rendererErrorList = new List<IDeviceScreenError>();
        private INavigationControlViewModel navigationControlViewModel;
        private DeviceScreenProcessStatusEnum processStatus;
        private string busyDeviceScreenMessage;
        private bool disposed;
        private UserInteractionResult selectionChangeAnswer = UserInteractionResult.Yes;
        private bool isSelectionPopUpDisplayed;
        private bool saveWillProceed;

        /// <summary>
        /// Initializes a screen without services (the empty screen).
        /// </summary>
        protected DeviceScreenViewModel(ILogger logger, IDeviceScreenErrorHandler errorHandler)
            : base(logger, errorHandler)
        {
            this.AsyncInitOperation = new AsyncOperation<Status>(logger);
        }

        /// <summary>
        /// Initializes a screen with its services; the screen registers with the messenger and
        /// makes its save/cancel services with itself as their callback.
        /// </summary>
        protected DeviceScreenViewModel(
            IDeviceModelProvider modelProvider,
            IModelFactory modelFactory,
            IModelContext modelContext,
            DeviceScreenMode mode,
            ILogger logger,
            IDeviceMessenger messenger,
            IDeviceScreenErrorHandler errorHandler,
            IDeviceScreenAccessServices deviceScreenAccessServices,
            IDeviceScreenMainWindowCallback mainWindowCallback,
            INodeModelHandlerFactory nodeModelHandlerFactory,
            INodeSelectionViewModelFactory nodeSelectionViewModelFactory,
            IDeviceConnectionStatusServiceAdministrator deviceConnectionStatusServiceAdministrator,
            IElectronicSignatureService electronicSignatureService,
            IEventAggregator eventAggregator,
            IDeviceScreenHostOptions deviceScreenHostOptions)
            : base(logger, errorHandler)
        {
            this.AsyncInitOperation = new AsyncOperation<Status>(logger);
            if (modelProvider == null)
            {
                throw new ArgumentNullException("modelProvider");
            }

            if (messenger == null)
            {
                throw new ArgumentNullException("messenger");
            }

            this.DeviceModelProvider = modelProvider;
            this.ModelFactory = modelFactory;
            this.ModelContext = modelContext;
            this.Mode = mode;
            this.DeviceScreenAccessServices = deviceScreenAccessServices;
            this.DeviceScreenMainWindowCallback = mainWindowCallback;
            this.NodeModelHandlerFactory = nodeModelHandlerFactory;
            this.NodeSelectionViewModelFactory = nodeSelectionViewModelFactory;
            this.DeviceConnectionStatusServiceAdministrator = deviceConnectionStatusServiceAdministrator;
            this.ElectronicSignatureService = electronicSignatureService;
            this.EventAggregator = eventAggregator;
            this.DeviceScreenHostOptions = deviceScreenHostOptions;

            this.Messenger = messenger;
            messenger.Register(this);

            this.SaveCancelServices = new SaveCancelServices(logger, errorHandler, messenger, this, this as IDeviceSelectionNotificationCallback, electronicSignatureService);
            this.DisplayAreaViewModelFactory = new DisplayAreaViewModelFactory(logger, errorHandler,
                new UidBaseScreenContentViewModel(new DefaultOfflineRendererBehavior(), logger, errorHandler, DeviceScreenStatus.Default), this, messenger, this.SaveCancelServices);
        }

        /// <summary>Gets the operation that runs the screen's initialization started by its constructor.</summary>
        public AsyncOperation<Status> AsyncInitOperation { get; }

        /// <summary>Gets the screen's rules and menus.</summary>
        public IDeviceModelProvider DeviceModelProvider { get; }

        /// <summary>Gets the client model factory.</summary>
        protected IModelFactory ModelFactory { get; }

        /// <summary>Gets the client model context.</summary>
        protected IModelContext ModelContext { get; }

        /// <summary>Gets the hosting mode of the screen.</summary>
        protected DeviceScreenMode Mode { get; }

        /// <summary>Gets the read/write permission checks.</summary>
        protected IDeviceScreenAccessServices DeviceScreenAccessServices { get; }

        /// <summary>Gets the main window the screen reports to.</summary>
        protected IDeviceScreenMainWindowCallback DeviceScreenMainWindowCallback { get; }

        /// <summary>Gets the factory of the node model handlers.</summary>
        protected INodeModelHandlerFactory NodeModelHandlerFactory { get; }

        /// <summary>Gets the factory of the node selection view models.</summary>
        protected INodeSelectionViewModelFactory NodeSelectionViewModelFactory { get; }

        /// <summary>Gets the device connection status service.</summary>
        public IDeviceConnectionStatusServiceAdministrator DeviceConnectionStatusServiceAdministrator { get; }

        /// <summary>Gets the electronic signature service.</summary>
        protected IElectronicSignatureService ElectronicSignatureService { get; }

        /// <summary>Gets the event aggregator of the screen.</summary>
        protected IEventAggregator EventAggregator { get; }

        /// <summary>Gets the host's options (null when the host gave none).</summary>
        protected IDeviceScreenHostOptions DeviceScreenHostOptions { get; }

        /// <summary>Gets the save/cancel services of the screen.</summary>
        public ISaveCancelServices SaveCancelServices { get; protected set; }

        /// <summary>Gets the factory of the screen's display areas: their default view shows a status, and the screen takes their callbacks.</summary>
        protected IDisplayAreaViewModelFactory DisplayAreaViewModelFactory { get; }

        /// <summary>Gets or sets the node the screen shows.</summary>
        protected INodeDetails CurrentNodeInformation { get; set; }

        /// <summary>Gets or sets the device node model handler of the screen.</summary>
        protected IDeviceNodeModelHandler DeviceScreenDeviceNodeModelHandler { get; set; }

        /// <summary>Gets or sets the compare node model handler of the screen.</summary>
        protected ICompareNodeModelHandler DeviceScreenCompareNodeModelHandler { get; set; }

        /// <summary>Gets or sets the menu selected in the screen.</summary>
        public DeviceMenu DeviceMenuSelected { get; set; }

        /// <summary>Gets the messenger member name of the screen.</summary>
        public MessengerName MemberName
        {
            get { return MessengerName.DeviceScreenViewModel; }
        }

        /// <summary>Gets or sets the messenger of the screen.</summary>
        public IDeviceMessenger Messenger { get; set; }

        /// <summary>Gets or sets the navigation control of the screen.</summary>
        public INavigationControlViewModel NavigationControlViewModel
        {
            get { return this.navigationControlViewModel; }
            set { this.RaiseAndSetIfChanged(ref this.navigationControlViewModel, value); }
        }

        /// <summary>Gets or sets a value indicating whether the node handlers failed to initialize.</summary>
        public bool NodeHandlersInitializationFailed { get; set; }

        /// <summary>Gets the errors the renderers reported.</summary>
        public List<IDeviceScreenError> RendererErrorList
        {
            get { return this.rendererErrorList; }
        }

        /// <summary>Gets the process status of the screen (saving, closing ...).</summary>
        public DeviceScreenProcessStatusEnum ProcessStatus
        {
            get { return this.processStatus; }
            protected set { this.RaiseAndSetIfChanged(ref this.processStatus, value); }
        }

        /// <summary>Gets the message shown while the screen is busy.</summary>
        public string BusyDeviceScreenMessage
        {
            get { return this.busyDeviceScreenMessage; }
            private set { this.RaiseAndSetIfChanged(ref this.busyDeviceScreenMessage, value); }
        }

        /// <summary>Gets the node model handler of the selected menu.</summary>
        public abstract INodeModelHandler GetNodeModelHandler();

        /// <summary>Gets the device node model handler.</summary>
        public abstract IDeviceNodeModelHandler GetDeviceNodeModelHandler();

        /// <summary>Cancels an edit before the window closes; true when the close is held up.</summary>
        protected abstract bool HandleClosingDeviceScreen();

        /// <summary>
        /// Builds the navigation control of the selected node with the menu builder and loads each root menu's tree for that node.
        /// </summary>
        protected async Task CreateNavigationControlViewModelAsync(INavigationControlMenuBuilderFactory menuBuilderFactory, INavigationControlViewModelFactory navigationControlViewModelFactory,
            INodeInformation selectedNode, INodeInformation currentNode, IDeviceNodeModelHandler deviceNodeModelHandler, INodeDetails device)
        {
            INavigationControlMenuBuilder navigationMenuBuilder = menuBuilderFactory.GetBuilder(this.DeviceModelProvider, new List<INodeInformation> { selectedNode },
                this.SaveCancelServices, this.DisplayAreaViewModelFactory, currentNode, deviceNodeModelHandler as IEditableNodeModelHandler);
            this.NavigationControlViewModel = navigationControlViewModelFactory.CreateNavigationControlViewModel(this.SaveCancelServices, this, navigationMenuBuilder);
            this.NavigationControlViewModel.NodeModelHandlerFactory = this.NodeModelHandlerFactory;
            await ((INavigationItemViewModelInitializer)this.NavigationControlViewModel).InitializeItemsAsync();
            foreach (IRootNavigationItemViewModel root in this.NavigationControlViewModel.RootMenus.Values)
            {
                await root.LoadTreeChildren(new SelectedNodeInformation
                {
                    SelectedNode = selectedNode,
                    DeviceNodeModelHandler = deviceNodeModelHandler,
                    Device = device,
                    NavigationItemPath = root.NavigationItemPath
                });
            }
        }

        /// <summary>Selects again the node selected before the last selection change (a screen without node selection has none).</summary>
        public virtual void RevertToLastSelectedNodeForNodeSelection()
        {
        }

        /// <summary>
        /// A node selection changed: while an edit is in progress the user is asked whether to abort the changes
        /// (Yes aborts them and lets the selection change; No or Cancel keeps the node selected before); the answer is kept for UserSelectedValue.
        /// </summary>
        /// <returns>The task of the operation.</returns>
        public async Task NotifySelectionChangedAsync()
        {
            this.selectionChangeAnswer = UserInteractionResult.Yes;
            this.isSelectionPopUpDisplayed = false;
            if (this.SaveCancelServices == null || !this.SaveCancelServices.IsEditInProgress)
            {
                return;
            }

            PromptMessage message = new PromptMessage
            {
                Button = PopUpMessageButton.YesNoCancel,
                MessageContent = DeviceScreenResource.ConfirmMessage,
                MessageTitle = DeviceScreenResource.DeviceScreen,
                Severity = PopoUpMessageSeverity.Warning
            };
            this.isSelectionPopUpDisplayed = true;
            await this.Messenger.Send(MessengerName.DeviceScreenErrorHandler, MessageType.Warning, message).ConfigureAwait(false);
            this.selectionChangeAnswer = message.Result;
            if (this.selectionChangeAnswer == UserInteractionResult.Yes)
            {
                this.Cancel();
            }
        }

        /// <summary>Gets the user's answer to the last selection-change question (Yes when none was asked).</summary>
        public UserInteractionResult UserSelectedValue()
        {
            return this.selectionChangeAnswer;
        }

        /// <summary>Keeps whether the save in progress will go on.</summary>
        public void SaveWillProceed(bool willProceed)
        {
            this.saveWillProceed = willProceed;
        }

        /// <summary>Gets whether the last selection change asked the user.</summary>
        public Task<bool> IsDeviceSelectionPopUpDisplayed()
        {
            return Task.FromResult(this.isSelectionPopUpDisplayed);
        }

        /// <summary>
        /// Gets the answer of the device pop-up, the question NotifySelectionChangedAsync asks on a selection change:
        /// true when it was shown and the user answered Yes (abort the changes and go on with the selection).
        /// </summary>
        public Task<bool> ShowDevicePopup()
        {
            return Task.FromResult(this.isSelectionPopUpDisplayed && this.selectionChangeAnswer == UserInteractionResult.Yes);
        }

        /// <summary>
        /// Marks each selection that carries no navigation path with the path of the root whose tree holds the
        /// navigation item selected in the screen, the tree the selected nodes are shown in.
        /// </summary>
        /// <param name="selectedNodeInformations">The selections to mark.</param>
        protected void SetSelectedRootNavigationItemPath(List<ISelectedNodeInformation> selectedNodeInformations)
        {
            string selectedPath = this.NavigationControlViewModel?.SelectedNavigationItemPath;
            IRootNavigationItemViewModel root = selectedPath == null ? null : this.NavigationControlViewModel.RootMenus?.Values
                .FirstOrDefault(item => !string.IsNullOrEmpty(item.NavigationItemPath) && selectedPath.StartsWith(item.NavigationItemPath, StringComparison.Ordinal));
            if (selectedNodeInformations == null || root == null)
            {
                return;
            }

            foreach (ISelectedNodeInformation selection in selectedNodeInformations)
            {
                if (selection != null && selection.NavigationItemPath == null)
                {
                    selection.NavigationItemPath = root.NavigationItemPath;
                }
            }
        }

        /// <summary>Keeps the errors the renderers of the display area reported.</summary>
        public void UpdateRendererErrorList(List<IDeviceScreenError> rendererErrors)
        {
            this.rendererErrorList.Clear();
            this.rendererErrorList.AddRange(rendererErrors);
        }

        /// <summary>Shows the top-level menu selected in the display area in the main window.</summary>
        public void UpdateTopLevelMenuName(string toplevelSelectedMenu, DeviceMenu deviceMenu)
        {
            this.DeviceScreenMainWindowCallback?.UpdateTopLevelMenuName(toplevelSelectedMenu, deviceMenu);
        }

        /// <summary>Sets the node of the time control (a screen without time control has none).</summary>
        public virtual void SetNodeForTimeControl(string selectedLabel, SystemId sysId)
        {
        }

        /// <summary>Enables or disables the copy-all buttons (a screen without compare has none).</summary>
        public virtual void ActivateCopyAllButtons(bool isEnabled)
        {
        }

        /// <summary>Initializes the node's data.</summary>
        public virtual Task<Status> InitializeNodeDataAsync()
        {
            return Task.FromResult(new Status(null, StatusType.Ok, true));
        }

        /// <summary>Reads the node's data again.</summary>
        public virtual Task<Status> RefresheNodeDataAsync()
        {
            return Task.FromResult(new Status(null, StatusType.Ok, true));
        }

        /// <summary>Saves the screen's edits.</summary>
        public void Save()
        {
            IEditableNodeModelHandler handler = this.GetNodeModelHandler() as IEditableNodeModelHandler;
            if (handler != null && this.SaveCancelServices != null)
            {
                _ = this.SaveCancelServices.HandleServiceOperation(new SaveChangesData(handler));
            }
        }

        /// <summary>Cancels the screen's edits.</summary>
        public void Cancel()
        {
            IEditableNodeModelHandler handler = this.GetNodeModelHandler() as IEditableNodeModelHandler;
            if (handler != null && this.SaveCancelServices != null)
            {
                _ = this.SaveCancelServices.HandleServiceOperation(new CancelChangesData(handler));
            }
        }

        /// <summary>Gets a value indicating whether the screen may close (false while an edit is cancelled first).</summary>
        public Task<bool> CanDeviceScreenClose()
        {
            return Task.FromResult(!this.HandleClosingDeviceScreen());
        }

        /// <summary>Gets a value indicating whether the host may close the screen: not while an edit is in progress.</summary>
        public bool CanHostCloseDeviceScreen()
        {
            return this.SaveCancelServices == null || !this.SaveCancelServices.IsEditInProgress;
        }

        /// <summary>Closes the renderers of the screen's display area.</summary>
        public async Task HandleUidRendererClose()
        {
            IRendererHandler displayArea = this.NavigationControlViewModel?.GetCurrentlySelectedDisplayArea(this.DeviceMenuSelected);
            if (displayArea != null)
            {
                await displayArea.CloseAllRenderers().ConfigureAwait(false);
            }
        }

        /// <summary>Copies all values of the right node to the left one.</summary>
        public virtual Task CopyAllToLeftAsync()
        {
            return this.Messenger.Send(MessengerName.DeviceScreenViewModel, MessageType.CopyAllToLeft);
        }

        /// <summary>Copies all values of the left node to the right one.</summary>
        public virtual Task CopyAllToRightAsync()
        {
            return this.Messenger.Send(MessengerName.DeviceScreenViewModel, MessageType.CopyAllToRight);
        }

        /// <summary>Takes the messages sent to the screen (none is acted on here).</summary>
        public virtual void Receive(MessageType type, object message)
        {
        }

        /// <summary>Tells the save/cancel services whether an edit is in progress (the node's modified-variable list changed).</summary>
        public void Notify(bool isInEditState)
        {
            this.Messenger?.Send(MessengerName.SaveCancelService, MessageType.RaiseEditInProgress, isInEditState);
        }

        /// <summary>Sets the process status of the screen.</summary>
        public void UpdateDeviceScreenStatus(DeviceScreenProcessStatusEnum status)
        {
            this.ProcessStatus = status;
        }

        /// <summary>Reports the screen status to the main window.</summary>
        public void UpdateDeviceScreenStatus(DeviceScreenStatus status)
        {
            this.DeviceScreenMainWindowCallback?.DeviceStatusUpdate(status);
        }

        /// <summary>Has the screen's host enable or disable the save and cancel buttons.</summary>
        public void UpdateSaveAndCancelButton(bool isEditInProgress)
        {
            this.Messenger?.Send(MessengerName.DeviceScreenHost, MessageType.EnableSaveAndCancel, isEditInProgress);
        }

        /// <summary>Sets the message shown while the screen is busy.</summary>
        public void UpdateBusyDeviceScreenMessage(string message)
        {
            this.BusyDeviceScreenMessage = message;
        }

        /// <summary>Prepares the renderers of the display area for a save.</summary>
        public void PreprocessUidRenderers()
        {
            this.NavigationControlViewModel?.GetCurrentlySelectedDisplayArea(this.DeviceMenuSelected)?.PreprocessUidRenderers();
        }

        /// <summary>Refreshes the renderers of the display area.</summary>
        public void RefreshUidRenderers()
        {
            this.NavigationControlViewModel?.GetCurrentlySelectedDisplayArea(this.DeviceMenuSelected)?.RefreshUidRenderers();
        }

        /// <summary>Reverts the renderers of the display area.</summary>
        public void RevertUidRenderers()
        {
            this.NavigationControlViewModel?.GetCurrentlySelectedDisplayArea(this.DeviceMenuSelected)?.RevertUidRenderers();
        }

        /// <summary>Shows the content of the given layout in the current display area.</summary>
        public void HandleSwitchView(IRendererLayout rendererLayout, DeviceMenu deviceMenu)
        {
            this.DeviceMenuSelected = deviceMenu;
            IDisplayAreaViewModel displayArea = this.NavigationControlViewModel?.GetCurrentlySelectedDisplayArea(this.DeviceMenuSelected);
            if (displayArea != null && rendererLayout != null)
            {
                _ = displayArea.UpdateContentAsync(rendererLayout);
            }
        }

        /// <summary>Shows the not-implemented view for the given navigation item.</summary>
        public void HandleSwitchToEmptyView(INavigationItemViewModel view, DeviceMenu deviceMenu)
        {
            this.DeviceMenuSelected = deviceMenu;
            this.NavigationControlViewModel?.GetCurrentlySelectedDisplayArea(this.DeviceMenuSelected)?.SetContentToStatusDisplay(DeviceScreenStatus.UnImplemented);
        }

        /// <summary>Cancels the edit in progress before the window closes (the user's changes are dropped).</summary>
        protected void HandleCancelBeforeWindowCloses()
        {
            IEditableNodeModelHandler handler = this.GetNodeModelHandler() as IEditableNodeModelHandler;
            if (handler != null && this.SaveCancelServices != null)
            {
                _ = this.SaveCancelServices.HandleServiceOperation(new DeviceScreenClosingCancelData(handler));
            }
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                this.Messenger?.Unregister(this);
                (this.SaveCancelServices as IDisposable)?.Dispose();
                this.rendererErrorList.Clear();
                this.AsyncInitOperation?.Dispose();
            }

            this.disposed = true;
            base.Dispose(disposing);
        }
    }
}
