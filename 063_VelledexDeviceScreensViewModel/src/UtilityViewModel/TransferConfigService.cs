/*
 * Decides whether a configuration download or upload for the current node may go ahead, asking the
 * user through pop-up messages sent to the device screen manager. Each check reads the message's
 * Result right after Send, so it relies on the receiver filling Result before Send returns.
 * CanTransfer runs the checks in order: device lock, pending edits, write permission, and, for
 * downloads only, the electronic signature and a final confirmation. Resolving pending edits can
 * save or discard them through the pending changes handler before the permission check runs.
 */
using System;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Common.Messages;
using Velledex.DeviceScreens.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.Utilities.Common;

namespace Velledex.DeviceScreens.ViewModel.UtilityViewModel
{
    public class TransferConfigService : ITransferConfigService
    {
        /// <summary>
        /// Every dependency below is set once in the constructor and never replaced.
        /// </summary>
        private ILogger _logger;
        private IDeviceScreenErrorHandler _errorHandler;
        private IDeviceMessenger _messenger;
        private IElectronicSignatureService _electronicSignatureService;
        private IDeviceAccessServices _deviceAccessServices;
        private INodeModelHandler _nodeModelHandler;
        private IPendingChangesHandler _pendingChangesHandler;

        public TransferConfigService(ILogger logger, IDeviceScreenErrorHandler errorHandler, IDeviceMessenger messenger, IElectronicSignatureService electronicSignatureService, IDeviceAccessServices deviceAccessServices, INodeModelHandler nodeModelHandler,
            IPendingChangesHandler pendingChangesHandler)
        {
            // Each dependency is required; a null one throws ArgumentNullException with the
            // parameter's name.
            if (logger == null) throw new ArgumentNullException("logger");
            if (errorHandler == null) throw new ArgumentNullException("errorHandler");
            if (messenger == null) throw new ArgumentNullException("messenger");
            if (electronicSignatureService == null) throw new ArgumentNullException("electronicSignatureService");
            if (deviceAccessServices == null) throw new ArgumentNullException("deviceAccessServices");
            if (nodeModelHandler == null) throw new ArgumentNullException("nodeModelHandler");
            if (pendingChangesHandler == null) throw new ArgumentNullException("pendingChangesHandler");

            _logger = logger;
            _errorHandler = errorHandler;
            _messenger = messenger;
            _electronicSignatureService = electronicSignatureService;
            _deviceAccessServices = deviceAccessServices;
            _nodeModelHandler = nodeModelHandler;
            _pendingChangesHandler = pendingChangesHandler;
        }

        /// <summary>
        /// Returns true only if every check for the given transfer type passes; any type other than
        /// Download follows the Upload path.
        /// </summary>
        public bool CanTransfer(TransferType transferType)
        {
            bool success = true;
            switch (transferType)
            {
                case TransferType.Download:
                    {
                        // Permission is queried for the current node's system id, and the result
                        // drives both the lock check and the general write check below.
                        IDevicePermissionResult permission = _deviceAccessServices.CanWriteOnDevice(_nodeModelHandler.NodeDetails.NodeSystemId, ViewDataSource.BuiltIn);

                        // A locked device is handled first and returns false before any
                        // pending-changes prompt is shown.
                        if (permission.Permission == DevicePermission.HasNoPermission && permission.Reason == DevicePermissionReason.IsLocked)
                        {
                            DeviceAccessDeniedMessage();
                            return false;
                        }

                        // Pending edits are resolved before the general permission check. A user
                        // without write permission still sees the save prompt, and any save or
                        // discard it triggers still runs before the denial message.
                        if (_pendingChangesHandler.ContainsPendingChanges())
                        {
                            success = CheckPendingChanges();
                        }

                        if (permission.Permission != DevicePermission.HasPermission)
                        {
                            PermissionDeniedMessage();
                            return false;
                        }

                        // If resolving pending changes returned false, the signature and
                        // confirmation dialogs are skipped and false is returned.
                        if (success)
                        {
                            success = CheckSaveRequested();
                            if (success)
                            {
                                success = ShowDownloadConfirmationMessage();
                            }
                        }
                        return success;
                    }
                case TransferType.Upload:
                // Upload and any unlisted type run the same lock, pending-changes and permission
                // checks as Download, with no signature or confirmation step.
                default:
                    {
                        IDevicePermissionResult permission = _deviceAccessServices.CanWriteOnDevice(_nodeModelHandler.NodeDetails.NodeSystemId, ViewDataSource.BuiltIn);

                        if (permission.Permission == DevicePermission.HasNoPermission && permission.Reason == DevicePermissionReason.IsLocked)
                        {
                            DeviceAccessDeniedMessage();
                            return false;
                        }

                        if (_pendingChangesHandler.ContainsPendingChanges())
                        {
                            success = CheckPendingChanges();
                        }

                        if (permission.Permission != DevicePermission.HasPermission)
                        {
                            PermissionDeniedMessage();
                            return false;
                        }
                        return success;
                    }
            }
        }

