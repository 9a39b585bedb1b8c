/*
 * Coordinates a pair of device node selectors for a compare screen. When a selection changes, it
 * checks that each chosen node is either offline-sourced or has a connected device. It then pushes
 * the resulting node list into the compare model handler, asks the callback to refresh the compare
 * navigation tree, and publishes the first two nodes' details as an event. Initialization runs
 * each child selector's own initialization first and then follows the same selection path.
 * Updating and updated events disable and re-enable both selectors around compare work, and the
 * copy-all commands forward requests to the diff view through the messenger.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Velledex.Utilities.Common;
using Velledex.Utilities.Common.Command;
using Velledex.Utilities.Common.Interfaces;

using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;

using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Messages;
using Velledex.DeviceScreens.Common.Logging;
using Velledex.DeviceScreens.Common.Interfaces;

using Velledex.DeviceScreens.ViewModel.Events;
using Velledex.DeviceScreens.Interfaces;


using System.Windows.Input;
using Velledex.DeviceUI.Compare.Common.Events;

namespace Velledex.DeviceScreens.ViewModel.NodeSelection
{
    /// <summary>
    /// Serves both as the compare view model and as the selection-change callback that the
    /// constructor hands to every child selector.
    /// </summary>
    public class CompareNodeSelectionViewModel : NodeSelectionViewModel,ICompareNodeSelectionViewModel, ICompareDeviceSelectionChangeCallback
    {
        public IDeviceMessenger Messenger
        {
            get { return this.messenger; }
            set { this.messenger = value; }
        }

        public List<ICompareDeviceNodeSelectionViewModel> CompareNodeSelectionList
        {
            get { return this.compareNodeSelectionList; }
            set { this.compareNodeSelectionList = value; }
        }

        public bool EnableCopyAllToLeftButton
        {
            get { return this.enableCopyAllToLeftButton; }
            // The setter is private and raises PropertyChanged, so bound buttons follow
            // ActivateCopyAllButtons.
            private set
            {
                this.enableCopyAllToLeftButton = value;
                OnPropertyChanged("EnableCopyAllToLeftButton");
            }
        }

        public bool EnableCopyAllToRightButton
        {
            get { return this.enableCopyAllToRightButton; }
            private set
            {
                this.enableCopyAllToRightButton = value;
                OnPropertyChanged("EnableCopyAllToRightButton");
            }
        }

        public ICommand CopyAllToLeftCommand
        {
            get { return this.copyAllToLeftCommand; }
            set { this.copyAllToLeftCommand = value; }
        }

        public ICommand CopyAllToRightCommand
        {
            get { return this.copyAllToRightCommand; }
            set { this.copyAllToRightCommand = value; }
        }

        /// <summary>
        /// Read-only, and backed by the handler given to the constructor, which the constructor
        /// requires to be non-null.
        /// </summary>
        public ICompareNodeModelHandler CompareNodeModelHandler { get { return this.compareNodeModelHandler; } }

        public CompareNodeSelectionViewModel(INodeSelectionListProvider nodeSelectionProvider, ILogger logger,
            ICompareNodeModelHandler compareNodeModelhandler, IDeviceMessenger messenger,
            List<ICompareDeviceNodeSelectionViewModel> deviceNodeSelectionViewModels, ICompareNodeSelectionCallback compareNodeSelectionCallback, IDeviceConnectionStatusServiceAdministrator deviceConnectionStatusServiceAdministrator,
            IEventAggregator eventAggregator) : base(nodeSelectionProvider, logger, deviceConnectionStatusServiceAdministrator)
        {
            // The handler, child list and callback are checked for null here, while the messenger
            // and event aggregator are stored without a check.
            if (compareNodeModelhandler == null)
            {
                throw new ArgumentNullException("compareNodeModelhandler");
            }

            if (deviceNodeSelectionViewModels == null)
            {
                throw new ArgumentNullException("deviceNodeSelectionViewModels");
            }

            if (compareNodeSelectionCallback == null)
            {
                throw new ArgumentNullException("compareNodeSelectionCallback");
            }

            this.eventAggregator = eventAggregator;

            this.compareNodeModelHandler = compareNodeModelhandler;
            // The caller's list instance is stored, not copied, so Dispose clearing it also
            // empties the caller's list.
            this.compareNodeSelectionList = deviceNodeSelectionViewModels;
            this.compareNodeSelectionCallback = compareNodeSelectionCallback;
            this.Messenger = messenger;
            this.CopyAllToLeftCommand = new CommonAsyncCommand(ActiveCopyAllToLeftBrowsingMethod);
            this.CopyAllToRightCommand = new CommonAsyncCommand(ActiveCopyAllToRightBrowsingMethod);
            // The backing fields are set directly, so no PropertyChanged is raised for these
            // initial false values.
            this.enableCopyAllToLeftButton = false;
            this.enableCopyAllToRightButton = false;

            foreach (ICompareDeviceNodeSelectionViewModel nodeSelectionModel in this.compareNodeSelectionList)
            {
                // Registering this object on each child lets a child report its selection changes
                // back here.
                nodeSelectionModel.CompareDeviceSelectionChangeCallback = this;
            }

            // Both selectors are disabled while a compare update is running and enabled again when
            // the updated event arrives.
            this.eventAggregator.GetEvent<CompareNodeSelectionUpdatingEvent>().Subscribe(_ => SetIsEnabledForDeviceSelections(false));
            this.eventAggregator.GetEvent<CompareNodeSelectionUpdatedEvent>().Subscribe(_ => SetIsEnabledForDeviceSelections(true));
        }

        private void ActiveCopyAllToLeftBrowsingMethod(object parameter)
        {
            // The view model itself is the message payload, and the diff view listener performs
            // the copy.
            Messenger.Send(MessengerName.DiffView, MessageType.CopyAllToLeft, this);
        }

        private void ActiveCopyAllToRightBrowsingMethod(object parameter)
        {
            Messenger.Send(MessengerName.DiffView, MessageType.CopyAllToRight, this);
        }

        public async Task NotifyOnSelectionChangeAsync()
        {
            // Cleared first, so a return from the offline branch leaves the selection marked as
            // not applied.
            this.selectionApplied = false;
            List<ISelectedNodeInformation> selectedDeviceNodeInformationList = new List<ISelectedNodeInformation>();
            // Nodes are checked in list order, and the first unavailable node stops the whole
            // update, discarding items already built for earlier nodes.
            foreach (ICompareDeviceNodeSelectionViewModel compareDeviceNodeSelectionViewModel in compareNodeSelectionList)
            {
                ISelectedNodeInformation item = new SelectedNodeInformation()
                {
                    DeviceNodeModelHandler = (compareDeviceNodeSelectionViewModel?.SelectedDeviceModel as INodeInformationHandler)?.NodeModelHandler,
                    SelectedNode = compareDeviceNodeSelectionViewModel.SelectedDeviceModel,
                };

                // If the check fails, the user sees an error popup and only that child is told to
                // revert to its previous node, so the compare model keeps its last applied pair.
                if (!await IsDeviceOnline(item.SelectedNode))
                {
                    PopUpMessage message = new PopUpMessage
                    {
                        Button = PopUpMessageButton.OK,
                        MessageContent = Common.LanguageResource.DeviceScreenResource.DeviceInformationUnavailable,
                        MessageTitle = Common.LanguageResource.DeviceScreenResource.DeviceScreen,
                        Severity = PopoUpMessageSeverity.Error
                    };

                    DisplayMessage(message);
                    compareDeviceNodeSelectionViewModel?.RevertToLastSelectedNode();
                    return;
                }

                // This recomputes the handler from the pattern match; a node that is not an
                // INodeInformationHandler yields a null handler and a null Device.
                item.DeviceNodeModelHandler = item.SelectedNode is INodeInformationHandler nodeInformationHandler ? nodeInformationHandler.NodeModelHandler : null;
                item.Device = item.DeviceNodeModelHandler?.NodeDetails;
                selectedDeviceNodeInformationList.Add(item);
            }

            await compareNodeModelHandler.UpdateNodesToCompareInformationAsync(selectedDeviceNodeInformationList);
            // Marked applied only after the compare model accepted the new list, before the tree
            // refresh.
            this.selectionApplied = true;
            await compareNodeSelectionCallback?.RefreshCompareNavigationTreeAsync(selectedDeviceNodeInformationList);

            // Reads entries 0 and 1 and their handlers' NodeDetails, so this step expects at least
            // two selected nodes with handlers.
            this.eventAggregator.GetEvent<CompareNodeSelectionChangedEvent>()
                .Publish(new CompareNodeDetails(selectedDeviceNodeInformationList[0].DeviceNodeModelHandler.NodeDetails, selectedDeviceNodeInformationList[1].DeviceNodeModelHandler.NodeDetails));
        }

        public void DisplayMessage(IPopUpMessage message)
        {
            Messenger.Send(MessengerName.Notification, MessageType.Message, message);
        }

        /// <summary>
        /// Always returns a completed task; the subscriptions discard it, so the work is
        /// synchronous under the lock.
        /// </summary>
        private Task SetIsEnabledForDeviceSelections(bool isEnabled)
        {
            lock (_syncRoot)
            {
                // Only the first two selectors are toggled, which requires the list to hold at
                // least two entries.
                compareNodeSelectionList[0].IsEnabled = isEnabled;
                compareNodeSelectionList[1].IsEnabled = isEnabled;
            }

            return Task.CompletedTask;
        }

        private async Task<bool> IsDeviceOnline(INodeInformation nodeInformation)
        {
            try
            {
                // Offline-sourced nodes count as available without any connection lookup.
                if (nodeInformation.ViewDataSource == ViewDataSource.Offline)
                {
                    return true;
                }
                INodeDetails deviceDetails = (nodeInformation as INodeInformationHandler)?.NodeModelHandler.NodeDetails;
                // IsInitialized is passed through, so lookups made during InitializeDataAsync see
                // false, since it is set only afterwards.
                var deviceConnectionStatus = await DeviceConnectionStatusServiceAdministrator.GetDeviceConnectionStatus(deviceDetails.NodeSystemId, IsInitialized);
                // Only Connected counts as online; every other status returns false.
                return deviceConnectionStatus == AmsDeviceConnectionStatus.Connected;
            }
            catch (Exception ex)
            {
                string message = $"[{GetType().Name}] Error Initializing Node Information: {ex.Message}";
                Logger.Log(new DeviceScreenLogEntry(message, System.Diagnostics.TraceEventType.Error));
                return false;
            }
        }

        public override async Task<Status> InitializeDataAsync()
        {
            try
            {
                List<Status> statuses = new List<Status>();
                Status InitializationStatus = null;
                List<ISelectedNodeInformation> selectedDeviceNodeInformationList = new List<ISelectedNodeInformation>();

                try
                {
                    // Each child initializes before its selection is read; a child whose selected
                    // model is not an INodeInformationHandler throws here and lands in the inner
                    // catch.
                    foreach (ICompareDeviceNodeSelectionViewModel item in CompareNodeSelectionList)
                    {
                        statuses.Add(await item.InitializeDataAsync());

                        SelectedNodeInformation selectedDeviceNodeInformation = new SelectedNodeInformation();
                        selectedDeviceNodeInformation.DeviceNodeModelHandler = ((INodeInformationHandler)item.SelectedDeviceModel).NodeModelHandler;
                        selectedDeviceNodeInformation.SelectedNode = item.SelectedDeviceModel;
                        selectedDeviceNodeInformation.Device = selectedDeviceNodeInformation.DeviceNodeModelHandler.NodeDetails;
                        selectedDeviceNodeInformationList.Add(selectedDeviceNodeInformation);
                    }

                    // Both branches run the same selection path; the failure branch also logs the
                    // collected statuses as an extended property.
                    if (statuses.Exists(status => !status.IsSuccessful))
                    {
                        await NotifyOnSelectionChangeAsync();

                        string message = $"[{GetType().Name}] Compare node selection view models failed to initialize";
                        DeviceScreenLogEntry logEntry = new DeviceScreenLogEntry(message, System.Diagnostics.TraceEventType.Error);
                        logEntry.ExtendedProperties.Add("Statuses", statuses);
                        Logger.Log(logEntry);
                    }
                    else
                    {
                        await NotifyOnSelectionChangeAsync();
                        // On success the compare model is updated a second time with the list
                        // built here, only when NotifyOnSelectionChangeAsync applied the selection.
                        if (this.selectionApplied)
                        {
                            await CompareNodeModelHandler.UpdateNodesToCompareInformationAsync(selectedDeviceNodeInformationList);
                        }
                    }

                    // The aggregate status wraps every child status with Warning as its type.
                    InitializationStatus = new Status(statuses, StatusType.Warning, InitializationStatus, true);
                }
                catch (Exception ex)
                {
                    // An exception from a child or from the selection path becomes a failed
                    // Warning status instead of propagating.
                    InitializationStatus = new Status(ex, StatusType.Warning, false);
                    string message = $"[{GetType().Name}] Error Initializing Node Information: {ex.Message}";
                    Logger.Log(new DeviceScreenLogEntry(message, System.Diagnostics.TraceEventType.Error));
                }

                // Set even after the inner catch, so later connection lookups run with
                // IsInitialized true.
                this.IsInitialized = true;

                return InitializationStatus;
            }
            catch (Exception ex)
            {
                // This outer catch handles only failures outside the inner try, such as building
                // the status objects.
                string message = $"[{GetType().Name}] Error Initializing Device Node Selection: {ex.Message}";
                Logger.Log(new DeviceScreenLogEntry(message, System.Diagnostics.TraceEventType.Error));

                return new Status(ex, StatusType.Warning, false);
            }
        }

        /// <summary>
        /// A single flag drives both copy directions together, and each setter notifies its
        /// binding.
        /// </summary>
        public void ActivateCopyAllButtons(bool isEnabled)
        {
            EnableCopyAllToLeftButton = isEnabled;
            EnableCopyAllToRightButton = isEnabled;
        }

        private readonly ICompareNodeSelectionCallback compareNodeSelectionCallback;
        private readonly IEventAggregator eventAggregator;
        private IDeviceMessenger messenger;
        private List<ICompareDeviceNodeSelectionViewModel> compareNodeSelectionList;
        private bool enableCopyAllToLeftButton;
        private bool enableCopyAllToRightButton;
        private ICommand copyAllToLeftCommand;
        private ICommand copyAllToRightCommand;

        private readonly ICompareNodeModelHandler compareNodeModelHandler;

        private bool disposed;
        /// <summary>
        /// True only when the latest selection change reached the compare model handler, and read
        /// by InitializeDataAsync.
        /// </summary>
        private bool selectionApplied;
        /// <summary>
        /// Guards the paired IsEnabled writes, since the two events may be raised from different
        /// threads.
        /// </summary>
        private readonly object _syncRoot = new object();

        protected override void Dispose(bool disposing)
        {
            // The disposed flag makes repeated calls release resources only once, while the base
            // Dispose still runs every time.
            if (!disposed)
            {
                if (disposing)
                {
                    if (compareNodeSelectionList != null)
                    {
                        // Clearing empties the shared list before the reference is dropped.
                        compareNodeSelectionList.Clear();
                        compareNodeSelectionList = null;
                    }

                    (compareNodeModelHandler as IDisposable)?.Dispose();
                }

                disposed = true;
            }

            base.Dispose(disposing);
        }
    }
}
