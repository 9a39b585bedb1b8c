/*
 * Routes save, cancel and single-handle-save requests for a device screen to a handler chosen by
 * the request's operation, and runs each handler against the request's editable node model
 * handler. ActivateAsync is the entry point: it looks up the operation in
 * DeviceScreenOperationByOperationName and awaits the delegate registered there. Each handler
 * checks that the request carries its own operation, then updates the screen status and busy
 * message through deviceScreensHandler and sends the same text to the busy overlay via the
 * messenger. It then runs the blocking Save call on the thread pool, passing false to commit and
 * true to revert.
 */
namespace Velledex.DeviceScreens.ViewModel.UtilityViewModel
{
    using System;
    using System.IO;
    using System.Threading.Tasks;
    using Velledex.CCS.Common.Status;
    using Velledex.DeviceScreens.Common;
    using Velledex.DeviceScreens.Common.Interfaces;
    using Velledex.DeviceScreens.Common.ViewModels;
    using Velledex.DeviceScreens.Interfaces;
    using SaveCancelOperation = Common.SaveCancelOperation;

    public partial class SaveCancelServices : DeviceScreenBaseViewModel, ISaveCancelServices
    {

        public async Task<Status> ActivateAsync(ISaveCancelData saveCancelData)
        {
            // An operation with no registered handler is not ignored: it ends in an
            // InvalidDataException instead of a returned status.
            if (this.DeviceScreenOperationByOperationName.ContainsKey(saveCancelData.Operation))
            {
                return await this.DeviceScreenOperationByOperationName[saveCancelData.Operation](saveCancelData);
            }
            else
            {
                throw new InvalidDataException(saveCancelData.Operation + "is not supported!");
            }
        }


        /// <summary>
        /// Order matters here. Permission is checked before any busy state is shown. Validation
        /// runs only after the status has moved to Saving, so a failed validation leaves the screen
        /// in ValidationFailed rather than Busy.
        /// </summary>
        public async Task<Status> DeviceScreenProcessSaveAsync(ISaveCancelData saveCancelData)
        {
            if (saveCancelData.Operation == SaveCancelOperation.SaveChanges)
            {
                Status status;
                // This error status is returned unchanged when permission or validation fails;
                // only a completed Save replaces it.
                status = new Status(null, StatusType.Error, false);

                bool hasPrivilege = saveCancelData.EditableNodeModelHandler.HasPermissionToSaveChanges(out string errorMessage);

                if (!hasPrivilege)
                {
                    // The message from the permission check goes to BusyGroupBox, and no status
                    // update or save follows.
                    BusyGroupBox(errorMessage);
                    return status;
                }

                BusyGroupBox(false);
                this.deviceScreensHandler.UpdateDeviceScreenStatus(DeviceScreenProcessStatusEnum.Saving);
                this.deviceScreensHandler.UpdateBusyDeviceScreenMessage(Common.LanguageResource.DeviceScreenResource.StatusBusy);

                if (!this.IsSaveCancelDataValid(saveCancelData))
                {
                    // Calls BusyGroupBox with true, the opposite of the false passed before
                    // validation, and reports ValidationFailed; nothing is saved.
                    BusyGroupBox(true);
                    this.deviceScreensHandler.UpdateDeviceScreenStatus(DeviceScreenProcessStatusEnum.ValidationFailed);
                    return status;
                }

                this.deviceScreensHandler.UpdateBusyDeviceScreenMessage(Common.LanguageResource.DeviceScreenResource.Saving);
                this.deviceScreensHandler.UpdateDeviceScreenStatus(DeviceScreenStatus.Busy);

                await this.Messenger.Send(Common.MessengerName.BusyOverlayView, Common.MessageType.UpdateBusyOverlayViewMessage, Common.LanguageResource.DeviceScreenResource.Saving);

                // Save runs inside Task.Run so the synchronous call does not block the calling
                // thread, and its Status becomes the method's result.
                status = await Task.Run(() =>
                {
                    return saveCancelData.EditableNodeModelHandler.Save(false);
                });
                return status;
            }
            else
            {
                throw new InvalidDataException("saveCancelData is not of expected type!");
            }
        }


