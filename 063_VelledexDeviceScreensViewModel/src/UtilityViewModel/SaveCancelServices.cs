using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Common.Messages;
using Velledex.DeviceScreens.Common.ViewModels;
using Velledex.DeviceScreens.Interfaces;
using Velledex.Utilities.Common;

namespace Velledex.DeviceScreens.ViewModel.UtilityViewModel
{
    /// <summary>
    /// Represents the save cancel service
    /// Encapsulates all the actions that tabs can request for to carry out a save operation which requires communication with the client
    /// Each action is internally handled by calling a set of service calls provided by the client
    /// </summary>
    #region NOTE
    /*
     * 1. SaveCancelServices class does not include anywhere tab subscribing to it. This was done in a different way where the tab does not subscribe to
     * the save cancel services. The save cancel services were abstracted to a granular level. Calling the manager class, handling the save,
     * writing the data are encapsulated into different methods and registered with the operation type as the key.
     * For any particular operation (ex. SaveAndSync), the method that handles it is fetched by querying the registered operations
     * and then calling the operation. This handles scenarios where different combinations of save and write needs to be done cleanly.
     */
    #endregion
    public partial class SaveCancelServices : DeviceScreenBaseViewModel, ISaveCancelServices, IDisposable, IMessengerMember
    {
        #region Fields
        private readonly object objectLock = new object();
        private readonly Dictionary<SaveCancelOperation, Func<ISaveCancelData, Task<Status>>> registeredOperations;
        private readonly ISaveCancelCallback saveCancel;
        private readonly IDeviceSelectionNotificationCallback deviceSelectionNotificationCallback;
        private bool showToUser;
        private bool requiresWriteToLocalCpm;
        private readonly IElectronicSignatureService electronicSignatureService;
        private readonly PrePostCommitActionsHandler prePostCommitActionsHandler;
        private IDeviceMessenger deviceMessenger;
        private bool deviceSelectionNotificationPopUpDisplayed;
        private bool isEditInProgress;
        private bool hasAnySaveBeenMade;
        private bool disposed;
        #endregion

        #region Constructor
        /// <summary>
        /// Instantiates a new instance of Save cancel service
        /// </summary>
        /// <param name="logger">ILogger</param>
        /// <param name="errorHandler">IDeviceScreenErrorHandler</param>
        /// <param name="messenger">IDeviceMessenger</param>
        /// <param name="saveCancelCallback">Save cancel callback</param>
        /// <param name="deviceSelectionNotificationCallback"> DeviceSelectionNotificationCallback </param>
        /// <exception cref="System.ArgumentNullException">messenger</exception>
        /// <exception cref="System.ArgumentNullException">saveCancelCallback</exception>
        public SaveCancelServices(ILogger logger, IDeviceScreenErrorHandler errorHandler, IDeviceMessenger messenger,
                                  ISaveCancelCallback saveCancelCallback, IDeviceSelectionNotificationCallback deviceSelectionNotificationCallback, IElectronicSignatureService electronicSignatureService)
            : base(logger, errorHandler)
        {
            // Only the messenger and the save cancel callback are checked here. The notification
            // callback may be null and is tested before use. The electronic signature service is
            // used in CanProceedWithSave without a check.
            if (messenger == null)
            {
                throw new ArgumentNullException("messenger");
            }
            if (saveCancelCallback == null)
            {
                throw new ArgumentNullException("saveCancelCallback");
            }

            this.deviceSelectionNotificationPopUpDisplayed = false;
            // Registration with the messenger happens before the remaining fields are assigned.
            messenger.Register(this);
            this.deviceMessenger = messenger;

            /*
             * saving calls are available in all co-ordinators. 
             * Each of the methods below constructs an appropriate tasks and calls the SaveCancelCallback class. 
             * This ensures that proper granular implementation is adapted which in turn construct a save operation which can be used by the individual co-ordinators, as needed.
             */
            this.saveCancel = saveCancelCallback;
            this.deviceSelectionNotificationCallback = deviceSelectionNotificationCallback;
            this.registeredOperations = new Dictionary<SaveCancelOperation, Func<ISaveCancelData, Task<Status>>>();
            this.electronicSignatureService = electronicSignatureService;
            // Gets its own handler built from the same logger and messenger.
            this.prePostCommitActionsHandler = new PrePostCommitActionsHandler(logger, messenger);
            // Must run after the dictionary is created above. Each entry is a delegate bound to
            // this instance.
            RegisterSaveCancelOperations();
        }
        #endregion

