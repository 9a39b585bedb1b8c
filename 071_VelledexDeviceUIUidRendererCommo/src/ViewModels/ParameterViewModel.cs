/*
 * Writes, validates and pre-edit logic for a parameter view model. Before an edit, a pre-edit
 * action runs unless it is already flagged as done, and a pending-write flag is raised. User input
 * is validated, and a failure reverts the value and, for bulk edits, the bulk-transfer mark. Save
 * sends the value to the node under a lock, sets a WritePending status, and then either marks the
 * value written or reverts the status, fills the balloon message, logs and invalidates. Lock
 * objects guard the executed flags, the write and the change notification.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.BalloonPopup;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.DeviceUI.UidRenderer.Resources;
using ParameterStateEnum = Velledex.DeviceUI.UidRenderer.Interfaces.ParameterStateEnum;
using Velledex.CCS.Common.Status.StatusCodes;

namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    /// <summary>
    /// Data model for a parameter parameters
    /// </summary>
    public abstract partial class ParameterViewModel : ItemViewModel, IParameterViewModel, IItemViewModel, IDisposable,
        ISubscribable, IItemViewModelDataInitialization, IAttributeNotificationCallback, IParameterChangeNotification,
        ISubWindowViewModel, IContainSubWindowCallback, IDynamicItem, IActionStateNotification,
        IEquatable<ParameterViewModel>, IParameterValueChangeNotificationCallback, IIsMarkedForTransferCallback,
        IItemBehavior, ISourceParameter
    {
        /// <summary>
        /// Updates the edit behavior
        /// </summary>
        public virtual void AssessEditBehavior()
        {
            // Any exception from the pre-edit action or the pending-write service is logged as an
            // error with the label, browse path and exception, and is not rethrown.
            try
            {
                // The pre-edit action is skipped once IsPreEditActionExecuted is true.
                if (!IsPreEditActionExecuted)
                {
                    ExecuteAction();
                }

                // The pending-write flag is raised on every call, whether or not the action ran
                // this time.
                PendingWriteNotificationService.SetPendingWriteFlag(true);
            }
            catch (Exception exception)
            {
                var logEntry = new ParameterLogEntry($"An Exception occured while Assessing behavior. Label: {Label}", new List<string>() { BrowsePath }, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", exception);
                Logger.Log(logEntry);
            }
        }

        /// <summary>
        /// The compare and the assignment happen under one lock, so concurrent callers cannot
        /// interleave between reading and setting the flag; an unchanged value is not reassigned.
        /// </summary>
        private void IsPreEditActionExecutedAtomizer(bool value)
        {
            lock (_preEditActionExecutedSyncObj)
            {
                if (value == IsPreEditActionExecuted)
                {
                    return;
                }

                IsPreEditActionExecuted = value;
            }
        }

        /// <summary>
        /// Uses the same lock object as the pre-edit flag, so updates to the two flags are
        /// serialized against each other.
        /// </summary>
        private void IsRefreshActionExecutedAtomizer(bool value)
        {
            lock (_preEditActionExecutedSyncObj)
            {
                if (value == IsRefreshActionExecuted)
                {
                    return;
                }

                IsRefreshActionExecuted = value;
            }
        }

        protected void RefreshValueData()
        {
            // The returned task is not awaited, so this method returns before the refreshed data
            // arrives.
            Value.GetDataAsync(true);
        }

        /// <summary>
        /// Gets <see cref="IBalloonInfoData"/> which is used to format Popup Balloon.
        /// </summary>
        /// <returns><see cref="IBalloonInfoData"/>.</returns>
        protected virtual IBalloonInfoData CreateBalloonInfo()
        {
            // Title and message are both the invalid-value text; Save overwrites BalloonMessage
            // when a write fails.
            return
                   new BalloonInfoData
                   {
                       BalloonTitle = ErrorMessages.InvalidParameterValue,
                       BalloonMessage = ErrorMessages.InvalidParameterValue
                   };
        }

        private void InitializePropertyErrorNotifications()
        {
            // Registers this instance as the error callback on each attribute, with no null
            // checks, so every attribute must already exist when this runs.
            Handling.PropertyErrorNotificationCallback = this;
            Help.PropertyErrorNotificationCallback = this;
            IsCritical.PropertyErrorNotificationCallback = this;
            IsLoopWarningVariable.PropertyErrorNotificationCallback = this;
            IsFactoryProtectedVariable.PropertyErrorNotificationCallback = this;
            IsModified.PropertyErrorNotificationCallback = this;
            ValidityFacade.PropertyErrorNotificationCallback = this;
            VisibilityFacade.PropertyErrorNotificationCallback = this;
            WriteAsOneRelations.PropertyErrorNotificationCallback = this;
            Value.PropertyErrorNotificationCallback = this;
            Class.PropertyErrorNotificationCallback = this;
            IsMarkedForBulkTransfer.PropertyErrorNotificationCallback = this;
        }

        /// <inheritdoc/>
        private void NotifyParameterValueChanged()
        {
            // With no callback registered there is nothing to notify; this check is made outside
            // the lock.
            if (ParameterChangeNotificationCallback == null)
            {
                return;
            }

            // The lock makes notifications reach the callback one at a time.
            lock (_valueChangeNotificationSyncObj)
            {
                ParameterChangeNotificationCallback.Notify(this, IsParameterValueModified);
            }
        }

        /// <inheritdoc/>
        private bool ValidateValue()
        {
            // Starts false, so a null Value counts as a failed validation.
            var validationSucceded = false;
            ValidateUserInput();

            if (Value != null)
            {
                validationSucceded = Value.IsValid;
            }

            // Passing the negated result means a failure reverts the value and possibly the bulk
            // mark, while success does nothing.
            SetMarkedForBulkTransferInvalid(!validationSucceded);

            return validationSucceded;
        }

        private void SetMarkedForBulkTransferInvalid(bool isParsingErrorOccured)
        {
            // The argument is true when an error occurred; false returns immediately.
            if (!isParsingErrorOccured)
            {
                return;
            }

            if (Value != null)
            {
                Value.RevertToPreviousValue();
            }

            // The value is reverted for every item, but the bulk-transfer mark only for bulk-edit
            // items that have one.
            if (!IsForBulkEdit)
            {
                return;
            }

            if (IsMarkedForBulkTransfer == null)
            {
                return;
            }

            // purpose: isparsing error has occured so the value will be resetted to previous
            // and wont be included in bulk transfer
            IsMarkedForBulkTransfer.RevertToPreviousValue();
        }

        /// <inheritdoc cref="IValueAttributeViewModel.SaveAsync"/>
        private Task Save()
        {
            // The status shows WritePending during the write; every failure path below reverts it.
            if (ParameterStatus != null)
            {
                ParameterStatus.SetState(ParameterStateEnum.WritePending);
            }

            SingleResult<string> writeResult = null;

            // The lock allows only one SetValue call on the node at a time from this instance.
            lock (_saveSyncObj)
            {
                if (UidNode != null && Value != null)
                {
                    writeResult = UidNode.SetValue(Value.Data);
                }
            }

            // A missing result or status is treated as a failed write: status reverted, value
            // invalid and reverted, and the method returns before any bulk-marking update.
            if (writeResult == null || writeResult.Status == null)
            {
                // The information log entry is written only when a balloon exists.
                if (PopupBalloonInfoData != null)
                {
                    PopupBalloonInfoData.BalloonMessage = ErrorMessages.ParameterErrorWriting + "\n "
                                                          + ErrorMessages.ParameterErrorWritingNullReturn;
                    Logger.Log(new ParameterLogEntry(ErrorMessages.ParameterErrorWritingNullReturn,
                        new List<string>() { BrowsePath }, TraceEventType.Information));
                }

                ParameterStatus?.RevertState();
                SetValueValidity(false);
                SetMarkedForBulkTransferInvalid(true);
                return Task.CompletedTask;
            }

            // On success only SetValueWritten runs; validity and the status are left for other
            // code.
            if (writeResult.Status.IsSuccessful)
            {
                SetValueWritten(true);
            }
            else
            {
                if (ParameterStatus != null)
                {
                    // Inner statuses are joined with newlines, and a read-access-denied status is
                    // replaced by the lock message; for example, two statuses A then B give
                    // "A\nB".
                    if (writeResult.Status.InnerStatuses.Any())
                    {
                        var errorReadingStatus = string.Empty;

                        using (var subStatus = writeResult.Status.InnerStatuses.GetEnumerator())
                        {
                            while (subStatus.MoveNext())
                            {
                                var currentInnerStatus = subStatus.Current;
                                if (currentInnerStatus.StatusData is InformationModelStatus
                                    && (InformationModelStatus)currentInnerStatus.StatusData == InformationModelStatus.L8E_USEReadAccessDenied)
                                {
                                    errorReadingStatus += ErrorMessages.LockAccessDeniedMessage;
                                }
                                else
                                {
                                    errorReadingStatus += $"{currentInnerStatus.StatusType} : {currentInnerStatus.StatusData}";
                                }

                                // Comparing against the last inner status prevents a trailing
                                // newline.
                                if (!ReferenceEquals(currentInnerStatus, writeResult.Status.InnerStatuses.Last()))
                                {
                                    errorReadingStatus += "\n";
                                }
                            }
                        }

                        // The balloon message and the error log with the full status are only
                        // produced when the joined text is not blank; the status is reverted
                        // regardless.
                        if (PopupBalloonInfoData != null && !string.IsNullOrWhiteSpace(errorReadingStatus))
                        {
                            PopupBalloonInfoData.BalloonMessage =
                                ErrorMessages.ParameterErrorWriting + "\n\n" + errorReadingStatus;

                            var logEntry = new ParameterLogEntry("Failed to write value", new List<string>() { BrowsePath },
                                TraceEventType.Error);
                            logEntry.ExtendedProperties.Add("Status", writeResult.Status);
                            Logger.Log(logEntry);
                        }
                    }

                    ParameterStatus.RevertState();
                }

                // These run on every failed write, even without a ParameterStatus.
                SetValueValidity(false);
                SetMarkedForBulkTransferInvalid(true);
            }

            // Bulk marking is updated after both success and failure, but only for bulk edits;
            // IsMarkedForBulkTransfer is dereferenced here without a null check.
            if (IsForBulkEdit && IsMarkedForBulkTransfer.Data != null)
            {
                UpdateBulkTransferMarking();
            }

            // All work is synchronous, so an already completed task is returned.
            return Task.CompletedTask;
        }
    }
}
