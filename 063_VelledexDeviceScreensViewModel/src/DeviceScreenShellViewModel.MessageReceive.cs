/*
 * Routes messenger messages to the device screen that matches the current data source, using the
 * offline or online screen view model and falling back to the shared DeviceScreenViewModel. For
 * scan and selection messages whose layout sits under Overview, Diagnostics or Maintenance, it
 * first checks the device connection and updates DeviceIsConnected. If that check fails, it posts
 * an error dialog and reverts the navigation selection. Otherwise it syncs the selected navigation
 * path and switches to the requested or empty view. Scan completion and bulk edit view work is
 * started on background tasks, and any exception thrown while dispatching is passed to
 * ErrorHandler.
 */
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Common.Messages;
using Velledex.DeviceScreens.Common.ViewModels;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.ViewModel.DeviceScreenTypes;
using Velledex.DeviceScreens.ViewModel.NodeSelection;
using Velledex.Utilities.Common;
using System;
using System.Threading.Tasks;

namespace Velledex.DeviceScreens.ViewModel
{
    public partial class DeviceScreenShellViewModel : DeviceScreenBaseViewModel, IDeviceScreenShellViewModel, IMessengerMember, IDeviceScreenMainWindowCallback, IDisposable
    {
        /// <summary>
        /// Messages arrive with an untyped payload, so each case tests the payload with as or is. A
        /// payload of the wrong kind leaves that branch idle instead of failing.
        /// </summary>
        public void Receive(MessageType type, Object message)
        {
            try
            {
                // Is null whenever the payload does not implement INavigationItemViewModel, such
                // as a bare layout. The later steps that use it check for null first.
                INavigationItemViewModel navigationItem = message as INavigationItemViewModel;

                DeviceScreenTypes.DeviceScreenViewModel activeDeviceScreenViewModel;
                // Picks the screen for the current data source. For example, with source Offline
                // and OfflineDeviceScreenViewModel null, the shared DeviceScreenViewModel is used.
                // The as casts give null if the chosen object is not a
                // DeviceScreenTypes.DeviceScreenViewModel.
                if (this.deviceScreenDataSource == ViewDataSource.Offline)
                {
                    activeDeviceScreenViewModel = OfflineDeviceScreenViewModel != null
                        ? OfflineDeviceScreenViewModel as DeviceScreenTypes.DeviceScreenViewModel
                        : DeviceScreenViewModel as DeviceScreenTypes.DeviceScreenViewModel;
                }
                else
                {
                    activeDeviceScreenViewModel = OnlineDeviceScreenViewModel != null
                        ? OnlineDeviceScreenViewModel as DeviceScreenTypes.DeviceScreenViewModel
                        : DeviceScreenViewModel as DeviceScreenTypes.DeviceScreenViewModel;
                }

                switch (type)
                {
                    case MessageType.BulkEditSubMenu:
                        // Any other payload sent with BulkEditSubMenu is ignored.
                        if (message is IBulkEditRendererLayout)
                        {
                            HandleSwitchView(message as IBulkEditRendererLayout, DeviceMenu.BulkEdit);
                        }
                        break;

                    #region ScanDevice
                    case MessageType.CurrentSelected:
                    case MessageType.ProcessScanStarted:
                        IUidRendererLayout layout = message as IUidRendererLayout;
                        bool success = false;
                        bool started = false;
                        // Captured before the connection check overwrites DeviceIsConnected. The
                        // later branch uses it to tell a device that has just become reachable
                        // apart from one that was already connected.
                        bool wasConnected = DeviceIsConnected;

                        // Only these three root menus trigger a connection check. Any other
                        // layout, or a null layout, leaves started false and goes straight to the
                        // view switch.
                        if (layout != null &&
                                (layout.RootMenuType == DeviceMenu.Overview ||
                                layout.RootMenuType == DeviceMenu.DeviceDiagnostics ||
                                layout.RootMenuType == DeviceMenu.Maintenance))
                        {
                            started = true;

                            // Whether the status query runs online depends on mCurrentStatus, not
                            // on deviceScreenDataSource.
                            bool isOnline = this.mCurrentStatus != DeviceScreenStatus.Offline;
                            Task<AmsDeviceConnectionStatus> statusCheckTask = activeDeviceScreenViewModel != null
                                ? activeDeviceScreenViewModel.DeviceConnectionStatusServiceAdministrator.GetDeviceConnectionStatus(activeDeviceScreenViewModel.GetNodeModelHandler().NodeDetails.NodeSystemId, isOnline)
                                : null;

                            // Reading Result waits on the calling thread until the status query
                            // finishes. Only the Connected status counts as success, and every
                            // other status marks the device disconnected.
                            if (activeDeviceScreenViewModel != null && statusCheckTask.Result == AmsDeviceConnectionStatus.Connected)
                            {
                                success = true;
                                DeviceIsConnected = true;

                                // The lock notice is shown while the check still counts as a
                                // success, so the view switch further down goes ahead anyway.
                                if (activeDeviceScreenViewModel.GetNodeModelHandler().NodeDetails.IsSisLocked)
                                {
                                    ShowLockDeviceMessage(activeDeviceScreenViewModel.NavigationControlViewModel as IDeviceNodeSelectionCallback);
                                }
                            }
                            else
                            {
                                DeviceIsConnected = false;
                            }
                        }

                        // True when a check ran but did not end in Connected, including the case
                        // where no active screen view model was found.
                        if (started && !success)
                        {
                            PopUpMessage dialogMessage = new PopUpMessage
                            {
                                Button = PopUpMessageButton.OK,
                                MessageContent = DeviceScreenResource.FailedToContactDevice,
                                MessageTitle = DeviceScreenResource.DeviceScreen,
                                Severity = PopoUpMessageSeverity.Error
                            };

                            Messenger.Send(MessengerName.DeviceUI, MessageType.DeviceUIDialog, dialogMessage);

                            // Passing false lets the navigation control go back to its previous
                            // path instead of keeping the item whose selection failed.
                            activeDeviceScreenViewModel.NavigationControlViewModel.RevertSelectedNavigationItemPath(success);
                        }
                        else
                        {
                            if (navigationItem != null)
                            {
                                // A started check that reached this branch found the device
                                // connected. A device
                                // previously marked disconnected gets its three navigation trees
                                // refreshed for the online source, and is then marked connected
                                // again.
                                if (started && !wasConnected)
                                {
                                    // Describes the selected node with the Online source, so the
                                    // refreshed trees are built from live device data.
                                    SelectedNodeInformation onlineNodeInformation = new SelectedNodeInformation()
                                    {
                                        DeviceNodeModelHandler = activeDeviceScreenViewModel.GetNodeModelHandler(),
                                        SelectedNode = new DeviceNodeInformation(activeDeviceScreenViewModel.GetNodeModelHandler().NodeDetails.NodeSystemId, navigationItem.Label, ViewDataSource.Online, activeDeviceScreenViewModel.GetDeviceNodeModelHandler()),
                                        NavigationItemPath = navigationItem.NavigationItemPath,
                                        Device = activeDeviceScreenViewModel.GetNodeModelHandler().NodeDetails
                                    };

                                    (activeDeviceScreenViewModel.NavigationControlViewModel as IDeviceNodeSelectionCallback).RefreshProcessVariableNavigationTreeAsync(onlineNodeInformation);
                                    (activeDeviceScreenViewModel.NavigationControlViewModel as IDeviceNodeSelectionCallback).RefreshDiagnosticsNavigationTreeAsync(onlineNodeInformation);
                                    (activeDeviceScreenViewModel.NavigationControlViewModel as IDeviceNodeSelectionCallback).RefreshMaintenanceNavigationTreeAsync(onlineNodeInformation);

                                    DeviceIsConnected = true;
                                }

                                // Keeps the tree selection in line with the item named in the
                                // message.
                                if (activeDeviceScreenViewModel != null && activeDeviceScreenViewModel.NavigationControlViewModel != null)
                                {
                                    activeDeviceScreenViewModel.NavigationControlViewModel.SetSelectedNavigationItemPath(navigationItem.NavigationItemPath);
                                }
                            }

                            // Payloads without a layout still change the view, to an empty one for
                            // the given item.
                            if (layout == null)
                            {
                                HandleSwitchToEmptyView(navigationItem);
                            }
                            else
                            {
                                // Blocks layouts rooted in the opposite data source. For example,
                                // with source Offline a layout rooted at Online is skipped, while
                                // one rooted at Overview is switched to.
                                bool belongsToOtherView = this.deviceScreenDataSource == ViewDataSource.Offline
                                    ? layout.RootMenuType == DeviceMenu.Online
                                    : layout.RootMenuType == DeviceMenu.Offline;

                                if (!belongsToOtherView)
                                {
                                    HandleSwitchView(layout, layout.RootMenuType);
                                }
                            }
                        }
                        break;
                    // Runs on the thread pool and the task is discarded. An exception inside that
                    // task does not reach the catch block below.
                    case MessageType.ProcessScanCompleted:
                        _ = Task.Run(() => HandleProcessScanCompletedAsync());
                        break;

                    // Handled the same way, on its own background task.
                    case MessageType.BulkEditView:
                        _ = Task.Run(() => HandleBulkEditViewAsync());
                        break;
                    // These three message types share one path: sync the selected path, then
                    // switch to Compare only when the payload is a compare layout.
                    case MessageType.RefreshRenderer:
                    case MessageType.RefreshSelectedUid:
                    case MessageType.CompareSubMenu:
                        if (navigationItem != null)
                        {
                            activeDeviceScreenViewModel.NavigationControlViewModel.SetSelectedNavigationItemPath(navigationItem.NavigationItemPath);
                        }

                        if (message is ICompareRendererLayout)
                        {
                            HandleSwitchView(message as ICompareRendererLayout, DeviceMenu.Compare);
                        }
                        break;
                    #endregion
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // With ErrorDisposition.Continue the error is shown as a popup and Receive returns
                // normally, so the sender is not interrupted.
                ErrorHandler.HandleError(this.GetType().Name, nameof(Receive), DeviceScreenResource.ErrorOnReceive, ex, ErrorDisposition.Continue, null, ErrorDisplayType.Popup);
            }
        }

        /// <summary>
        /// Switches the active offline or online screen to an empty view under asyncLock, using
        /// the same fallback rule as Receive; the DeviceMenu passed matches the data source.
        /// </summary>
        private void HandleSwitchToEmptyView(INavigationItemViewModel view)
        {
            // Holding asyncLock serializes view switches with any other code that locks the same
            // object.
            lock (this.asyncLock)
            {
                if (this.deviceScreenDataSource == ViewDataSource.Offline)
                {
                    DeviceScreenTypes.DeviceScreenViewModel viewModel = OfflineDeviceScreenViewModel != null
                        ? (DeviceScreenTypes.DeviceScreenViewModel)OfflineDeviceScreenViewModel
                        : (DeviceScreenTypes.DeviceScreenViewModel)DeviceScreenViewModel;
                    // Unlike the as casts in Receive, these direct casts throw if the object is
                    // not a DeviceScreenTypes.DeviceScreenViewModel.
                    viewModel.HandleSwitchToEmptyView(view, DeviceMenu.Offline);
                }
                else
                {
                    DeviceScreenTypes.DeviceScreenViewModel viewModel = OnlineDeviceScreenViewModel != null
                        ? (DeviceScreenTypes.DeviceScreenViewModel)OnlineDeviceScreenViewModel
                        : (DeviceScreenTypes.DeviceScreenViewModel)DeviceScreenViewModel;
                    viewModel.HandleSwitchToEmptyView(view, DeviceMenu.Online);
                }
            }
        }

        /// <summary>
        /// This method allows the progress bar to be displayed while a nodes data is being retrieved and Ui populated
        /// </summary>
        /// <param name="IsScanProgressDisplayed"></param>
        private void HandleIsScanProgressDisplayedAsync(bool IsScanProgressDisplayed)
        {
            // The parameter has the same name as the property, so this. is needed to assign the
            // property and not the parameter.
            this.IsScanProgressDisplayed = IsScanProgressDisplayed;
        }      
    }
}
