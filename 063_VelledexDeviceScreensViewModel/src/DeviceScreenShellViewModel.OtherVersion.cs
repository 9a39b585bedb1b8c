// Left out of the build (see the project file): members of another version of the shell, called by nothing,
// moved here from DeviceScreenShellViewModel.Properties.cs and .NodeSelection.cs unchanged.
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading.Tasks;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Common;
using Velledex.Utilities.Common;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Common.Messages;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.ViewModels;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.ViewModel.Events;
using NodeSelectionChangedEvent = Velledex.DeviceScreens.ViewModel.Events.NodeSelectionChangedEvent;
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceScreens.ViewModel.DeviceScreenTypes;
using Velledex.CCS.Common.Data;

using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Input;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Data;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.ViewModels;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.Actions.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Common.Events;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;

namespace Velledex.DeviceScreens.ViewModel
{
    public partial class DeviceScreenShellViewModel
    {
        /// <summary>
        /// Process query device screen responses received from the other member.
        /// </summary>
        /// <returns> returns task handles completion of query device screen responses. </returns>
        private async Task ProcessQueryDeviceScreenResponseAsync()
        {
            // status stays 0 until a response is dequeued, and after the loop it decides whether a
            // cancel request is published.
            int status = 0;

            // Polls at most AutoTryCounter times with a WaitTime pause after each empty try. With
            // 10 tries and a WaitTime of 100 ms, the caller gives up after roughly one second.
            for (int i = 0; i < AutoTryCounter; i++)
            {
                Tuple<MessengerName, QueryDeviceScreenResponse> message = null;

                // Only one queued response is taken per call, and any further responses stay in
                // the queue.
                if (Messenger.QueryDeviceScreenResponse.TryDequeue(out message))
                {
                    QueryDeviceScreenResponseHandler(message);
                    status = 1;
                    break;
                }

                // ConfigureAwait(true) resumes on the captured context, so the handler call and
                // the cancel request run back on the caller's context.
                await Task.Delay(WaitTime).ConfigureAwait(true);
            }

            if (0 == status)
            {
                // No response arrived within the tries, so a cancel request is published instead
                // of handling one.
                PublishCancelRequest();
            }
        }

        /// <summary>
        /// Process scan device responses received from the other member.
        /// </summary>
        /// <returns> returns task handles completion of scan device responses. </returns>
        [SuppressMessage("Microsoft.Usage", "CA2204:Literals should be spelled correctly", MessageId = "autoCopyWLResponse", Justification = "Not a technical term")]
        private async Task ProcessAutoCopyResponseAsync()
        {
            int status = 0;
            // The key passed to Messenger.Reset when no auto-copy response arrives in time.
            string autoCopyMessage = "autoCopyResponse";

            for (int i = 0; i < AutoTryCounter; i++)
            {
                Tuple<MessengerName, AutoCopyResponse> message = null;

                if (Messenger.AutoCopyResponse.TryDequeue(out message))
                {
                    // The handler is awaited inside the loop, so this task completes only after
                    // the response has been fully processed.
                    await ProcessAutoCopyResponseHandlerAsync(message).ConfigureAwait(true);
                    status = 1;
                    break;
                }

                await Task.Delay(WaitTime).ConfigureAwait(true);
            }

            if (0 == status)
            {
                // Timed out: the messenger is reset for this message key so the wait does not
                // carry over.
                this.Messenger.Reset(autoCopyMessage);
            }
        }

        /// <summary>
        /// executes save command
        /// </summary>
        /// <returns>task that is handed over to the completion</returns>
        private async Task ProcessSaveCommandAsync()
        {
            // The cast requires DeviceScreenViewModel to implement IDeviceScreenUiViewModel, or an
            // InvalidCastException is thrown. The save runs on the inner view model's command.
            ISaveCommandResult saveCommandResult = await ((IDeviceScreenUiViewModel)DeviceScreenViewModel).DeviceScreenViewModel.SaveCommand.ExecuteAsync();
            // Only SuccessSelectNextScreen opens another tab, and every other status leaves the
            // current one in place.
            if (saveCommandResult.Status == ManageCommandStatus.SuccessSelectNextScreen)
            {
                await OpenNextTabAsync(saveCommandResult.TabToBeOpened);
            }
        }

        private async Task<bool> TriggerLockDevice(IDeviceConnectionStatusServiceAdministrator deviceConnectionStatusAdministrator, SystemId systemId, IDeviceNodeSelectionCallback callback)
        {
            // The result becomes true only when the status was read and the device is not in the
            // user-releasable redirect-master lock. Every other path returns false.
            bool bRet = false;
            try
            {             
                // ConfigureAwait(false) lets the rest of the method, including
                // ShowLockDeviceMessage, continue off the caller's context.
                var tasks = await deviceConnectionStatusAdministrator.DeviceConnectionStatusService.CheckDeviceConnectionStatusAsync(systemId, Contract.DeviceConnectionStatusContractV01).ConfigureAwait(false);

                if (tasks.IsSuccessfulCompletion)
                {
                    // The content dictionary is locked while it is read, so this read does not
                    // overlap other code that locks the same object.
                    lock (tasks.ResultData.Content)
                    {
                        DeviceConnectionOperationStatus deviceConnectionOperationStatus;
                        var op_result = tasks.ResultData.Content.TryGetValue(Contract.DeviceConnectionStatusContractV01.OperationDefinition, out deviceConnectionOperationStatus);
                        if (op_result)
                        {
                            // The device is locked: the lock message is shown through the callback
                            // and the result stays false.
                            if (deviceConnectionOperationStatus.RemoteMonitoringStatus == @Interface.Bootstrapping.DeviceConnections.RemoteMonitoringStatus.RemoteAccessLockUserReleasableRedirectMaster)
                            {
                                ShowLockDeviceMessage(callback);
                            }
                            else
                            {
                                bRet = true;
                            }
                        }
                        else
                        {
                            // No entry exists for the contract's operation definition, so false is
                            // returned without showing a message.
                            return bRet;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the status check is reported with Notify disposition, and the
                // method then returns false.
                ErrorHandler.HandleError(GetType().Name, MethodInfo.GetCurrentMethod().Name, DeviceScreenShell.ErrorOnFetchingDeviceConnectionStatus, ex, ErrorDisposition.Notify);
            }
            return bRet;
        }

        private void OnCompare(CompareNodeDetails nodes)
        {
            // The flag passed is true only when the compared-from node's data comes from
            // EtherNet/IP.
            InsertReferenceValue(nodes.NodeDetailsFrom.NodeViewDataSource == ViewDataSource.EtherNetIp);
        }
        #region SetupDeviceScreenLayout
        private async Task<bool> OnSetupDeviceScreenLayout(DeviceMenu deviceMenu)
        {
            // The null check runs before deviceMenu is added as an action parameter.
            if (deviceMenu is null)
                throw new ArgumentNullException("deviceMenu");

            // The menu is added to the action's context first, and the same action is then
            // performed by name without returning to the UI.
            GetApplicationActionContext(AppUiActionConstants.SetupDeviceScreenLayoutAction).AddParameter(deviceMenu);
            await PerformApplicationActionAsync(
                                                    AppUiActionConstants.SetupDeviceScreenLayoutAction,
                                                    ReturnToUi.NotRequired);
            // Returns true whenever the awaited action finishes without throwing.
            return true;
        }
        #endregion
    }
}