        #region ISaveCancelServices interface implementation

        /// <summary>
        /// Activates and processes a given operation given a ISaveCancelData
        /// </summary>
        /// <param name="saveCancelData">Source of data to be handled</param>
        /// <returns>Task returning a status</returns>
        public async Task<Status> HandleServiceOperation(ISaveCancelData saveCancelData)
        {
            /*
             * save cancel data is used by operating methods to process as needed
             */
            return await registeredOperations[saveCancelData.Operation](saveCancelData);
        }
        /// <summary>
        /// Returns false only when the device selection notification pop-up is shown, the tag has
        /// changed and the device pop-up returns false. Every other case, including no notification
        /// callback or an unchanged tag, returns true.
        /// </summary>
        public async Task<bool> CanProceedWithSelectionChangeSaveOperation(ISaveCancelData saveCancelData)
        {
            bool isDevicePopUpDisplayed = false;
            // Resets the field on every call, so a value from an earlier request never carries
            // over when the callback below is null.
            this.deviceSelectionNotificationPopUpDisplayed = false;
                // A null data object or a missing node handler is reported as "cannot proceed"
                // rather than thrown.
                if(saveCancelData == null || saveCancelData.EditableNodeModelHandler == null)
                {
                    return false;
                }
                // The notification callback is optional. Without it the pop-up counts as not
                // displayed, and the final check cannot refuse.
                if(deviceSelectionNotificationCallback != null)
                { 
                  deviceSelectionNotificationPopUpDisplayed = await deviceSelectionNotificationCallback.IsDeviceSelectionPopUpDisplayed();
                }
                if(saveCancelData.IsTagChanged && deviceSelectionNotificationCallback != null)
                {
                  // ConfigureAwait(false) means the rest of this method may run off the calling
                  // thread. The code after it only reads locals and fields and shows no UI.
                  isDevicePopUpDisplayed = await deviceSelectionNotificationCallback.ShowDevicePopup().ConfigureAwait(false);
                }

                // All three conditions must hold to refuse. For example, tag changed, notification
                // shown and device pop-up false gives false, while notification not shown gives
                // true.
                if (deviceSelectionNotificationPopUpDisplayed && saveCancelData.IsTagChanged && !isDevicePopUpDisplayed)
                {
                  return false;
                }
                return true;
        }

        #endregion

        #region Private methods
        /// <summary>
        /// Determines if a save can proceed.
        /// Asks for the electronic signature when it is required and asks the user to confirm the save
        /// </summary>
        /// <param name="saveCancelData">ISaveCancelData</param>
        /// <returns>Proceed status</returns>
        private bool CanProceedWithSave(ISaveCancelData saveCancelData)
        {
            if (saveCancelData == null)
            {
                throw new ArgumentNullException("saveCancelData");
            }
            bool canProceed = true;
            ElectronicSignaturePopUpMessage popUpResult = null;
            bool isESignatureRequired = electronicSignatureService.ShouldDisplayESignature();

            if (isESignatureRequired)
            {
                popUpResult = new ElectronicSignaturePopUpMessage()
                    {
                        Button = PopUpMessageButton.Close,
                        MessageContent = electronicSignatureService.ESignatureMessage,
                        MessageTitle = DeviceScreenResource.ElectronicSignature,
                        Severity = PopoUpMessageSeverity.Warning,
                        DeviceScreenViewModel = saveCancelData.SubWindowContent
                    };
                // Result is read right after Send, so the reply must be written into this same
                // message object before Send returns. Otherwise the check sees no answer and the
                // save goes ahead.
                Messenger.Send(MessengerName.DeviceScreenHost, MessageType.PopUpMessage, popUpResult);
                // Only an explicit No stops the save. Any other result, including Close, continues
                // to the confirmation step.
                if (popUpResult.Result == UserInteractionResult.No)
                {
                    return false;
                }
            }

            // for critical or loop we need to inform user
            IEditableNodeModelHandler editableNodeModelHandler = saveCancelData.EditableNodeModelHandler;
            // Short-circuits, so a null handler counts as having no critical or loop warnings.
            bool anyModifiedCriticalOrLoopWarning = editableNodeModelHandler != null && editableNodeModelHandler.AnyModifiedCriticalOrLoopWarning();

            SaveConfirmationPopUpMessage resultData = null;
            // The stronger warning with details is shown only for nodes whose view data comes from
            // the device. Other sources always get the plain confirmation.
            if (editableNodeModelHandler != null && editableNodeModelHandler.NodeDetails != null &&
                editableNodeModelHandler.NodeDetails.NodeViewDataSource == ViewDataSource.Online && anyModifiedCriticalOrLoopWarning)
            {
                resultData = new SaveConfirmationPopUpMessage
                {
                    Button = PopUpMessageButton.YesNo,
                    MessageContent = DeviceScreenResource.SavingCriticalOrLoopWarningVariable,
                    MessageDetails = DeviceScreenResource.SavingCriticalOrLoopWarningVariableDetails,
                    MessageTitle = DeviceScreenResource.DeviceScreen,
                    Severity = PopoUpMessageSeverity.Warning,
                    DeviceScreenViewModel = saveCancelData.SubWindowContent
                };
            }
            else
            {
                resultData = new SaveConfirmationPopUpMessage
                {
                    Button = PopUpMessageButton.YesNo,
                    MessageContent = DeviceScreenResource.ConfirmConfigurationChange,
                    MessageDetails = null,
                    MessageTitle = DeviceScreenResource.DeviceScreen,
                    Severity = PopoUpMessageSeverity.Question,
                    DeviceScreenViewModel = saveCancelData.SubWindowContent
                };
            }

            this.Messenger.Send(MessengerName.DeviceScreenHost, MessageType.PopUpMessage, resultData);

            // As with the signature pop-up, only No refuses the save.
            if (resultData.Result == UserInteractionResult.No)
            {
                canProceed = false;
            }
            // The service reason is copied even when the user declines, so callers see the
            // selection in both cases.
            saveCancelData.ServiceReason = resultData.SelectedServiceReason;
            return canProceed;
        }
        #endregion