        /// <summary>
        /// Returns false only when a signature pop-up was shown and the user cancelled it; when no
        /// signature is required, it returns true.
        /// </summary>
        private bool CheckSaveRequested()
        {
            ElectronicSignaturePopUpMessage electronicSignaturePopUpMessage = null;
            var success = true;
            if(_electronicSignatureService.ShouldDisplayESignature())
            {
                electronicSignaturePopUpMessage = new ElectronicSignaturePopUpMessage
                {
                    Button = PopUpMessageButton.Custom,
                    MessageContent = _electronicSignatureService.ESignatureMessage,
                    MessageTitle = DeviceScreenResource.ElectronicSignature,
                    Severity = PopoUpMessageSeverity.Info,
                    DeviceScreenViewModel = null
                };
                _messenger.Send(MessengerName.DeviceScreenManager, MessageType.ShowWindow, electronicSignaturePopUpMessage);
            }

             // A null message means no signature was asked for, so the transfer may continue.
             if (electronicSignaturePopUpMessage == null || !(electronicSignaturePopUpMessage.Result == UserInteractionResult.Cancel))
            {
                success = true;
            }
            else
            {
                success = false;
            }
            return success;
        }

        private bool ShowDownloadConfirmationMessage()
        {
            PopUpMessage saveCancelPopUpMessage = new SaveConfirmationPopUpMessage()
            {
                Button = PopUpMessageButton.OKCancel,
                MessageContent = DeviceScreenResource.SavingCriticalOrLoopWarningVariable,
                MessageDetails = DeviceScreenResource.SavingCriticalOrLoopWarningVariableDetails,
                MessageTitle = DeviceScreenResource.DeviceScreen,
                Severity = PopoUpMessageSeverity.Info,
                DeviceScreenViewModel = null
            };
            _messenger.Send(MessengerName.DeviceScreenManager, MessageType.ShowWindow, saveCancelPopUpMessage);
            // Any result other than Cancel counts as consent, including a Result the receiver left
            // unset.
            return saveCancelPopUpMessage.Result != UserInteractionResult.Cancel;
        }

        private void DeviceAccessDeniedMessage()
        {
            PopUpMessage popUpMessage = new PopUpMessage
            {
                Button = PopUpMessageButton.OK,
                MessageContent = DeviceScreenResource.SisDeviceLock,
                MessageTitle = DeviceScreenResource.DeviceAccessTitle,
                Severity = PopoUpMessageSeverity.Info,
                DeviceScreenViewModel = null
            };
            _messenger.Send(MessengerName.DeviceScreenManager, MessageType.ShowWindow, popUpMessage);
        }

        private void PermissionDeniedMessage()
        {
            PopUpMessage popUpMessage = new PopUpMessage
            {
                Button = PopUpMessageButton.OK,
                MessageContent = DeviceScreenResource.UserHasNoWritePermission,
                MessageTitle = DeviceScreenResource.DeviceAccessTitle,
                Severity = PopoUpMessageSeverity.Warning,
                DeviceScreenViewModel = null
            };
            _messenger.Send(MessengerName.DeviceScreenManager, MessageType.ShowWindow, popUpMessage);
        }

        /// <summary>
        /// Asks what to do with pending edits. No blocks the transfer and leaves the edits
        /// untouched, Cancel discards them and allows it, and any other answer opens a save dialog.
        /// </summary>
        private bool CheckPendingChanges()
        {
            var success = true;
            // The as-cast yields null when the node handler is not editable; that value is passed
            // unchanged to the data objects below.
            IEditableNodeModelHandler editableHandler = _nodeModelHandler as IEditableNodeModelHandler;
            PromptMessage message = new PromptMessage()
            {
                Button = PopUpMessageButton.YesNoCancel,
                MessageContent = DeviceScreenResource.ConfirmMessage,
                MessageTitle = DeviceScreenResource.DeviceScreen,
                Severity = PopoUpMessageSeverity.Question,
                DeviceScreenViewModel = null
            };
            _messenger.Send(MessengerName.DeviceScreenManager, MessageType.ShowWindow, message);  //Cancel option will take care of discard pending changes as well.

            if (message.Result == UserInteractionResult.No)
            {
                success = false;
            }
            else if (message.Result == UserInteractionResult.Cancel)
            {
                CancelChangesData cancelChangesData = new CancelChangesData(editableHandler);
                // Discarding counts as success, so the transfer continues without the unsaved
                // edits.
                _pendingChangesHandler.DiscardPendingChangesForTransfer(cancelChangesData);
                success = true;
            }
            else
            {
                SaveTransferConfigData saveConfigData = new SaveTransferConfigData(editableHandler);
                // The save dialog shows the sub-window content taken from the save data, which is
                // where the user picks a service reason.
                SaveConfirmationPopUpMessage saveCancelPopUpMessage = new SaveConfirmationPopUpMessage()
                {
                    Button = PopUpMessageButton.OKCancel,
                    MessageContent = DeviceScreenResource.ConfirmConfigurationChange,
                    MessageDetails = null,
                    MessageTitle = DeviceScreenResource.DeviceScreen,
                    Severity = PopoUpMessageSeverity.Question,
                    DeviceScreenViewModel = saveConfigData.SubWindowContent
                };
                _messenger.Send(MessengerName.DeviceScreenManager, MessageType.ShowWindow, saveCancelPopUpMessage);

                // Cancelling the save dialog blocks the transfer. Nothing has been saved or
                // discarded at this point, so the edits stay pending.
                if (saveCancelPopUpMessage.Result == UserInteractionResult.Cancel)
                {
                    success = false;
                }
                else
                {
                    // The reason chosen in the dialog must be copied onto the save data before the
                    // save call so that it is passed on with it.
                    saveConfigData.ServiceReason = saveCancelPopUpMessage.SelectedServiceReason;
                    _pendingChangesHandler.SavePendingChangesForTransfer(saveConfigData);
                    success = true;
                }
            }
            return success;
        }
    }
}
