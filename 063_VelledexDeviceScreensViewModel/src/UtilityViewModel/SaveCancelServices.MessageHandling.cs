/*
 * Reports the outcome of save, cancel, sub-window and reset operations to the device-screen UI and
 * tracks whether an edit is in progress. Each Handle method takes a CancelSaveData result. On
 * failure it sends a pop-up to the screen host, passes any exception to ErrorHandler and keeps
 * editing enabled. It then walks the screen through the same status sequence: process status
 * Ready, a DeviceScreenNotReady message to the main view model, then screen status Ready. Receive
 * is the messenger entry point, and Dispose clears registered operations and unregisters from the
 * messenger.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using Velledex.DeviceModel.Core.Interfaces;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Common.Messages;
using Velledex.DeviceScreens.Common.ViewModels;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Bootstrapping;
using Velledex.DeviceUI.UidRenderer.Implementations;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Velledex.DeviceScreens.ViewModel.UtilityViewModel
{
    public partial class SaveCancelServices : DeviceScreenBaseViewModel, ISaveCancelServices
    {
        /// <summary>
        /// Every instance returns the same fixed name, from the same MessengerName type that the
        /// Send calls below use to address their recipients.
        /// </summary>
        public MessengerName MemberName => MessengerName.SaveCancelService;

        /// <summary>
        /// Backed by deviceMessenger. Several Send calls below do not check for null, so a
        /// messenger must be assigned before a failed result or a sub-window or reset completion is
        /// handled.
        /// </summary>
        public IDeviceMessenger Messenger
        {
            get => this.deviceMessenger;
            set => this.deviceMessenger = value;
        }

        /// <summary>
        /// Reads the flag without taking objectLock, even though UpdateEditStatus writes it under
        /// that lock.
        /// </summary>
        public bool IsEditInProgress => this.isEditInProgress;

        public bool HasAnySaveBeenMade => this.hasAnySaveBeenMade;

        #region Private Methods

        /// <summary>
        /// Completes a save. On success editing ends; on failure the user sees the per-item exit
        /// results and the screen stays in edit mode.
        /// </summary>
        private void HandleSaveOperation(CancelSaveData saveCancelData)
        {
            if (saveCancelData == null)
            {
                throw new ArgumentNullException("onCompletedData");
            }

            // OperationStatus is dereferenced before success is checked, so it must be non-null on
            // both paths. The 'as' cast gives null when StatusData holds any other type, and the
            // pop-up is then built with a null list.
            List<ExitEditModeResultWrapper> exitEditModeResults = saveCancelData.OperationStatus.StatusData as List<ExitEditModeResultWrapper>;

            if (saveCancelData.IsSuccessful)
            {
                UpdateEditStatus(false);
            }
            else
            {
                // SaveResultPopUpMessage carries exitEditModeResults and the sub-window content,
                // so the host can show which items failed.
                SaveResultPopUpMessage popUpMessage = new SaveResultPopUpMessage(exitEditModeResults)
                {
                    Button = PopUpMessageButton.OK,
                    MessageContent =
                        saveCancelData.ErrorMessage,
                    MessageTitle = DeviceScreenResource.DeviceScreen,
                    MessageDetails = saveCancelData.Exception?.ErrorDetails,
                    Severity = PopoUpMessageSeverity.Info,
                    DeviceScreenViewModel = saveCancelData.SubWindowContent
                };
                Messenger.Send(MessengerName.DeviceScreenHost, MessageType.PopUpMessage, popUpMessage);

                if (saveCancelData.Exception != null)
                {
                    ErrorHandler.HandleError(saveCancelData.Exception);
                }
                // Passing true keeps isEditInProgress set and the Save and Cancel buttons in their
                // editing state, so the pending changes are not dropped after a failed save.
                UpdateEditStatus(true);
            }

            Logger.Log(new LogEntry("SaveCancelServices.OnOperationCompleted - Set DeviceScreen Ready.",
                TraceEventType.Information));
            // The process status is set to Ready before the main view model is told, and the
            // screen status is set last. This order is the same in all four handlers.
            this.saveCancel.UpdateDeviceScreenStatus(DeviceScreenProcessStatusEnum.Ready);

            if (Messenger != null)
            {
                Messenger.Send(MessengerName.DeviceScreenMainViewModel, MessageType.DeviceScreenNotReady, null);
            }
            this.saveCancel.UpdateDeviceScreenStatus(DeviceScreenStatus.Ready);
        }

        /// <summary>
        /// Completes a cancel in the same way as a save, except that a failure shows a plain pop-up
        /// with no exit results and no view model.
        /// </summary>
        private void HandleCancelOperation(CancelSaveData saveCancelData)
        {
            if (saveCancelData == null)
            {
                throw new ArgumentNullException("onCompletedData");
            }

            if (saveCancelData.IsSuccessful)
            {
                UpdateEditStatus(false);
            }
            else
            {
                PopUpMessage popUpMessage = new PopUpMessage()
                {
                    Button = PopUpMessageButton.OK,
                    MessageContent = saveCancelData.ErrorMessage,
                    MessageTitle = DeviceScreenResource.DeviceScreen,
                    MessageDetails = saveCancelData.Exception?.ErrorDetails,
                    Severity = PopoUpMessageSeverity.Info,
                    DeviceScreenViewModel = null
                };
                Messenger.Send(MessengerName.DeviceScreenHost, MessageType.PopUpMessage, popUpMessage);

                if (saveCancelData.Exception != null)
                {
                    ErrorHandler.HandleError(saveCancelData.Exception);
                }
                UpdateEditStatus(true);
            }

            Logger.Log(new LogEntry("SaveCancelServices.OnOperationCompleted - Set DeviceScreen Ready.",
                TraceEventType.Information));
            this.saveCancel.UpdateDeviceScreenStatus(DeviceScreenProcessStatusEnum.Ready);

            if (this.Messenger != null)
            {
                this.Messenger.Send(MessengerName.DeviceScreenMainViewModel, MessageType.DeviceScreenNotReady, null);
            }
            this.saveCancel.UpdateDeviceScreenStatus(DeviceScreenStatus.Ready);
        }

        /// <summary>
        /// Completes an operation started from a sub-window. On success the sub-window content goes
        /// to the main view model, and the edit status is left as it was.
        /// </summary>
        private void HandleSubWindowOperation(CancelSaveData saveCancelData)
        {
            if (saveCancelData == null)
            {
                throw new ArgumentNullException("onCompletedData");
            }

            if (saveCancelData.IsSuccessful)
            {
                Messenger.Send(MessengerName.DeviceScreenMainViewModel, MessageType.SubWindowOperationCompleted, saveCancelData.SubWindowContent);
            }
            else
            {
                PopUpMessage popUpMessage;
                // Only a failed SaveChanges gets the result-list pop-up; every other operation
                // gets a plain pop-up. Both variants carry the sub-window content.
                if (saveCancelData.Operation == SaveCancelOperation.SaveChanges)
                {
                    popUpMessage = new SaveResultPopUpMessage(saveCancelData.OperationStatus.StatusData as List<ExitEditModeResultWrapper>)
                    {
                        Button = PopUpMessageButton.OK,
                        MessageContent = saveCancelData.ErrorMessage,
                        MessageTitle = DeviceScreenResource.DeviceScreen,
                        MessageDetails = saveCancelData.Exception?.ErrorDetails,
                        Severity = PopoUpMessageSeverity.Info,
                        DeviceScreenViewModel = saveCancelData.SubWindowContent
                    };
                }
                else
                {
                    popUpMessage = new PopUpMessage()
                    {
                        Button = PopUpMessageButton.OK,
                        MessageContent = saveCancelData.ErrorMessage,
                        MessageTitle = DeviceScreenResource.DeviceScreen,
                        MessageDetails = saveCancelData.Exception?.ErrorDetails,
                        Severity = PopoUpMessageSeverity.Info,
                        DeviceScreenViewModel = saveCancelData.SubWindowContent
                    };
                }
                Messenger.Send(MessengerName.DeviceScreenHost, MessageType.PopUpMessage, popUpMessage);

                if (saveCancelData.Exception != null)
                {
                    ErrorHandler.HandleError(saveCancelData.Exception);
                }
                UpdateEditStatus(true);
            }

            this.saveCancel.UpdateDeviceScreenStatus(DeviceScreenProcessStatusEnum.Ready);
            // Unlike the save and cancel handlers, this send has no null check on Messenger.
            Messenger.Send(MessengerName.DeviceScreenMainViewModel, MessageType.DeviceScreenNotReady, null);
            this.saveCancel.UpdateDeviceScreenStatus(DeviceScreenStatus.Ready);
        }

        /// <summary>
        /// Completes a reset. A successful reset does not touch the edit status; only a failure
        /// forces it back to true.
        /// </summary>
        private void HandleResetOperation(CancelSaveData saveCancelData)
        {
            if (saveCancelData == null)
            {
                throw new ArgumentNullException("onCompletedData");
            }

            if (!saveCancelData.IsSuccessful)
            {
                PopUpMessage popUpMessage = new PopUpMessage()
                {
                    Button = PopUpMessageButton.OK,
                    MessageContent = saveCancelData.ErrorMessage,
                    MessageTitle = DeviceScreenResource.DeviceScreen,
                    MessageDetails = saveCancelData.Exception?.ErrorDetails,
                    Severity = PopoUpMessageSeverity.Info,
                    DeviceScreenViewModel = null
                };
                Messenger.Send(MessengerName.DeviceScreenHost, MessageType.PopUpMessage, popUpMessage);

                if (saveCancelData.Exception != null)
                {
                    ErrorHandler.HandleError(saveCancelData.Exception);
                }
                this.UpdateEditStatus(true);
            }

            this.saveCancel.UpdateDeviceScreenStatus(DeviceScreenProcessStatusEnum.Ready);
            Messenger.Send(MessengerName.DeviceScreenMainViewModel, MessageType.DeviceScreenNotReady, null);
            this.saveCancel.UpdateDeviceScreenStatus(DeviceScreenStatus.Ready);
        }

        /// <summary>
        /// The single place where isEditInProgress changes. For example, UpdateEditStatus(false)
        /// clears the flag, logs "UpdateSaveAndCancelButton - False" and updates the buttons with
        /// false.
        /// </summary>
        private void UpdateEditStatus(bool isEditInProgress)
        {
            // Only the write is locked. The log call and the button update run outside the lock,
            // so two concurrent calls can update the buttons in a different order from the writes.
            lock (this.objectLock)
            {
                this.isEditInProgress = isEditInProgress;
            }

            Logger.Log(new LogEntry($"UpdateSaveAndCancelButton - {isEditInProgress.ToString()}"));
            this.saveCancel.UpdateSaveAndCancelButton(isEditInProgress);
        }
        #endregion
        #region Implementation of IObserver

        /// <summary>
        /// Entry point for messenger traffic. Only RaiseEditInProgress and SaveCancelInvocation are
        /// acted on. All other message types are logged and ignored.
        /// </summary>
        public void Receive(MessageType type, object message)
        {
            // Every message type is logged at Verbose level before it is filtered.
            Logger.Log(new LogEntry("SaveCancelService Receive: " + type.ToString(), TraceEventType.Verbose));

            switch (type)
            {
                case MessageType.RaiseEditInProgress:
                    // A null or non-bool payload is silently ignored; a boxed bool is unboxed and
                    // passed on as the new edit state.
                    if (!(message is bool))
                    {
                        break;
                    }
                    this.UpdateEditStatus((bool)message);
                    break;
                case MessageType.SaveCancelInvocation:
                    // Payloads that do not implement ISaveCancelData are dropped without any log
                    // entry.
                    if (message is ISaveCancelData)
                    {
                        ISaveCancelData saveCancelData = (ISaveCancelData)message;
                        // HandleServiceOperation receives the payload as ISaveCancelData.
                        HandleServiceOperation(saveCancelData);
                    }
                    break;
                default:
                    break;
            }
        }
        #endregion

        #region Implementaion of IDisposable

        protected override void Dispose(bool disposing)
        {
            // The disposed flag makes repeated Dispose calls no-ops, so the messenger is
            // unregistered at most once.
            if (this.disposed)
            {
                return;
            }
            if (disposing)
            {
                // Registered operations are cleared only on an explicit dispose, not when called
                // with disposing false.
                this.registeredOperations.Clear();

                // The handler unregisters from the messenger so it no longer receives RaiseEditInProgress
                // or SaveCancelInvocation messages after disposal.
                if (this.Messenger != null)
                {
                    this.Messenger.Unregister(this);
                }
            }
            // The flag is set and the base class is disposed on both paths, whatever the value of
            // disposing.
            this.disposed = true;
            base.Dispose(disposing);
        }
        #endregion
    }
}
