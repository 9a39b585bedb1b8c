/*
 * Picks the node a compare screen starts on and handles the user switching nodes. When the device
 * is not connected, historic selection is requested, the screen is a device history screen, or the
 * device is SIS locked, the default prefers a device record (on history screens, the record whose
 * label matches the selected time stamp), then an unconfigured device, and finally the node
 * labelled with the current-time resource. With historic selection requested, the chosen node's
 * handler is given details copied from the current handler but carrying the chosen node's system
 * id and data source. A selection change may show a SIS warning, lets the notification callback
 * cancel and revert, and wraps the compare callback between updating and updated events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Common.Messages;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.ViewModel.NodeInformation;
using Velledex.DeviceUI.Compare.Common;
using Velledex.DeviceUI.Compare.Common.Events;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.NodeSelection
{
    /// <summary>
    /// View model for node selection. Contains the business logic.
    /// </summary>
    public class CompareDeviceNodeSelectionViewModel : DeviceNodeSelectionViewModel, ICompareDeviceNodeSelectionViewModel
    {
        /// <summary>
        /// Event Call BackAction for device selection change
        /// </summary>
        public ICompareDeviceSelectionChangeCallback CompareDeviceSelectionChangeCallback { get; set; }

        /// <summary>
        /// When true, the default goes to a stored record rather than current time, and the chosen
        /// node's handler receives rebuilt node details.
        /// </summary>
        private readonly bool _shouldSetHistoricNodeAsDefault;
        /// <summary>
        /// When true, SetNodeInformationList replaces NodeInformationList with the provider's
        /// compare-from list before any default is searched for.
        /// </summary>
        private readonly bool _shouldCreateCompareFromNodeList;
        /// <summary>
        /// Compared against UidDeviceHistory to decide whether the record is matched by time stamp
        /// instead of taking the first device record.
        /// </summary>
        private DeviceScreenType _deviceScreenType;
        /// <summary>
        /// Matched against record labels through its parameterless ToString(), so the match follows
        /// the current culture's date format.
        /// </summary>
        private readonly DateTime _selectedTimeStamp;
        /// <summary>
        /// Guards Dispose so the cleanup and the base call happen once.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Keeps the selection flags and screen type locally; every service is passed on to the
        /// base class.
        /// </summary>
        public CompareDeviceNodeSelectionViewModel
        (INodeSelectionListProvider nodeSelectionProvider, ILogger logger, IDeviceNodeModelHandler deviceNodeModelHandler,
            DeviceScreenType deviceScreenType, INodeModelHandlerFactory deviceNodeModelhandlerFactory,
            bool shouldSetHistoricNodeAsDefault, bool shouldCreateCompareFromNodeList, DateTime selectedTimeStamp,
            IDeviceSelectionNotificationCallback deviceSelectionNotificationCallback,
            IDeviceConnectionStatusServiceAdministrator deviceConnectionStatusServiceAdministrator,
            IEventAggregator eventAggregator) : 
            base(nodeSelectionProvider, logger, deviceNodeModelHandler, deviceScreenType,
            deviceNodeModelhandlerFactory, deviceSelectionNotificationCallback, deviceConnectionStatusServiceAdministrator, eventAggregator)
        {
            _shouldSetHistoricNodeAsDefault = shouldSetHistoricNodeAsDefault;
            _shouldCreateCompareFromNodeList = shouldCreateCompareFromNodeList;
            _deviceScreenType = deviceScreenType;
            _selectedTimeStamp = selectedTimeStamp;
        }

        /// <summary>
        /// Refreshes the node list from the compare-from selection when configured and returns it.
        /// </summary>
        /// <param name="deviceNodeModelHandler"></param>
        /// <returns></returns>
        private List<INodeInformation> SetNodeInformationList(IDeviceNodeModelHandler deviceNodeModelHandler)
        {
            // When the flag is false, the existing list is returned unchanged.
            if (_shouldCreateCompareFromNodeList)
            {
                NodeInformationList = NodeSelectionProvider.GetCompareFromSelectionNodeInformationList(deviceNodeModelHandler);
            }

            return NodeInformationList;
        }

        /// <summary>
        /// Selects the default node based on the device connection status.
        /// </summary>
        /// <returns></returns>
        protected override async Task SetDeviceOnlineAsDefaultSelectedNodeInfoAsync()
        {
            // Only Connected counts as online; any other status sends the selection down the
            // record-first branch below.
            AmsDeviceConnectionStatus connectionStatus = await DeviceConnectionStatusServiceAdministrator.GetDeviceConnectionStatus(DeviceNodeModelHandler.NodeDetails.NodeSystemId, false);
            bool isOnline = connectionStatus == AmsDeviceConnectionStatus.Connected;
            // The list is set before any search so every lookup below sees the compare-from nodes
            // when that flag is on.
            NodeInformationList = SetNodeInformationList((IDeviceNodeModelHandler)DeviceNodeModelHandler);

            // Example: a connected device on a non-history screen, with both flags false and no
            // SIS lock, skips this block and falls through to the current-time node.
            if (!isOnline || _shouldSetHistoricNodeAsDefault || _deviceScreenType == DeviceScreenType.UidDeviceHistory ||
                (DeviceNodeModelHandler?.NodeDetails != null && DeviceNodeModelHandler.NodeDetails.IsSisLocked))
            {
                RefreshSelectionList(false);
                if (_deviceScreenType != DeviceScreenType.UidDeviceHistory)
                {
                    // Takes the first device record in list order.
                    SelectedDeviceModel = NodeInformationList?.Where(node => node.ViewDataSource == ViewDataSource.AmsDeviceRecord).FirstOrDefault();
                }
                else
                {
                    // Picks the device record whose label equals the selected time stamp's text;
                    // other sources never match.
                    SelectedDeviceModel = NodeInformationList?.Where(IsSelectedItemEqualToLastUpdatedTimeStamp).FirstOrDefault();
                }

                // Shared fallback for both branches when no suitable record exists.
                if (SelectedDeviceModel == null)
                {
                    SelectedDeviceModel = NodeInformationList?.Where(node => node.ViewDataSource == ViewDataSource.UnconfiguredDevice).FirstOrDefault();
                }
            }

            if (SelectedDeviceModel == null)
            {
                // Last fallback; if no node carries the current-time label the selection stays
                // null and the details update below is skipped.
                SelectedDeviceModel = NodeInformationList?.FirstOrDefault(node => node.Label == DeviceScreenResource.CurrentTime);
            }

            // The casts require the selected node to be an INodeInformationHandler whose handler
            // is an IDeviceNodeModelHandler; otherwise an InvalidCastException is thrown.
            if (_shouldSetHistoricNodeAsDefault && SelectedDeviceModel != null)
            {
                INodeDetails newDetails = new NodeDetails()
                {
                    DeviceTag = DeviceNodeModelHandler?.NodeDetails?.DeviceTag,
                    Description = DeviceNodeModelHandler?.NodeDetails?.Description,
                    IsSisLocked = DeviceNodeModelHandler.NodeDetails.IsSisLocked,
                    DeviceRevision = DeviceNodeModelHandler?.NodeDetails.DeviceRevision,
                    DeviceType = DeviceNodeModelHandler?.NodeDetails.DeviceType,
                    IsHighLatency = DeviceNodeModelHandler.NodeDetails.IsHighLatency,
                    NodeSystemId = SelectedDeviceModel?.SystemId,
                    DeviceProtocol = DeviceNodeModelHandler.NodeDetails.DeviceProtocol,
                    NodeViewDataSource = SelectedDeviceModel.ViewDataSource,
                    DeviceConnectionStatus = DeviceNodeModelHandler?.NodeDetails?.DeviceConnectionStatus
                };
                // Awaited so the chosen node's handler holds the new details before the method
                // completes.
                await ((IDeviceNodeModelHandler)((INodeInformationHandler)SelectedDeviceModel).NodeModelHandler).UpdateNodeDetailsAsync(newDetails);
            }
        }
             
        /// <summary>
        /// Selects the default node for a conventional device.
        /// </summary>
        /// <returns></returns>
        protected override Task SetConventionalDeviceDefaultSelectedNodeInfo()
        {
            // Unlike the online variant, no connection status, screen type or SIS lock is checked;
            // only the historic flag triggers the record search.
            if (_shouldSetHistoricNodeAsDefault)
            {
                RefreshSelectionList(false);
                SelectedDeviceModel = NodeInformationList?.Where(node => node.ViewDataSource == ViewDataSource.AmsDeviceRecord).FirstOrDefault();
                if (SelectedDeviceModel == null)
                {
                    SelectedDeviceModel = NodeInformationList?.Where(node => node.ViewDataSource == ViewDataSource.UnconfiguredDevice).FirstOrDefault();
                }
            }

            if (SelectedDeviceModel == null)
            {
                SelectedDeviceModel = NodeInformationList?.FirstOrDefault(node => node.Label == DeviceScreenResource.CurrentTime);
            }

            // Builds the same details as the online variant except that DeviceConnectionStatus is
            // left unset.
            if (_shouldSetHistoricNodeAsDefault && SelectedDeviceModel != null)
            {
                INodeDetails newDetails = new NodeDetails()
                {
                    DeviceTag = DeviceNodeModelHandler?.NodeDetails?.DeviceTag,
                    Description = DeviceNodeModelHandler?.NodeDetails?.Description,
                    IsSisLocked = DeviceNodeModelHandler.NodeDetails.IsSisLocked,
                    DeviceRevision = DeviceNodeModelHandler?.NodeDetails.DeviceRevision,
                    IsHighLatency = DeviceNodeModelHandler.NodeDetails.IsHighLatency,
                    DeviceType = DeviceNodeModelHandler?.NodeDetails.DeviceType,
                    NodeSystemId = SelectedDeviceModel?.SystemId,
                    DeviceProtocol = DeviceNodeModelHandler.NodeDetails.DeviceProtocol,
                    NodeViewDataSource = SelectedDeviceModel.ViewDataSource    
                };
                ((IDeviceNodeModelHandler)((INodeInformationHandler)SelectedDeviceModel).NodeModelHandler).UpdateNodeDetailsAsync(newDetails);
            }

            // All work above is synchronous, so a completed task is returned.
            return Task.CompletedTask;
        }
        
        /// <summary>
        /// Method to Notify Event Call Back
        /// </summary>
        protected override async Task OnSelectionChangeAsync()
        {
            // While disabled, a selection change neither notifies callbacks nor publishes events.
            if (IsEnabled)
            {
                // Reference comparison; reselecting the same node skips the SIS warning and the
                // cancel check but still publishes both events.
                if (_prevSelectedDeviceModel != _selectedDeviceModel)
                {
                    //Checking if DeviceInformation with Sis Lock
                    if (_selectedDeviceModel.ViewDataSource == ViewDataSource.Online &&
                        DeviceNodeModelHandler.NodeDetails.IsSisLocked == true)
                    {
                        // The warning is shown only through the compare callback when one is set,
                        // and the selection still goes ahead.
                        PopUpMessage sisMessage = new PopUpMessage
                        {
                            Button = PopUpMessageButton.OK,
                            MessageContent = DeviceScreenResource.SisDeviceLock,
                            MessageTitle = DeviceScreenResource.DeviceAccessTitle,
                            Severity = PopoUpMessageSeverity.Warning,
                            DeviceScreenViewModel = null
                        };
                        CompareDeviceSelectionChangeCallback?.DisplayMessage(sisMessage);
                    }

                    // The general callback is notified first so that its user result is available
                    // to the check that follows.
                    if (_deviceSelectionNotificationCallback != null)
                    {
                        await _deviceSelectionNotificationCallback.NotifySelectionChangedAsync();
                    }

                    // On Cancel the previous node is restored and the method returns before any
                    // event is published, so compare views are not refreshed.
                    if (_deviceSelectionNotificationCallback?.UserSelectedValue() == UserInteractionResult.Cancel)
                    {
                        RevertToLastSelectedNode();
                        return;
                    }
                }

                // Published with a null payload before the compare callback runs; the matching
                // updated event follows once the callback completes.
                EventAggregator.GetEvent<CompareNodeSelectionUpdatingEvent>().Publish(null);

                if (CompareDeviceSelectionChangeCallback != null)
                {
                    await CompareDeviceSelectionChangeCallback.NotifyOnSelectionChangeAsync();
                }

                EventAggregator.GetEvent<CompareNodeSelectionUpdatedEvent>().Publish(null);
            }
        }

        /// <summary>
        /// Cleanup all resource here
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // A repeated call returns at once, so the base Dispose is not run twice.
            if (_disposed)
                return;

            if (disposing)
            {
                // Dropping the callback reference stops further display or notification calls
                // through it.
                CompareDeviceSelectionChangeCallback = null;
            }

            _disposed = true;

            // The base class is disposed after the local state is marked.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Checks whether the node is a device record whose label
        /// matches the selected time stamp.
        /// </summary>
        /// <param name="nodeInformation"></param>
        /// <returns></returns>
        private bool IsSelectedItemEqualToLastUpdatedTimeStamp(INodeInformation nodeInformation)
        {
            // Only device records can match; every other data source returns false.
            if (nodeInformation.ViewDataSource == ViewDataSource.AmsDeviceRecord)
            {
                // The label must equal the exact text ToString() produces for the stored time
                // stamp, so a label with a different format or precision does not match.
                return nodeInformation.Label == _selectedTimeStamp.ToString();
            }

            return false;
        }
    }
}
