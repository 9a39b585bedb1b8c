using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Common.Logging;
using Velledex.DeviceScreens.Interfaces;
using Velledex.Utilities.Common;
using Velledex.Utilities.Common.Interfaces;

#pragma warning disable 1591
namespace Velledex.DeviceScreens.ViewModel.NodeSelection
{
    /// <summary>
    /// Selection of Nodes for ComparePage, which only lets you pick online node with any other type of port and no dynamic path SystemId
    /// </summary>
    public class DeviceNodeOnlineOnlyWithoutSelectionViewModel : NodeSelectionViewModel, IDeviceNodeWithoutSelectionViewModel
    {
        /// <summary>
        ///     Event aggregator
        /// </summary>
        protected readonly IEventAggregator EventAggregator;

        /// <summary>
        ///     Backing fields
        /// </summary>
        protected INodeInformation _selectedDeviceModel;
        private List<INodeInformation> _nodeInformationList;

        private bool _isEnabled;
        private readonly IDeviceNodeModelHandler _deviceNodeModelHandler;
        private bool _isDisposed;

        #region Properties

        /// <summary>
        ///     List of selected device model
        /// </summary>
        public INodeInformation SelectedDeviceModel
        {
            get => _selectedDeviceModel;
            set
            {
                _selectedDeviceModel = value;
                OnPropertyChanged(nameof(SelectedDeviceModel));
            }
        }

        /// <summary>
        ///     List of node information to display on the Historic/Compare Pages, which can have dummy node + History + any online nodes
        /// </summary>
        public List<INodeInformation> NodeInformationList
        {
            get => _nodeInformationList;
            set => RaiseAndSetIfChanged(Nameof.Property(() => NodeInformationList), ref _nodeInformationList, value);
        }

        /// <summary>
        ///     Device node model handler
        /// </summary>
        public INodeModelHandler DeviceNodeModelHandler => _deviceNodeModelHandler;

        /// <summary>
        ///     Property indicating if the selection is enabled
        /// </summary>
        public bool IsEnabled
        {
            get => _isEnabled;
            set => RaiseAndSetIfChanged(Nameof.Property(() => IsEnabled), ref _isEnabled, value);
        }

        #endregion Properties

        /// <summary>
        ///     Constructor
        /// </summary>
        public DeviceNodeOnlineOnlyWithoutSelectionViewModel(INodeSelectionListProvider nodeSelectionProvider, ILogger logger, IDeviceNodeModelHandler deviceNodeModelHandler, INodeModelHandlerFactory deviceNodeModelhandlerFactory,
                IDeviceConnectionStatusServiceAdministrator deviceConnectionStatusServiceAdministrator,
                IEventAggregator eventAggregator)
                : base(nodeSelectionProvider, logger, deviceConnectionStatusServiceAdministrator)
        {
            // The handler is rejected when null here, so the null check in InitializeDataAsync
            // never fails for a constructed instance; the factory is checked but not stored.
            if (deviceNodeModelHandler == null) throw new ArgumentNullException(nameof(deviceNodeModelHandler));
            if (deviceNodeModelhandlerFactory == null) throw new ArgumentNullException(nameof(deviceNodeModelhandlerFactory));

            EventAggregator = eventAggregator;
            _deviceNodeModelHandler = deviceNodeModelHandler;

            //By default the popup is disabled
            IsEnabled = false;

            //Always, there is one item in Node Information list which the dummy node (non online) on the Compare Page 
            SelectedDeviceModel = new DummyNodeInformation(DeviceScreenResource.CurrentTime);
            // The list always starts with exactly one entry, the placeholder, so
            // GetCurrentNodeInformation has something to return before initialization.
            NodeInformationList = new List<INodeInformation> { SelectedDeviceModel };
        }

        /// <summary>
        ///     Get initialized data about the currently connected devices
        /// </summary>
        public override async Task<Status> InitializeDataAsync()
        {
            Status completeStatus;

            try
            {
                // With no node details yet, the placeholder stays as both the list and the
                // selection, and the call still reports success.
                if (_deviceNodeModelHandler != null && _deviceNodeModelHandler.NodeDetails != null)
                {
                    var onlineNode = new DeviceNodeInformation(_deviceNodeModelHandler.NodeDetails.NodeSystemId, DeviceScreenResource.CurrentTime,
                        _deviceNodeModelHandler.NodeDetails.NodeViewDataSource, _deviceNodeModelHandler);
                    // The list is replaced rather than appended to, so after initialization the
                    // online node is the only entry and the placeholder is gone.
                    NodeInformationList = new List<INodeInformation> { onlineNode };
                    // The list is set before the selection so the selected item is already a
                    // member of the list when bindings are notified.
                    SelectedDeviceModel = onlineNode;
                }

                completeStatus = new Status(null, StatusType.CompletedSuccessfully, true);
            }
            catch (Exception e)
            {
                // On failure the status type still reads CompletedSuccessfully; only the final
                // flag is false, so callers must check that flag.
                completeStatus = new Status(null, StatusType.CompletedSuccessfully, false);
                var message = $"[{GetType().Name}] Error Initializing Node Information: {e.Message}";
                Logger.Log(new LogEntry(message, System.Diagnostics.TraceEventType.Error));
            }

            // This is set on both the success and failure paths, so initialization is not retried
            // after an error.
            IsInitialized = true;

            // The work is synchronous; the result is only wrapped in a completed task to satisfy
            // the async signature.
            return await Task.FromResult(completeStatus).ConfigureAwait(false);
        }

        /// <summary>
        ///     Retrieves the information about the current node
        /// </summary>
        /// <returns></returns>
        public INodeInformation GetCurrentNodeInformation()
        {
            INodeInformation node = null;

            try
            {
                // This returns the first entry, not SelectedDeviceModel; the two only agree while
                // the list holds a single item.
                node = NodeInformationList.First();
            }
            catch (Exception e)
            {
                // A null or empty list is logged here and null is returned, so callers must handle
                // a null node.
                var entry = new DeviceScreenLogEntry($"[{GetType().Name}] Encountered an error while trying to get the online node information", System.Diagnostics.TraceEventType.Error);
                entry.ExtendedProperties.Add("Exception", e);
                Logger.Log(entry);
            }

            return node;
        }

        /// <summary>
        ///     Dispose hook
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The guard makes a second call skip disposing the handler, while the base Dispose
            // still runs on every call.
            if (!_isDisposed)
            {
                if (disposing)
                {
                    DeviceNodeModelHandler?.Dispose();
                }
            }

            _isDisposed = true;
            base.Dispose(disposing);
        }
    }

    /// <summary>
    ///     Dummy node information class to handle the selection right now populated until we store per system history for the last node viewed
    /// </summary>
    public class DummyNodeInformation : INodeInformation
    {
        /// <summary>
        /// Only Label is ever set; SystemId, View and ViewDataSource stay null, so consumers must
        /// not depend on them for the placeholder.
        /// </summary>
        public string Label { get; private set; }
        public SystemId SystemId { get; private set; }
        public IView View { get; private set; }
        public ViewDataSource ViewDataSource { get; private set; }

        public DummyNodeInformation(string label)
        {
            Label = label;
        }
    }
}