        #region Register operations

        /// <summary>
        /// Registers and add to a registered operations dictionary
        /// This provides flexible means to access data from SaveCancelData and handle using different methods
        /// </summary>
        private void RegisterSaveCancelOperations()
        {
            // Clear first, because Dictionary.Add throws ArgumentException on a duplicate key.
            // This way a repeated call rebuilds the table instead of failing.
            this.registeredOperations.Clear();

            // Each operation maps to exactly one handler. An operation missing from this list
            // makes HandleServiceOperation throw KeyNotFoundException from the dictionary indexer.
            this.registeredOperations.Add(SaveCancelOperation.SaveChanges, this.SaveChangesHandler);
            this.registeredOperations.Add(SaveCancelOperation.CancelChanges, this.CancelChangesHandler);
            this.registeredOperations.Add(SaveCancelOperation.SubWindowClosingSaveChanges, this.SaveChangesHandler);
            this.registeredOperations.Add(SaveCancelOperation.SubWindowClosingCancelChanges, this.CancelChangesHandler);
            this.registeredOperations.Add(SaveCancelOperation.DeviceScreenClosingSaveChanges, this.SaveChangesHandler);
            this.registeredOperations.Add(SaveCancelOperation.DeviceScreenClosingCancelChanges, this.CancelChangesHandler);
            this.registeredOperations.Add(SaveCancelOperation.AbortAndUnlock, this.AbortAndUnlockHandler);
            this.registeredOperations.Add(SaveCancelOperation.AbortUnlockAndClose, this.AbortAndUnlockHandler);
            this.registeredOperations.Add(SaveCancelOperation.OnSelectionSaveChange, this.SaveChangesHandler);
            this.registeredOperations.Add(SaveCancelOperation.OnSelectionCancelChange, this.CancelChangesHandler);
            this.registeredOperations.Add(SaveCancelOperation.SaveAndUnlock, this.SaveAndUnlockHandler);
            this.registeredOperations.Add(SaveCancelOperation.SaveTransferConfig, this.SaveChangesHandler);
        }
        #endregion
        #region Error Popups
        void DisplayErrorPopup(String message)
        {
            // Unlike the save pop-ups, no DeviceScreenViewModel is set on this message, and Ok is
            // the only button.
            IPopUpMessage errorPopupMessage = new PopUpMessage
            {
                Button = PopUpMessageButton.OK,
                MessageContent = message,
                MessageTitle = DeviceScreenResource.DeviceAccessTitle,
                Severity = PopoUpMessageSeverity.Error
            };

            this.Messenger.Send(MessengerName.DeviceScreenHost, MessageType.PopUpMessage, errorPopupMessage);
        }
        #endregion
    }
}