        public async Task<Status> DeviceScreenProcessCancelAsync(ISaveCancelData saveCancelData)
        {
            if (saveCancelData.Operation == SaveCancelOperation.CancelChanges)
            {
                // Unlike the save path, cancel does no permission check or validation and goes
                // straight to the busy state.
                this.BusyGroupBox(false);

                this.deviceScreensHandler.UpdateDeviceScreenStatus(DeviceScreenProcessStatusEnum.RevertingParameters);
                this.deviceScreensHandler.UpdateBusyDeviceScreenMessage(Common.LanguageResource.DeviceScreenResource.RevertingParameters);
                this.deviceScreensHandler.UpdateDeviceScreenStatus(DeviceScreenStatus.Busy);

                await this.Messenger.Send(Common.MessengerName.BusyOverlayView, Common.MessageType.UpdateBusyOverlayViewMessage, Common.LanguageResource.DeviceScreenResource.RevertingParameters);

                // Passing true to Save makes this the revert path, matching the
                // RevertingParameters status shown above.
                return await Task.Run(() => { return saveCancelData.EditableNodeModelHandler.Save(true); });
            }
            else
            {
                throw new InvalidDataException("saveCancelData is not of expected type!");
            }
        }

        /// <summary>
        /// Takes the same permission and busy-state steps as DeviceScreenProcessSaveAsync, but
        /// IsSaveCancelDataValid is not called.
        /// </summary>
        public async Task<Status> DeviceScreenProcessSingleHandleSaveAsync(ISaveCancelData saveCancelData)
        {
            if (saveCancelData.Operation == SaveCancelOperation.SingleHandleSave)
            {
                Status status;
                status = new Status(null, StatusType.Error, false);

                bool hasPrivilege = saveCancelData.EditableNodeModelHandler.HasPermissionToSaveChanges(out string errorMessage);

                if (!hasPrivilege)
                {
                    BusyGroupBox(errorMessage);
                    return status;
                }

                BusyGroupBox(false);
                this.deviceScreensHandler.UpdateDeviceScreenStatus(DeviceScreenProcessStatusEnum.Saving);
                this.deviceScreensHandler.UpdateBusyDeviceScreenMessage(Common.LanguageResource.DeviceScreenResource.StatusBusy);

                this.deviceScreensHandler.UpdateBusyDeviceScreenMessage(Common.LanguageResource.DeviceScreenResource.Saving);
                this.deviceScreensHandler.UpdateDeviceScreenStatus(DeviceScreenStatus.Busy);

                await this.Messenger.Send(Common.MessengerName.BusyOverlayView, Common.MessageType.UpdateBusyOverlayViewMessage, Common.LanguageResource.DeviceScreenResource.Saving);

                return await Task.Run(() =>
                {
                    // The modified parameters are read inside the background task, and
                    // GetSingleCalParameters then picks a pair from them or returns null.
                    var writablePropertyByIdentifiers = saveCancelData.EditableNodeModelHandler.GetModifiedParameters();
                    var singCalParameters = GetSingleCalParameters(writablePropertyByIdentifiers);

                    // When a pair is found, its two items are passed to SingleCarrierParameter
                    // before saving; either way the result is Save(false).
                    if (singCalParameters != null)
                    {
                        var modParams = saveCancelData.EditableNodeModelHandler.SingleCarrierParameter(singCalParameters.Item1,
                        singCalParameters.Item2);
                        return saveCancelData.EditableNodeModelHandler.Save(false);
                    }
                    else
                    {
                        return saveCancelData.EditableNodeModelHandler.Save(false);
                    }
                });
            }
            else
            {
                throw new InvalidDataException("saveCancelData is not of expected type!");
            }
        }
    }
}
