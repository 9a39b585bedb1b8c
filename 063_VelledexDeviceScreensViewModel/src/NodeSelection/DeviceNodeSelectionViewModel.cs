/*
 * Manages the list of data sources (current, offline, historic, template, conventional) offered
 * for one device screen and decides which entry is selected. The constructors fill two lookup
 * tables keyed by ViewDataSource. One builds the list from the selection provider, the other picks
 * the default entry. The list starts with a single placeholder labelled for the screen type.
 * InitializeDataAsync checks which data exists for Online-sourced nodes, replaces the list, and
 * chooses the default through SIS-locked, high-latency or per-source branches, falling back to a
 * historic node, then an offline node, then closing the screen. Selection changes are confirmed
 * through a notification callback, reverted on a "No" answer, and published as
 * NodeSelectionChangedEvent.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceScreens.Common.Events;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.Logging;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Common.Messages;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.ViewModel.Events;
using Velledex.Utilities.Common;
using Velledex.Utilities.Common.Command;
using Velledex.Utilities.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace Velledex.DeviceScreens.ViewModel.NodeSelection
{

    /// <summary>
    /// View model for the Device node selection
    /// </summary>
    public class DeviceNodeSelectionViewModel : NodeSelectionViewModel, IDeviceNodeSelectionViewModel
    {
        /// <summary>
        /// Guards the paired writes of _lastSelectedDeviceModel and _selectedDeviceModel. Monitor
        /// locks are re-entrant, so RevertToLastSelectedNode can hold it and then call the setter,
        /// which takes it again on the same thread.
        /// </summary>
        private readonly object _syncLock = new object();
        private bool _isDisposed;

        #region Fields

        /// <summary>
        /// Holds the value the selection had before the latest non-null assignment.
        /// OnSelectionChangeAsync logs its source and requires it to be non-null, and
        /// RevertToLastSelectedNode restores it.
        /// </summary>
        protected INodeInformation _lastSelectedDeviceModel;
        /// <summary>
        /// Written only by RevertToLastSelectedNode. OnSelectionChangeAsync compares the current
        /// selection with it by reference to skip the confirmation prompt for the node a revert has
        /// just restored.
        /// </summary>
        protected INodeInformation _prevSelectedDeviceModel;
        protected INodeInformation _selectedHistoricDeviceModel;
        /// <summary>
        /// Asked to confirm a change whenever the selection differs from _prevSelectedDeviceModel.
        /// It may be null; then no prompt is shown and the change proceeds.
        /// </summary>
        protected IDeviceSelectionNotificationCallback _deviceSelectionNotificationCallback;

        protected readonly IEventAggregator EventAggregator;

        protected INodeInformation _selectedDeviceModel;
        private List<INodeInformation> _nodeInformationList;
        private bool _isEnabled;
        private readonly IDeviceNodeModelHandler _deviceNodeModelHandler;
        private readonly DeviceScreenType _deviceScreenType;
        private IDeviceNodeSelectionCallback _deviceNodeSelectionCallback;
        /// <summary>
        /// Maps the handler's NodeViewDataSource to the provider method that builds the list.
        /// Offline, Online and Historic share one method, and the two template sources share
        /// another. It is read with the indexer, so a source with no entry throws
        /// KeyNotFoundException, which InitializeDataAsync turns into a failed Status.
        /// </summary>
        private readonly Dictionary<ViewDataSource, Func<IDeviceNodeModelHandler, List<INodeInformation>>> NodeInformationListProviders = new Dictionary<ViewDataSource, Func<IDeviceNodeModelHandler, List<INodeInformation>>>();
        /// <summary>
        /// Maps the data source to the routine that picks the default entry once the list exists.
        /// Historic, Template and OfflineTemplate all take the first list entry.
        /// </summary>
        private readonly Dictionary<ViewDataSource, Func<Task>> DefaultSelectedNodeInformationProviders = new Dictionary<ViewDataSource, Func<Task>>();
        /// <summary>
        /// Set by RefreshSelectionList once historic entries have been fetched. Later calls without
        /// the force flag return at once, so historic data is fetched again only on a forced
        /// refresh.
        /// </summary>
        private bool _isHistoricDataCached = false;
        /// <summary>
        /// Maps the screen type to the label of the placeholder entry shown before data loads. Only
        /// Alerts uses the offline label; every other screen type uses the current-time label.
        /// </summary>
        private readonly Dictionary<DeviceScreenType, string> _deviceDefaultSelectionItemLabels = new Dictionary<DeviceScreenType, string>();
        /// <summary>
        /// True when the handler's source is Online, as set in InitializeDataAsync.
        /// SetDeviceOnlineAsDefaultSelectedNodeInfoAsync then falls back to a historic or offline
        /// node unless the device reports Connected.
        /// </summary>
        private bool _isHighLatencyConnection = false;
        /// <summary>
        /// This flag and the two below start true and are changed only by
        /// UpdateNodeAvailabilityAsync, which runs only for Online-sourced nodes. For any other
        /// source they remain true.
        /// </summary>
        private bool _isHistoricDataAvailable = true;
        private bool _isOfflineDataAvailable = true;
        private bool _isDeviceOnline = true;
        /// <summary>
        /// Passed to the selection provider, with the node details, whenever historic entries are
        /// built.
        /// </summary>
        private readonly INodeModelHandlerFactory _deviceNodeModelhandlerFactory;
        private System.Windows.Input.ICommand _refreshSelectionCommand;
        private System.Windows.Input.ICommand _onSelectionChangeCommand;

        #endregion

        #region Properties

        /// <summary>
        /// Selected Node - Online Node in selection list
        /// </summary>
        public INodeInformation SelectedDeviceModel
        {
            get
            {
                return _selectedDeviceModel;
            }
            set
            {
                lock (_syncLock)
                {
                    // Null assignments are ignored. A lookup that finds nothing therefore leaves
                    // the previous selection and _lastSelectedDeviceModel unchanged.
                    if (value == null)
                    {
                        return;
                    }

                    // The old value is copied even when the same object is assigned again, and the
                    // change notification is raised without comparison. After such an assignment
                    // _lastSelectedDeviceModel equals the current selection.
                    _lastSelectedDeviceModel = _selectedDeviceModel;
                    _selectedDeviceModel = value;
                    OnPropertyChanged(nameof(SelectedDeviceModel));
                }
            }
        }

        /// <summary>
        /// Node Information List
        /// </summary>
        public List<INodeInformation> NodeInformationList
        {
            get
            {
                return _nodeInformationList;
            }
            set
            {
                // List<T> raises no notifications for Add or Clear. Only assigning through this
                // setter tells the view that the list changed, so RefreshSelectionList assigns a
                // new copy rather than adding to the bound instance.
                RaiseAndSetIfChanged(nameof(NodeInformationList), ref _nodeInformationList, value);
            }
        }

        /// <summary>
        /// Device Node Model Handler
        /// </summary>
        public INodeModelHandler DeviceNodeModelHandler
        {
            // Exposes the handler supplied at construction through the base interface;
            // SetOnlineNodeForSwitch reads NodeDetails through it.
            get
            {
                return _deviceNodeModelHandler;
            }
        }

        /// <summary>
        /// Enable disable the Node Selector
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                // Set false at construction and true once InitializeDataAsync succeeds.
                // OnSelectionChangeAsync ignores changes while it is false, and the
                // connected-state and selection-ends events also toggle it.
                RaiseAndSetIfChanged(nameof(IsEnabled), ref _isEnabled, value);
            }
        }

        /// <summary>
        /// Refresh offline selection list command
        /// </summary>
        public System.Windows.Input.ICommand RefreshSelectionCommand
        {
            get
            {
                return _refreshSelectionCommand;
            }
            set
            {
                _refreshSelectionCommand = value;
                // Raises the notification on every assignment, with no comparison against the old
                // command.
                OnPropertyChanged(nameof(RefreshSelectionCommand));
            }
        }

        /// <summary>
        /// On selection Change Command
        /// </summary>
        public System.Windows.Input.ICommand OnSelectionChangeCommand
        {
            get
            {
                return _onSelectionChangeCommand;
            }
            set
            {
                _onSelectionChangeCommand = value;
                OnPropertyChanged(nameof(OnSelectionChangeCommand));
            }
        }

        /// <summary>
        /// Device Navigation Callback
        /// </summary>
        public IDeviceNodeSelectionCallback DeviceNodeSelectionCallback
        {
            get
            {
                return _deviceNodeSelectionCallback;
            }
            set
            {
                // This constructor does not take the callback. Until it is assigned, the message,
                // close-screen and navigation-refresh calls are skipped by their null checks.
                _deviceNodeSelectionCallback = value;
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="nodeSelectionProvider">Selection List Provider</param>
        /// <param name="deviceNodeModelHandler">Device Model Handler</param>
        /// <param name="deviceScreenType">Device Screen Type</param>
        /// <param name="logger">logger</param>
        public DeviceNodeSelectionViewModel(INodeSelectionListProvider nodeSelectionProvider, ILogger logger,
            IDeviceNodeModelHandler deviceNodeModelHandler,
            DeviceScreenType deviceScreenType, INodeModelHandlerFactory deviceNodeModelhandlerFactory, IDeviceSelectionNotificationCallback deviceSelectionNotificationCallback, IDeviceConnectionStatusServiceAdministrator deviceConnectionStatusServiceAdministrator,
            IEventAggregator eventAggregator)
            : base(nodeSelectionProvider, logger, deviceConnectionStatusServiceAdministrator)
        {
            if (null == deviceNodeModelHandler)
            {
                throw new ArgumentNullException(nameof(deviceNodeModelHandler));

            }

            if (null == deviceNodeModelhandlerFactory)
            {
                throw new ArgumentNullException(nameof(deviceNodeModelhandlerFactory));
            }

            EventAggregator = eventAggregator;

            _deviceScreenType = deviceScreenType;
            _deviceNodeModelHandler = deviceNodeModelHandler;
            _deviceNodeModelhandlerFactory = deviceNodeModelhandlerFactory;
            _deviceSelectionNotificationCallback = deviceSelectionNotificationCallback;
            // Bound to RefreshSelectionCommandAction, which runs a forced rebuild of the list on a
            // pool thread.
            this.RefreshSelectionCommand = new CommonAsyncCommand(RefreshSelectionCommandAction);
            this.OnSelectionChangeCommand = new CommonAsyncCommand(OnSelectionChange);

            // Must run before the placeholder is created, because it fills the label table read
            // two lines below.
            InitializeNodeInformationProviders();
            IsEnabled = false;

            // A screen type missing from the label table surfaces here as KeyNotFoundException
            // from the indexer. Because _selectedDeviceModel was null, this first assignment
            // leaves _lastSelectedDeviceModel null.
            this.SelectedDeviceModel = new DummyNodeInformation(_deviceDefaultSelectionItemLabels[_deviceScreenType]);
            // The list starts with only the placeholder, so the selection is a member of
            // NodeInformationList before any data loads.
            this.NodeInformationList = new List<INodeInformation>() { this.SelectedDeviceModel };
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="nodeSelectionProvider">Selection List Provider</param>
        /// <param name="deviceNodeModelHandler">Device Model Handler</param>
        /// <param name="deviceScreenType">Device Screen Type</param>
        /// <param name="logger">logger</param>
        /// <param name="deviceNodeSelectionCallback">Callback to handle Device Navigation</param>
        public DeviceNodeSelectionViewModel(INodeSelectionListProvider nodeSelectionProvider, ILogger logger,
            IDeviceNodeModelHandler deviceNodeModelHandler,
            DeviceScreenType deviceScreenType, IDeviceNodeSelectionCallback deviceNodeSelectionCallback,
            INodeModelHandlerFactory deviceNodeModelhandlerFactory, IDeviceSelectionNotificationCallback deviceSelectionNotificationCallback, IDeviceConnectionStatusServiceAdministrator deviceConnectionStatusServiceAdministrator, IEventAggregator eventAggregator)
            : base(nodeSelectionProvider, logger, deviceConnectionStatusServiceAdministrator)
        {
            if (null == deviceNodeModelHandler)
            {
                throw new ArgumentNullException(nameof(deviceNodeModelHandler));
            }

            if (null == deviceNodeSelectionCallback)
            {
                throw new ArgumentNullException(nameof(deviceNodeSelectionCallback));
            }

            if (null == deviceNodeModelhandlerFactory)
            {
                throw new ArgumentNullException(nameof(deviceNodeModelhandlerFactory));
            }

            this.EventAggregator = eventAggregator;
            _deviceScreenType = deviceScreenType;
            _deviceNodeModelHandler = deviceNodeModelHandler;
            _deviceNodeSelectionCallback = deviceNodeSelectionCallback;
            _deviceNodeModelhandlerFactory = deviceNodeModelhandlerFactory;
            _deviceSelectionNotificationCallback = deviceSelectionNotificationCallback;
            // Bound to RefreshSelectionAction. It and RefreshSelectionCommandAction run the same
            // forced rebuild.
            this.RefreshSelectionCommand = new CommonAsyncCommand(RefreshSelectionAction);
            this.OnSelectionChangeCommand = new CommonAsyncCommand(OnSelectionChange);

            InitializeNodeInformationProviders();
            IsEnabled = false;

            // Checked before indexing so the exception names the requested type and lists every
            // key the label table holds.
            if (!_deviceDefaultSelectionItemLabels.ContainsKey(_deviceScreenType))
            {
                var supportedTypes = string.Join(",", _deviceDefaultSelectionItemLabels.Keys);
                throw new InvalidOperationException(
                    $"Could not find Device Screen Type [{_deviceScreenType}], known types are [{supportedTypes}]");

            }

            this.SelectedDeviceModel = new DummyNodeInformation(_deviceDefaultSelectionItemLabels[_deviceScreenType]);
            this.NodeInformationList = new List<INodeInformation>();
            this.NodeInformationList.Add(this.SelectedDeviceModel);

            // This constructor alone subscribes to these events. A connected-state event disables
            // the selector and a selection-ends event enables it again.
            EventAggregator.GetEvent<DeviceConnectedStateEvent>().Subscribe(DeviceConnectedStateEventHandler);
            EventAggregator.GetEvent<NodeSelectionEndsEvent>().Subscribe(NodeSelectionEndsEventHandler);

        }

        /// <summary>
        /// Disables the selector whatever the payload.
        /// </summary>
        private void DeviceConnectedStateEventHandler(object obj)
        {
            IsEnabled = false;
        }

        /// <summary>
        /// Node Selection Ends Handler
        /// </summary>
        private void NodeSelectionEndsEventHandler(object arg)
        {
            // Re-enables the selector regardless of the argument, even if initialization has not
            // completed.
            IsEnabled = true;
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Node Data Initializer
        /// </summary>
        public override async Task<Status> InitializeDataAsync()
        {
            var status = new Status(null, StatusType.Information, false);
            try
            {
                // True only for Online-sourced nodes. The availability check and the no-data popup
                // below apply only in that case.
                this._isHighLatencyConnection = this._deviceNodeModelHandler.NodeDetails.NodeViewDataSource == ViewDataSource.Online;

                if (this._isHighLatencyConnection)
                {
                    // Also selects the current-time entry, if the list has one, and reads the
                    // device's connection status.
                    await this.UpdateNodeAvailabilityAsync();

                    // When there is no live device, no offline node and no historic data, the user
                    // is told and the screen closed. That path returns a success status without
                    // building a list or setting IsInitialized. Without a callback it falls
                    // through and builds the list.
                    if (!this._isDeviceOnline && !this._isOfflineDataAvailable && !this._isHistoricDataAvailable)
                    {
                        var popupMessage = new PopUpMessage
                        {
                            Button = PopUpMessageButton.OK,
                            MessageContent = DeviceScreenResource.NoDeviceInformationToDisplay,
                            MessageTitle = DeviceScreenResource.DeviceScreen,
                            Severity = PopoUpMessageSeverity.Info
                        };

                        if (_deviceNodeSelectionCallback != null)
                        {
                            _deviceNodeSelectionCallback?.DisplayMessage(popupMessage);

                            _deviceNodeSelectionCallback.CloseDeviceScreen();
                            return new Status(null, StatusType.Information, true);
                        }
                    }
                }

                // Empties the old list instance in place before dropping it, so anything still
                // holding that instance sees it empty.
                this.NodeInformationList.Clear();
                // If the provider lookup below throws, the list stays null after the catch.
                this.NodeInformationList = null;

                if (this._deviceNodeModelHandler?.NodeDetails != null)
                {
                    // The ?. guards only a null delegate. A source missing from the table throws
                    // here and lands in the catch.
                    this.NodeInformationList = NodeInformationListProviders[this._deviceNodeModelHandler.NodeDetails.NodeViewDataSource]?.Invoke(this._deviceNodeModelHandler);
                    // Cleared without going through the setter, so the default chosen below is
                    // recorded with a null predecessor. OnSelectionChangeAsync's check on
                    // _lastSelectedDeviceModel then keeps that initial default from being
                    // published until a further selection is made.
                    this._selectedDeviceModel = null;

                    // The SIS-lock check comes first, then high latency, then the plain per-source
                    // default.
                    if (this._deviceNodeModelHandler.NodeDetails.IsSisLocked)
                    {
                        await this.ProceedToSisLockedSelectionAsync();
                    }
                    else if (this._deviceNodeModelHandler.NodeDetails.IsHighLatency)
                    {
                        await this.ProceedToHighLatencySelectionAsync();
                    }
                    else
                    {
                        // Same table lookup as the two branches above. A routine that returns no
                        // task is skipped.
                        Func<Task> defaultAction = this.DefaultSelectedNodeInformationProviders[this._deviceNodeModelHandler.NodeDetails.NodeViewDataSource];
                        var defaultTask = defaultAction?.Invoke();
                        if (defaultTask != null)
                        {
                            await defaultTask;
                        }
                    }
                }

                // Reached only when no exception occurred. On failure IsEnabled keeps its previous
                // value.
                this.IsEnabled = true;
                status = new Status(null, StatusType.Information, true);
            }
            catch (Exception ex)
            {
                // A failure is marked only by the false flag; the status type stays Information in
                // both outcomes.
                status = new Status(null, StatusType.Information, false);
                string logMsg = $"[{GetType().Name}] Error Initializing Node Information: {ex.Message}";
                Logger.Log(new LogEntry(logMsg, TraceEventType.Error));
            }

            // Set after both success and failure, but not on the early close above.
            IsInitialized = true;
            return status;
        }

        /// <summary>
        /// Gets the Current selected Node Information
        /// </summary>
        public INodeInformation GetCurrentNodeInformation()
        {
            // Returns the entry labelled with the current-time text, or null when no entry
            // matches.
            INodeInformation node = null;
            try
            {
                // A null list throws here; the exception is logged with its details and null is
                // returned.
                node = NodeInformationList.Find(n => n.Label == DeviceScreenResource.CurrentTime);
            }
            catch (Exception ex)
            {
                var logEntry = new DeviceScreenLogEntry($"[{GetType().Name}] Encountered an error while trying to get the online node information", TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", ex);
                Logger.Log(logEntry);
            }

            return node;
        }

        /// <summary>
        /// On Selection change handler
        /// </summary>
        protected virtual async Task OnSelectionChangeAsync()
        {
            bool shouldProceed = false;

            // Reference comparison. It is true for the node RevertToLastSelectedNode has just
            // restored, so reselecting it asks no question.
            if (this._selectedDeviceModel == this._prevSelectedDeviceModel)
            {
                shouldProceed = true;
            }
            else
            {
                // Waits for the user's answer before reading it below. With no callback there is
                // no prompt.
                var notificationtask = this._deviceSelectionNotificationCallback?.NotifySelectionChangedAsync();
                if (notificationtask != null)
                {
                    await notificationtask;
                }

                // Only an explicit No reverts. Any other answer, or a null callback, lets the
                // change proceed.
                if (this._deviceSelectionNotificationCallback?.UserSelectedValue() == UserInteractionResult.No)
                {
                    this.RevertToLastSelectedNode();
                }
                else
                {
                    shouldProceed = true;
                }
            }

            // Besides the user's answer, publishing needs an enabled selector and a recorded
            // predecessor. Changes during initialization and the very first assignment therefore
            // go unpublished.
            if (!shouldProceed
                || !this.IsEnabled
                || this.SelectedDeviceModel == null
                || this._selectedDeviceModel == null
                || this._lastSelectedDeviceModel == null)
            {
                return;
            }

            // The selected entry must implement INodeInformationHandler. Subscribers receive that
            // entry's own handler, not the one this view model was built with.
            var newDeviceModelHandler = ((INodeInformationHandler)this.SelectedDeviceModel).NodeModelHandler;
            var nodeInformation = new SelectedNodeInformation();
            nodeInformation.DeviceNodeModelHandler = newDeviceModelHandler;
            nodeInformation.SelectedNode = this._selectedDeviceModel;
            // Publishes the new handler together with the selected entry to every subscriber of
            // NodeSelectionChangedEvent.
            this.EventAggregator.GetEvent<NodeSelectionChangedEvent>().Publish(nodeInformation);
            //Logging
            string oldNodeType = ((ViewDataSource)this._lastSelectedDeviceModel.ViewDataSource).ToString();
            string newNodeType = ((ViewDataSource)this._selectedDeviceModel.ViewDataSource).ToString();
            // The stored sources are cast to ViewDataSource for their names, giving for example
            // "Switch from Online to Historic on tag - " followed by the device tag.
            string logMessage = $"Switch from {oldNodeType} to {newNodeType} on tag - {newDeviceModelHandler.NodeDetails.DeviceTag}";
            Logger.Log(new LogEntry(logMessage, TraceEventType.Information));
        }

        /// <summary>
        /// Reverts the last changes done
        /// </summary>
        public void RevertToLastSelectedNode()
        {
            // Restoring an online view first checks the device's connection. If it is in use or
            // not connected, a historic or offline node is chosen instead of the old one.
            if (_lastSelectedDeviceModel.View is IOnlineDeviceView || _lastSelectedDeviceModel.View is IOnlineDeviceEditView)
            {
                // Waits synchronously for the asynchronous status query before comparing.
                var connectionStatus = this.DeviceConnectionStatusServiceAdministrator.GetDeviceConnectionStatus(_deviceNodeModelHandler.NodeDetails.NodeSystemId, false).Result;
                if (connectionStatus == DeviceScreens.Interfaces.AmsDeviceConnectionStatus.InUse
                    || connectionStatus == DeviceScreens.Interfaces.AmsDeviceConnectionStatus.NotConnected)
                {
                    SelectHistoricOrOfflineNode();
                    return;
                }
            }

            // _prevSelectedDeviceModel is set first so the next OnSelectionChangeAsync skips the
            // prompt. Example: with A selected the user picks B, so the setter records last=A and
            // selected=B. A No answer sets prev=A, and the setter then records last=B and
            // selected=A.
            lock (_syncLock)
            {
                this._prevSelectedDeviceModel = this._lastSelectedDeviceModel;
                SelectedDeviceModel = _lastSelectedDeviceModel;
            }
        }

        /// <summary>
        /// Set the Node for Device Online or BT200 online switch
        /// </summary>
        public void SetOnlineNodeForSwitch(string selectedLabel, SystemId sysId)
        {
            // Without node details there is nothing to build a list from, so the call does
            // nothing.
            if (this.DeviceNodeModelHandler.NodeDetails == null)
            {
                return;
            }

            // Forces historic entries into the list so the label lookups below can find them.
            RefreshSelectionList(true);

            // There are three cases. The current-time label picks that entry. A label that parses
            // as a date picks the historic entry with that exact label and system id. Any other
            // label picks the first historic entry for the system id.
            if (selectedLabel == DeviceScreenResource.CurrentTime)
            {
                this.SelectedDeviceModel = this.NodeInformationList?.FirstOrDefault(n => n.Label == DeviceScreenResource.CurrentTime);
            }
            else if (DateTime.TryParse(selectedLabel, out _))
            {
                this.SelectedDeviceModel = this.NodeInformationList?.Where(n => n.SystemId == sysId && n.ViewDataSource == ViewDataSource.Historic && n.Label == selectedLabel).FirstOrDefault();
            }
            else
            {
                this.SelectedDeviceModel = this.NodeInformationList?.Where(n => n.ViewDataSource == ViewDataSource.Historic && n.SystemId == sysId).FirstOrDefault();
            }

            // If no entry matched, the setter ignored null and the previous selection is used
            // here. The returned update task is not awaited, so this method returns before the
            // details update finishes.
            var nodeModelHandler = ((INodeInformationHandler)this.SelectedDeviceModel).NodeModelHandler;
            ((IDeviceNodeModelHandler)nodeModelHandler).UpdateNodeDetailsAsync(nodeModelHandler.NodeDetails);
        }

        /// <summary>
        /// Refresh the Current selection List ↻
        /// </summary>
        /// <param name="shouldRefresh">Force Refresh</param>
        public void RefreshSelectionList(bool shouldRefresh = false)
        {
            // Unforced calls return once historic data has been fetched.
            if (_isHistoricDataCached && !shouldRefresh)
            {
                return;
            }

            // BulkEdit and Overview screens never receive historic entries. This return comes
            // before the cache flag is set.
            if (_deviceScreenType == DeviceScreenType.BulkEdit || _deviceScreenType == DeviceScreenType.Overview)
            {
                return;
            }

            // The flag is set before the fetch below runs.
            _isHistoricDataCached = true;
            List<INodeInformation> historicSelectionList = this.NodeSelectionProvider.GetHistoricSelectionNodeInformationList(this._deviceNodeModelHandler.NodeDetails, this._deviceNodeModelhandlerFactory);
            // Copies the current list so that assigning it below passes a new instance to the
            // setter. A null list stays null and nothing is merged.
            var list = NodeInformationList?.ToList();
            if (list is not null)
            {
                foreach (INodeInformation nodeInfo in historicSelectionList)
                {
                    // Duplicates are judged by Label plus SystemId. A historic entry whose label
                    // and system id match an existing entry is skipped, while the same label on
                    // another system is added.
                    if (!list.Any(n => n.Label == nodeInfo.Label && n.SystemId == nodeInfo.SystemId))
                    {
                        list.Add(nodeInfo);
                    }
                }
            }

            NodeInformationList = list;
        }

        private void InitializeDefaultDeviceSelectionLabels()
        {
            // Dictionary.Add throws on a repeated key, so these entries can be added only once per
            // instance. Each constructor calls this exactly once through
            // InitializeNodeInformationProviders.
            _deviceDefaultSelectionItemLabels.Add(DeviceScreenType.Online, DeviceScreenResource.CurrentTime);
            _deviceDefaultSelectionItemLabels.Add(DeviceScreenType.BulkEdit, DeviceScreenResource.CurrentTime);
            _deviceDefaultSelectionItemLabels.Add(DeviceScreenType.Compare, DeviceScreenResource.CurrentTime);
            _deviceDefaultSelectionItemLabels.Add(DeviceScreenType.Configure, DeviceScreenResource.CurrentTime);
            _deviceDefaultSelectionItemLabels.Add(DeviceScreenType.Alerts, DeviceScreenResource.OfflineTime);
            _deviceDefaultSelectionItemLabels.Add(DeviceScreenType.Calibrate, DeviceScreenResource.CurrentTime);
            _deviceDefaultSelectionItemLabels.Add(DeviceScreenType.Overview, DeviceScreenResource.CurrentTime);
            _deviceDefaultSelectionItemLabels.Add(DeviceScreenType.Monitor, DeviceScreenResource.CurrentTime);
            _deviceDefaultSelectionItemLabels.Add(DeviceScreenType.ComparisonTool, DeviceScreenResource.CurrentTime);
            _deviceDefaultSelectionItemLabels.Add(DeviceScreenType.Diagnostics, DeviceScreenResource.CurrentTime);
        }


        private void InitializeNodeInformationProviders()
        {
            InitializeDefaultDeviceSelectionLabels();

            // The method groups are bound to the provider instance held at construction.
            NodeInformationListProviders.Add(ViewDataSource.Offline, NodeSelectionProvider.GetDeviceSelectionNodeInformationList);
            NodeInformationListProviders.Add(ViewDataSource.Online, NodeSelectionProvider.GetDeviceSelectionNodeInformationList);
            NodeInformationListProviders.Add(ViewDataSource.Historic, NodeSelectionProvider.GetDeviceSelectionNodeInformationList);
            NodeInformationListProviders.Add(ViewDataSource.OfflineTemplate, NodeSelectionProvider.GetTemplateSelectionNodeInformationList);
            NodeInformationListProviders.Add(ViewDataSource.Template, NodeSelectionProvider.GetTemplateSelectionNodeInformationList);
            NodeInformationListProviders.Add(ViewDataSource.ConventionalDevice, NodeSelectionProvider.GetConventionalDeviceSelectionNodeInformationList);

            // Every source that has a list provider above also has a default-selection routine
            // here.
            DefaultSelectedNodeInformationProviders.Add(ViewDataSource.Online, SetDeviceOnlineAsDefaultSelectedNodeInfoAsync);
            DefaultSelectedNodeInformationProviders.Add(ViewDataSource.Offline, SetOfflineDefaultSelectedNodeInfoAsync);
            DefaultSelectedNodeInformationProviders.Add(ViewDataSource.Historic, SetOnlineOrOfflineDefaultSelectedNodeInfoAsync);
            DefaultSelectedNodeInformationProviders.Add(ViewDataSource.Template, SetOnlineOrOfflineDefaultSelectedNodeInfoAsync);
            DefaultSelectedNodeInformationProviders.Add(ViewDataSource.OfflineTemplate, SetOnlineOrOfflineDefaultSelectedNodeInfoAsync);
            DefaultSelectedNodeInformationProviders.Add(ViewDataSource.ConventionalDevice, SetConventionalDeviceDefaultSelectedNodeInfo);

        }


        /// <summary>
        /// Sets the Online device as the default
        /// </summary>
        protected virtual async Task SetDeviceOnlineAsDefaultSelectedNodeInfoAsync()
        {
            // The status is queried even when the connection is not treated as high latency.
            var connectionStatus = await this.DeviceConnectionStatusServiceAdministrator.GetDeviceConnectionStatus(this._deviceNodeModelHandler.NodeDetails.NodeSystemId, false);

            // The fallback applies only when the source is Online and the device is not Connected;
            // otherwise the current-time entry is taken.
            if (this._isHighLatencyConnection && connectionStatus != DeviceScreens.Interfaces.AmsDeviceConnectionStatus.Connected)
            {
                this.SelectHistoricOrOfflineNode();
            }
            else
            {
                // If no entry is labelled with the current-time text, the setter ignores null.
                // Because InitializeDataAsync cleared the field, the selection then stays null.
                SelectedDeviceModel = NodeInformationList?.Where(ni => ni.Label == DeviceScreenResource.CurrentTime)?.FirstOrDefault();
            }
        }

        /// <summary>
        /// Sets the Offline device as the default
        /// </summary>
        private Task SetOfflineDefaultSelectedNodeInfoAsync()
        {
            // Selects the entry labelled with the offline-time text; if none exists, the selection
            // is left unchanged.
            SelectedDeviceModel = NodeInformationList?.Where(n => n.Label == DeviceScreenResource.OfflineTime)?.FirstOrDefault();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Sets the Online or offline device as the default
        /// </summary>
        private Task SetOnlineOrOfflineDefaultSelectedNodeInfoAsync()
        {
            // An empty or null list yields null, which the setter ignores.
            SelectedDeviceModel = this.NodeInformationList?.FirstOrDefault();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Sets the Conventional device as the default
        /// </summary>
        protected virtual Task SetConventionalDeviceDefaultSelectedNodeInfo()
        {
            // Virtual, so derived view models can choose a different default; this version takes
            // the first entry.
            SelectedDeviceModel = this.NodeInformationList?.FirstOrDefault();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Selects the default node when the System Interface is locked
        /// </summary>
        private async Task ProceedToSisLockedSelectionAsync()
        {
            // Online nodes with historic data go to the historic-or-offline fallback. Every other
            // case uses the per-source default routine.
            if (this._deviceNodeModelHandler.NodeDetails.NodeViewDataSource == ViewDataSource.Online && this._isHistoricDataAvailable)
            {
                this.SelectHistoricOrOfflineNode();
            }
            else
            {
                var defaultTask = this.DefaultSelectedNodeInformationProviders[this._deviceNodeModelHandler.NodeDetails.NodeViewDataSource]?.Invoke();
                if (defaultTask != null)
                {
                    await defaultTask;
                }
            }
        }

        /// <summary>
        /// Selects the default node for a high latency connection
        /// </summary>
        private async Task ProceedToHighLatencySelectionAsync()
        {
            // Repeats the caller's null and IsHighLatency checks. It has the same two outcomes as
            // the SIS-locked selection.
            if (this._deviceNodeModelHandler?.NodeDetails != null
                && this._deviceNodeModelHandler.NodeDetails.IsHighLatency
                && this._deviceNodeModelHandler.NodeDetails.NodeViewDataSource == ViewDataSource.Online
                && this._isHistoricDataAvailable)
            {
                this.SelectHistoricOrOfflineNode();
            }
            else if (this._deviceNodeModelHandler?.NodeDetails != null)
            {
                var defaultTask = this.DefaultSelectedNodeInformationProviders[this._deviceNodeModelHandler.NodeDetails.NodeViewDataSource]?.Invoke();
                if (defaultTask != null)
                {
                    await defaultTask;
                }
            }
        }

        /// <summary>
        /// Selects the historic node, or the offline node when no historic node exists
        /// </summary>
        private void SelectHistoricOrOfflineNode()
        {
            // Comparison screens replace the list with the provider's compare-from list before
            // historic entries are merged.
            if (_deviceScreenType == DeviceScreenType.Compare || _deviceScreenType == DeviceScreenType.ComparisonTool)
            {
                NodeInformationList = this.NodeSelectionProvider.GetCompareFromSelectionNodeInformationList(_deviceNodeModelHandler);
            }

            // Unforced, so historic data already fetched is not fetched again.
            RefreshSelectionList(false);

            var historicNode = NodeInformationList.FirstOrDefault(n => n.ViewDataSource == ViewDataSource.Historic);
            // A null result is ignored by the setter and leaves the previous selection.
            SelectedDeviceModel = historicNode;
            if (historicNode != null)
            {
                // The payload carries the entry's own handler, the entry itself and that handler's
                // node details.
                ISelectedNodeInformation nodeInformation = new SelectedNodeInformation();
                nodeInformation.DeviceNodeModelHandler = ((INodeInformationHandler)SelectedDeviceModel)?.NodeModelHandler;
                nodeInformation.SelectedNode = SelectedDeviceModel;
                nodeInformation.Device = nodeInformation.DeviceNodeModelHandler?.NodeDetails;
                // The navigation-tree refresh runs on a pool thread, and this method returns
                // without waiting for it.
                Task.Run(async () =>
                {
                    var refreshTask = _deviceNodeSelectionCallback?.RefreshConfigureNavigationTreeAsync(nodeInformation);
                    if (refreshTask != null)
                    {
                        await refreshTask;
                    }
                });
                return;
            }

            // The lookup itself is tested: the setter ignores null and would keep the old node.
            var offlineNode = NodeInformationList.FirstOrDefault(n => n.ViewDataSource == ViewDataSource.Offline);
            SelectedDeviceModel = offlineNode;
            if (offlineNode != null)
            {
                return;
            }

            // Reached only when the list has neither a historic nor an offline entry; the user is
            // told and the screen closed.
            PopUpMessage popupMessage = new PopUpMessage
            {
                Button = PopUpMessageButton.OK,
                MessageContent = DeviceScreenResource.DeviceInformationUnavailable,
                MessageTitle = DeviceScreenResource.DeviceScreen,
                Severity = PopoUpMessageSeverity.Info
            };
            _deviceNodeSelectionCallback?.DisplayMessage(popupMessage);
            _deviceNodeSelectionCallback?.CloseDeviceScreen();
        }

        /// <summary>
        /// Determines which data (current, offline, historic) is available for the device
        /// </summary>
        private async Task UpdateNodeAvailabilityAsync()
        {
            // Historic and offline availability are based on the provider's lists, not on entries
            // already in NodeInformationList, which holds only the placeholder before the first
            // list is built.
            var historySelectionList = this.NodeSelectionProvider.GetHistoricSelectionNodeInformationList(this._deviceNodeModelHandler.NodeDetails, this._deviceNodeModelhandlerFactory);
            var offlineNode = this.NodeSelectionProvider.GetDeviceSelectionNodeInformationList(this._deviceNodeModelHandler).FirstOrDefault(n => n.ViewDataSource == ViewDataSource.Offline);
            // On the first call the list holds only the placeholder, whose label is the
            // current-time text for every screen type except Alerts. For Alerts this lookup is
            // null, so no status is queried and the device counts as offline.
            var currentTimeNode = this.NodeInformationList.FirstOrDefault(n => n.Label == DeviceScreenResource.CurrentTime);
            // The setter ignores a null lookup result.
            this.SelectedDeviceModel = currentTimeNode;

            // An empty historic list marks historic data as unavailable.
            this._isHistoricDataAvailable = historySelectionList.Count > 0;

            var connectionStatus = DeviceScreens.Interfaces.AmsDeviceConnectionStatus.NotConnected;
            // The connection status is queried only when a current-time entry exists; otherwise it
            // stays NotConnected.
            if (currentTimeNode != null)
            {
                connectionStatus = await this.DeviceConnectionStatusServiceAdministrator.GetDeviceConnectionStatus(this.DeviceNodeModelHandler.NodeDetails.NodeSystemId, false);
            }

            this._isOfflineDataAvailable = offlineNode != null;
            // The device counts as online only with a current-time entry and a Connected status.
            this._isDeviceOnline = currentTimeNode != null && connectionStatus == DeviceScreens.Interfaces.AmsDeviceConnectionStatus.Connected;
        }


        /// <summary>
        /// On Selection Changed Action
        /// </summary>
        /// <param name="obj"></param>
        private void OnSelectionChange(object obj)
        {
            // The command returns at once while OnSelectionChangeAsync runs on a pool thread, so
            // its property changes are raised from that thread.
            Task.Run(OnSelectionChangeAsync);
        }

        /// <summary>
        /// Refreshes the Offline device information list
        /// </summary>
        /// <param name="obj"></param>
        private void RefreshSelectionCommandAction(object obj = null)
        {
            // The method group resolves to the parameterless overload, because a method with an
            // optional parameter does not convert to Action. The refresh is therefore always
            // forced.
            Task.Run(RefreshSelectionList);
        }


        private void RefreshSelectionList()
        {
            // Forces a full historic refetch regardless of the cache flag.
            RefreshSelectionList(true);
        }

        /// <summary>
        /// Refreshes the Offline device information list
        /// </summary>
        /// <param name="obj"></param>
        private void RefreshSelectionAction(object obj)
        {
            // Same forced pool-thread rebuild as RefreshSelectionCommandAction.
            Task.Run(RefreshSelectionList);
        }

        protected override void Dispose(bool disposing)
        {
            // The flag makes a second call do nothing, including the call to the base class.
            if (!_isDisposed)
            {
                if (disposing)
                {
                    // Disposes the handler passed in at construction, so callers must not use it
                    // after this view model is disposed.
                    _deviceNodeModelHandler?.Dispose();

                    NodeInformationListProviders?.Clear();
                    DefaultSelectedNodeInformationProviders?.Clear();
                    _deviceDefaultSelectionItemLabels?.Clear();
                }

                _isDisposed = true;
                // Runs once, after this class's own cleanup.
                base.Dispose(disposing);
            }
        }


        #endregion
    }
}
