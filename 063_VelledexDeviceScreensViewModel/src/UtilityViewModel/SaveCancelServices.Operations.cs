/*
 * Runs the device screen's save, cancel and abort operations for one ISaveCancelData request. Each
 * handler first sets the screen's process status, busy message and Busy state, then awaits a
 * worker that calls the node's editable model handler. A worker catches exceptions from the
 * handler and turns them into an Exception status plus an error record. It packs the outcome into
 * a CancelSaveData, derives IsSuccessful and the error message from that status, and passes it to
 * ReportCompletion, which routes it by operation kind. The status the worker returns is the one it
 * reported.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velledex.CCS.Common.Status;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.UtilityViewModel
{
    public partial class SaveCancelServices
    {
        /// <summary>
        /// Handles the save operations (save, save on sub-window or screen closing, on selection change,
        /// save for transfer): asks the user (and the electronic signature) and writes the edits.
        /// </summary>
        private async Task<Status> SaveChangesHandler(ISaveCancelData saveCancelData)
        {
            // A refused save returns an Error status without changing the screen state or
            // reporting a completion.
            if (!CanProceedWithSave(saveCancelData))
            {
                return new Status(null, StatusType.Error, false);
            }
            // Status, message and busy flag are set before the save starts, so the screen shows
            // the save in progress while it is awaited.
            this.saveCancel.UpdateDeviceScreenStatus(DeviceScreenProcessStatusEnum.Saving);
            this.saveCancel.UpdateBusyDeviceScreenMessage(DeviceScreenResource.Saving);
            this.saveCancel.UpdateDeviceScreenStatus(DeviceScreenStatus.Busy);
            return await SaveChanges(saveCancelData);
        }

        /// <summary>
        /// Handles the cancel operations (cancel, cancel on sub-window or screen closing, on selection change).
        /// </summary>
        private async Task<Status> CancelChangesHandler(ISaveCancelData saveCancelData)
        {
            this.saveCancel.UpdateDeviceScreenStatus(DeviceScreenProcessStatusEnum.Canceling);
            this.saveCancel.UpdateBusyDeviceScreenMessage(DeviceScreenResource.RevertingParameters);
            this.saveCancel.UpdateDeviceScreenStatus(DeviceScreenStatus.Busy);
            return await CancelChanges(saveCancelData);
        }

        /// <summary>
        /// Handles AbortAndUnlock and AbortUnlockAndClose: drops the edits and releases the lock.
        /// </summary>
        private async Task<Status> AbortAndUnlockHandler(ISaveCancelData saveCancelData)
        {
            this.saveCancel.UpdateDeviceScreenStatus(DeviceScreenProcessStatusEnum.Closing);
            this.saveCancel.UpdateBusyDeviceScreenMessage(DeviceScreenResource.Closing);
            this.saveCancel.UpdateDeviceScreenStatus(DeviceScreenStatus.Busy);
            return await CloseChanges(saveCancelData);
        }

        /// <summary>
        /// Handles SaveAndUnlock: saves as a save does, then releases the lock when the save succeeded.
        /// </summary>
        private async Task<Status> SaveAndUnlockHandler(ISaveCancelData saveCancelData)
        {
            // When the save fails, its status is returned unchanged and the lock is kept; when it
            // succeeds, the unlock's status is returned instead of the save's.
            Status status = await SaveChangesHandler(saveCancelData);
            if (status.IsSuccessful)
            {
                status = await saveCancelData.EditableNodeModelHandler.ExitLockAsync();
            }
            return status;
        }

        /// <summary>
        /// Writes the edits through the node's editable view (pre-commit actions, save, post-commit
        /// actions) and reports the outcome to the screen.
        /// </summary>
        private async Task<Status> SaveChanges(ISaveCancelData saveCancelData)
        {
            IEditableNodeModelHandler handler = saveCancelData.EditableNodeModelHandler;
            CancelSaveData completed = new CancelSaveData(saveCancelData);
            try
            {
                List<string> preCommitActions = await handler.GetPreCommitActions();
                // Pre-commit actions run only if there are any; if they return false the save is
                // skipped and the operation ends as an Error.
                if (preCommitActions != null && preCommitActions.Count > 0 &&
                    !await this.prePostCommitActionsHandler.ExecutePreCommitActions(preCommitActions, handler, saveCancelData.SubWindowContent).Task)
                {
                    completed.OperationStatus = new Status(null, StatusType.Error, false);
                }
                else
                {
                    List<ExitEditModeResultWrapper> results = await handler.SaveChangesAsync(saveCancelData.ServiceReason);
                    // The save counts as done only when every result has a successful status. For
                    // example, two results with one failing give StatusType.Error. A null list
                    // fails, while an empty list counts as saved because TrueForAll is true when
                    // there are no elements.
                    bool saved = results != null && results.TrueForAll(result => result.Status != null && result.Status.IsSuccessful);
                    completed.OperationStatus = new Status(results, saved ? StatusType.Ok : StatusType.Error, saved);
                    if (saved)
                    {
                        // The flag is set before the post-commit actions run; their result is
                        // awaited but does not change the operation status unless they throw.
                        this.hasAnySaveBeenMade = true;
                        List<string> postCommitActions = await handler.GetPostCommitActions();
                        if (postCommitActions != null && postCommitActions.Count > 0)
                        {
                            await this.prePostCommitActionsHandler.ExecutePostCommitActions(postCommitActions, handler, saveCancelData.SubWindowContent).Task;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                completed.OperationStatus = new Status(null, StatusType.Exception, false);
                completed.Exception = CreateError("SaveChanges", DeviceScreenResource.ErrorExitingEditMode, exception, saveCancelData);
            }
            // Derived after the try, so refusal, success and exception all report through the same
            // path.
            completed.IsSuccessful = completed.OperationStatus.IsSuccessful;
            completed.ErrorMessage = completed.IsSuccessful ? null : DeviceScreenResource.ErrorExitingEditMode;
            ReportCompletion(completed);
            return completed.OperationStatus;
        }

        /// <summary>
        /// Drops the edits through the node's editable view and reports the outcome to the screen.
        /// </summary>
        private async Task<Status> CancelChanges(ISaveCancelData saveCancelData)
        {
            CancelSaveData completed = new CancelSaveData(saveCancelData);
            try
            {
                completed.OperationStatus = await saveCancelData.EditableNodeModelHandler.CancelChangesAsync();
            }
            catch (Exception exception)
            {
                completed.OperationStatus = new Status(null, StatusType.Exception, false);
                completed.Exception = CreateError("CancelChanges", DeviceScreenResource.ErrorCancellingChanges, exception, saveCancelData);
            }
            // Here a null status from CancelChangesAsync counts as a failure, and that null is
            // also what the method returns.
            completed.IsSuccessful = completed.OperationStatus != null && completed.OperationStatus.IsSuccessful;
            completed.ErrorMessage = completed.IsSuccessful ? null : DeviceScreenResource.ErrorCancellingChanges;
            ReportCompletion(completed);
            return completed.OperationStatus;
        }

        /// <summary>
        /// Drops the edits, releases the lock and reports the outcome to the screen.
        /// </summary>
        private async Task<Status> CloseChanges(ISaveCancelData saveCancelData)
        {
            CancelSaveData completed = new CancelSaveData(saveCancelData);
            try
            {
                // Unlocking starts only after the cancel call returns, and it is attempted even
                // when the cancel failed.
                Status cancelStatus = await saveCancelData.EditableNodeModelHandler.CancelChangesAsync();
                Status unlockStatus = await saveCancelData.EditableNodeModelHandler.ExitLockAsync();
                // Closed only when both calls succeed. For example, a successful cancel with a
                // failed unlock gives an Error status that still carries both sub-statuses.
                bool closed = cancelStatus != null && cancelStatus.IsSuccessful && unlockStatus != null && unlockStatus.IsSuccessful;
                completed.OperationStatus = new Status(null, closed ? StatusType.Ok : StatusType.Error, new List<Status> { cancelStatus, unlockStatus }, closed);
            }
            catch (Exception exception)
            {
                completed.OperationStatus = new Status(null, StatusType.Exception, false);
                completed.Exception = CreateError("CloseChanges", DeviceScreenResource.AbortFailed, exception, saveCancelData);
            }
            completed.IsSuccessful = completed.OperationStatus.IsSuccessful;
            completed.ErrorMessage = completed.IsSuccessful ? null : DeviceScreenResource.AbortFailed;
            ReportCompletion(completed);
            return completed.OperationStatus;
        }

        /// <summary>
        /// Hands a finished operation to the completion handler of its kind.
        /// </summary>
        private void ReportCompletion(CancelSaveData completed)
        {
            // Sub-window save and cancel both go to the sub-window handler, and any operation not
            // listed here goes to HandleSaveOperation.
            switch (completed.Operation)
            {
                case SaveCancelOperation.SubWindowClosingSaveChanges:
                case SaveCancelOperation.SubWindowClosingCancelChanges:
                    HandleSubWindowOperation(completed);
                    break;
                case SaveCancelOperation.CancelChanges:
                case SaveCancelOperation.DeviceScreenClosingCancelChanges:
                case SaveCancelOperation.OnSelectionCancelChange:
                    HandleCancelOperation(completed);
                    break;
                case SaveCancelOperation.AbortAndUnlock:
                case SaveCancelOperation.AbortUnlockAndClose:
                    HandleResetOperation(completed);
                    break;
                default:
                    HandleSaveOperation(completed);
                    break;
            }
        }

        /// <summary>
        /// Builds an error record marked for logging and for display in the error bar of the
        /// request's sub-window content; the device tag is null when the handler or its node
        /// details are missing.
        /// </summary>
        private IDeviceScreenError CreateError(string methodName, string description, Exception exception, ISaveCancelData saveCancelData)
        {
            return new DeviceScreenError(saveCancelData.EditableNodeModelHandler?.NodeDetails?.DeviceTag, nameof(SaveCancelServices), methodName,
                description, exception.Message, exception, ErrorDisposition.Log, saveCancelData.SubWindowContent, ErrorDisplayType.ErrorBar);
        }
    }
}
