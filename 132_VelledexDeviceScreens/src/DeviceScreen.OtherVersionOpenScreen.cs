/*
 * Opens a device screen for a list of node details and forwards physical-action messages to a
 * popup window. The first node is the primary node. If a view model already exists for it, that
 * view model is reused. Otherwise a new one is built through the UID service. Diagnostics screen
 * types also take a secondary node and check whether each online node is connected, then list any
 * unreachable tags in a popup. Every path that is not left early ends the same way: it updates the
 * shared main view model under a lock, then refreshes page visibility.
 */
namespace Velledex.DeviceScreens
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using System.Windows;

    using Velledex.CCS.Client.Interfaces;
    using Velledex.CCS.Common.Actions;
    using Velledex.CCS.Common.Contexts;
    using Velledex.CCS.Common.Data.Serialization.Interfaces;
    using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.InformationModel.Interfaces;
    using Velledex.CCS.UipHosting.Interfaces;
    using Velledex.DeviceScreens.Common;
    using Velledex.DeviceScreens.Common.Interfaces;
    using Velledex.DeviceScreens.Common.LanguageResource;
    using Velledex.DeviceScreens.Common.Logging;
    using Velledex.DeviceScreens.Common.Messages;
    using Velledex.DeviceScreens.Interfaces;
    using Velledex.DeviceScreens.ViewModel.Events;
    using Velledex.DeviceUI.Actions.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Interfaces;
    using Velledex.Utilities.Common;

    /// <summary>
    /// Device Screen environment class.
    /// </summary>
    public partial class DeviceScreen : ScreenLauncher, IDeviceScreenCallback, IUipClosingCallback, IUipErrorCallback
    {
        /// <summary>
        /// Asynchronously opens the device screens for Nodes.
        /// </summary>
        /// <param name="heirarchyDeviceDetails">The device details.</param>
        /// <exception cref="ArgumentNullException">deviceInformation</exception>
        public async Task OpenDeviceScreenAsync(List<INodeDetails> heirarchyDeviceDetails)
        {
            if (heirarchyDeviceDetails == null)
            {
                throw new ArgumentNullException("deviceInformation");
            }

            // The start entry is logged before the early return below, so it is written even when
            // no screen is loaded.
            DeviceScreenLogEntry deviceScreenLogEntry = new DeviceScreenLogEntry("LoadDeviceScreen Start.", System.Diagnostics.TraceEventType.Information);
            this.Logger.Log(deviceScreenLogEntry);

            // The primary node is the first entry. It is null when the list is empty.
            INodeDetails primaryNode = heirarchyDeviceDetails?.FirstOrDefault();

            bool isFirstLaunch = false;

            // When no update is needed, the initialization-completed event is still published with
            // a null payload. Listeners are told it finished, and the main view model is left
            // untouched.
            if (!this.ShouldUpdateConnectedList(primaryNode))
            {
                this.DeviceScreenEventAggregator.GetEvent<DeviceScreenInitializationCompletedEvent>().Publish(null);
                return;
            }

            IDeviceScreenUiViewModel deviceScreenViewModel = null;

            if (primaryNode != null)
            {
                // Item1 reports whether an existing view model was found and Item2 carries it. On
                // reuse, isFirstLaunch stays false.
                var viewModel = await this.GetExistingDeviceScreenViewModelAsync(primaryNode);
                if (viewModel.Item1)
                {
                    deviceScreenViewModel = viewModel.Item2;
                    isFirstLaunch = false;
                }
            }

            if (deviceScreenViewModel == null)
            {
                isFirstLaunch = await this.IsFirstLaunchAsync(primaryNode);

                DeviceScreenType deviceScreenType = this.deviceScreenModelProvider.GetDeviceScreenType();
                if (deviceScreenType == DeviceScreenType.Diagnostics || deviceScreenType == DeviceScreenType.SensorDiagnostics)
                {
                    // With more than one node, the secondary node is the last one, so in a list of
                    // three the middle node is not used. With a single node, the primary node is
                    // used for both roles.
                    INodeDetails secondaryNode = heirarchyDeviceDetails.Count > 1 ? heirarchyDeviceDetails.LastOrDefault() : primaryNode;
                    StringBuilder notAvailableTagList = new StringBuilder();

                    // Only nodes whose data source is Online have their connection status queried.
                    if (primaryNode?.NodeViewDataSource == ViewDataSource.Online)
                    {
                        var primaryNodeConnectionStatus = await this.deviceScreenDiagnosticsService.GetDeviceConnectionStatus(primaryNode.NodeSystemId, true);
                        if (primaryNodeConnectionStatus != AmsDeviceConnectionStatus.Connected)
                        {
                            notAvailableTagList.AppendLine(DeviceScreenResource.FailedToContactDevice);
                            notAvailableTagList.AppendLine(primaryNode.DeviceTag);

                            // When the primary node is not connected and the selected page is
                            // Trends, Overview or Variables, the selection moves to Alerts. Any
                            // other page is kept.
                            if (this.deviceScreenModelProvider.SelectedPage == Page.Trends
                                || this.deviceScreenModelProvider.SelectedPage == Page.Overview
                                || this.deviceScreenModelProvider.SelectedPage == Page.Variables)
                            {
                                this.deviceScreenModelProvider.SelectedPage = Page.Alerts;
                            }
                        }
                    }

                    if (secondaryNode?.NodeViewDataSource == ViewDataSource.Online)
                    {
                        var secondaryNodeConnectionStatus = await this.deviceScreenDiagnosticsService.GetDeviceConnectionStatus(secondaryNode.NodeSystemId, true);
                        if (secondaryNodeConnectionStatus != AmsDeviceConnectionStatus.Connected)
                        {
                            // The "failed to contact" heading is added only once. For example, if
                            // both nodes are unreachable, the text reads heading, primary tag,
                            // secondary tag.
                            if (notAvailableTagList.ToString().Length != 0)
                            {
                                notAvailableTagList.AppendLine(secondaryNode.DeviceTag);
                            }
                            else
                            {
                                notAvailableTagList.AppendLine(DeviceScreenResource.FailedToContactDevice);
                                notAvailableTagList.AppendLine(secondaryNode.DeviceTag);
                            }
                        }
                    }

                    // The popup appears only if at least one node failed. Building the view model
                    // goes ahead either way.
                    if (notAvailableTagList.ToString().Length > 0)
                    {
                        this.ShowPopUpMessage(notAvailableTagList.ToString(), DeviceScreenResource.DeviceAccessTitle, PopUpMessageButton.OK, PopoUpMessageSeverity.Info, null, null, false);
                    }

                    // Diagnostic screens receive both nodes. Other screen types below receive only
                    // the primary node.
                    deviceScreenViewModel = this.uidService.CreateDeviceScreenViewModel(
                        this.deviceScreenModelProvider,
                        this.CurrentMainViewModel,
                        primaryNode,
                        secondaryNode);
                }
                else
                {
                    // On a first launch, the primary node is switched to the Database source
                    // before its details are added. This path makes no connection check.
                    if (isFirstLaunch)
                    {
                        primaryNode.NodeViewDataSource = ViewDataSource.Database;
                    }

                    await this.AddDeviceDetails(primaryNode);
                    deviceScreenViewModel = this.uidService.CreateDeviceScreenViewModel(
                        this.deviceScreenModelProvider,
                        this.CurrentMainViewModel,
                        primaryNode);
                }
            }

            // The lock serializes updates to the shared main view model. The metadata passed in is
            // AmsDeviceMetaData on a first launch and FieldDeviceMetaData otherwise.
            lock (this.deviceScreenLaunchLock)
            {
                this.CurrentMainViewModel.UpdateMainViewModel(deviceScreenViewModel, primaryNode, isFirstLaunch ? this.AmsDeviceMetaData : this.FieldDeviceMetaData, this.uidService, this.navigationCallback);
            }

            // The page-visibility update runs on a thread-pool thread and is awaited, so this
            // method completes only after it finishes.
            await Task.Run(() => this.CurrentMainViewModel.UpdatePageVisiblityAsync(deviceScreenViewModel));
        }

        /// <summary>
        /// Shows the physical action.
        /// </summary>
        /// <param name="messageData">The message data.</param>
        /// <returns>A task that completes when the sub window has been shown.</returns>
        public async Task ShowPhysicalActionAsync(SubWindowMessage messageData)
        {
            // This instance is passed along with the message data, and the returned task completes
            // once the window has been shown.
            await this.ShowWindowPopupMessage(messageData, this);
        }
    }
}
