/*
 * Three private async operations of the partial SaveCancelServices class push edits to a device:
 * revert, write and download. Each checks that the data's Operation matches its own kind, disables
 * Save, moves the lifecycle status into a busy state and shows a busy popup through the Messenger.
 * It then runs the device call on a thread-pool task through the IEditableNodeInfo cast. Write and
 * download first check parameter revision compatibility, and download checks save permission
 * before that.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Common.ViewModels;
using Velledex.DeviceScreens.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.Actions.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.UtilityViewModel
{
    public partial class SaveCancelServices : DeviceScreenBaseViewModel, ISaveCancelServices, IDisposable, IMessengerMember
    {
        /// <summary>
        /// Unlike write and download, revert skips both the permission and the revision checks, so
        /// it goes straight to the busy popup and the device call.
        /// </summary>
        private async Task<Status> PerformRevertAsync(ISaveCancelData saveCancelData)
        {
            if (saveCancelData.Operation == SaveCancelOperation.Revert)
            {
                SetSaveEnabledBehavior(false);

                lifecycleControlHandler.UpdateDeviceScreenStatus(DeviceScreenProcessStatusEnum.WaitingToRevert);

                lifecycleControlHandler.UpdateBusyDeviceScreenMessage(DeviceScreenResource.RevertingParameters);
                lifecycleControlHandler.UpdateDeviceScreenStatus(DeviceScreenStatus.PopUp);
                await Messenger.Send(MessengerName.DeviceScreenMainViewModel,MessageType.ShowBusyPopup,DeviceScreenResource.RevertingParameters);

                // Task.Run unwraps the Task<Status> returned by the async lambda, so the await
                // yields the Status itself. The cast assumes the data object also implements
                // IEditableNodeInfo, otherwise it throws InvalidCastException.
                var result = await Task.Run(() => ((IEditableNodeInfo)saveCancelData).RevertOnDeviceAsync());

                return result;
            }
            else
            {
                // A mismatched Operation means the caller routed the data to the wrong method, so
                // this throws instead of returning a Status.
                throw new InvalidDataException("saveCancelData is not of expected type!");
            }
        }

        private async Task<Status> PerformWriteAsync(ISaveCancelData saveCancelData)
        {
            Status status = null;
            if (saveCancelData.Operation == SaveCancelOperation.Write)
            {
                SetSaveEnabledBehavior(false);

                lifecycleControlHandler.UpdateDeviceScreenStatus(DeviceScreenProcessStatusEnum.Block);
                lifecycleControlHandler.UpdateBusyDeviceScreenMessage(DeviceScreenResource.StatusBusy);

                var canProceed = AreStoredAndExpectedParameterRevisionCompatible(saveCancelData);
                // The listener is told the outcome before the branch, so it hears both true and
                // false.
                lifecycleEventHandler.SaveWillProceed(canProceed);
                // This error Status is the return value when the revision check fails; on success
                // it is replaced by the device result.
                status = new Status(null, StatusType.Error, false);

                if (!canProceed)
                {
                    // On a revision mismatch, Save is re-enabled and the status returns to
                    // WaitingToSave so the user can retry. The busy popup is never shown on this
                    // path.
                    SetSaveEnabledBehavior(true);
                    lifecycleControlHandler.UpdateDeviceScreenStatus(DeviceScreenProcessStatusEnum.WaitingToSave);
                    return status;
                }

                lifecycleControlHandler.UpdateBusyDeviceScreenMessage(DeviceScreenResource.Saving);
                lifecycleControlHandler.UpdateDeviceScreenStatus(DeviceScreenStatus.PopUp);
                await Messenger.Send(MessengerName.DeviceScreenMainViewModel,MessageType.ShowBusyPopup,DeviceScreenResource.Saving);

                status = await Task.Run(() => ((IEditableNodeInfo)saveCancelData).WriteOnDeviceAsync());

                return status;
            }
            else
            {
                throw new InvalidDataException("saveCancelData is not of expected type!");
            }
        }

        private async Task<Status> PerformDownloadAsync(ISaveCancelData saveCancelData)
        {
            if (saveCancelData.Operation == SaveCancelOperation.Download)
            {
                var editableNodeModelHandler = saveCancelData.EditableNodeModelHandler;
                Status status = new Status(null, StatusType.Error, false);

                // Permission is checked before Save is disabled or any status changes, so a denial
                // only reports the message and returns the error Status.
                if (!editableNodeModelHandler.HasPermissionToSaveChanges(out var errorMessage))
                {
                    ReportPermissionDenied(errorMessage);
                    return status;
                }

                SetSaveEnabledBehavior(false);

                lifecycleControlHandler.UpdateDeviceScreenStatus(DeviceScreenProcessStatusEnum.Block);
                lifecycleControlHandler.UpdateBusyDeviceScreenMessage(DeviceScreenResource.StatusBusy);

                // Unlike write, this path does not call SaveWillProceed, so no lifecycle listener
                // learns whether the download will go ahead.
                if (!AreStoredAndExpectedParameterRevisionCompatible(saveCancelData))
                {
                    SetSaveEnabledBehavior(true);
                    lifecycleControlHandler.UpdateDeviceScreenStatus(DeviceScreenProcessStatusEnum.WaitingToSave);
                    return status;
                }

                lifecycleControlHandler.UpdateBusyDeviceScreenMessage(DeviceScreenResource.Saving);
                lifecycleControlHandler.UpdateDeviceScreenStatus(DeviceScreenStatus.PopUp);
                await Messenger.Send(MessengerName.DeviceScreenMainViewModel, MessageType.ShowBusyPopup, DeviceScreenResource.Saving);

                status = await Task.Run(() =>
                {
                    var saveCancelDataExtended = (IEditableNodeInfo)saveCancelData;
                    // When the compliance feature is enabled, WriteOrDownloadOnDeviceAsync is
                    // used; otherwise download falls back to the same plain write as
                    // PerformWriteAsync.
                    if (saveCancelDataExtended.IsComplianceFeatureEnabled)
                        return saveCancelDataExtended.WriteOrDownloadOnDeviceAsync();
                    return saveCancelDataExtended.WriteOnDeviceAsync();
                });

                return status;
            }
            else
            {
                throw new InvalidDataException("saveCancelData is not of expected type!");
            }
        }
    }
}
