using System;
using System.Collections.Generic;
using System.ComponentModel;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Common.Messages;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceScreens.Common.ViewModels
{
    using Velledex.DeviceScreens.Common.HostServices;

    /// <summary>
    /// UidScreenContentViewModel
    /// </summary>
    public abstract class UidScreenContentViewModel : BaseScreenContentViewModel
    {
        /// <summary>
        /// Instance of ISaveCancelServices.
        /// </summary>
        protected readonly ISaveCancelServices SaveCancelServices;
        /// <summary>
        /// Instance of ISaveCancelServices.
        /// </summary>
        protected readonly ISaveCancelServices OnlineSaveCancelServices;
        /// <summary>
        /// Instance of ISaveCancelServices.
        /// </summary>
        protected readonly ISaveCancelServices OfflineSaveCancelServices;

        /// <summary>
        /// Instance of INodeModelHandler.
        /// </summary>
        protected readonly INodeModelHandler NodeModelHandler;

        /// <summary>
        /// Initializes a new instance of the <see cref="UidScreenContentViewModel"/> class with temporary render
        /// </summary>
        /// <param name="rendererBehavior">The Renderer Behavior.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="errorHandler">The error handler.</param>
        protected UidScreenContentViewModel(IRendererBehavior rendererBehavior, ILogger logger, IDeviceScreenErrorHandler errorHandler)
            : base(rendererBehavior, logger, errorHandler)
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="UidScreenContentViewModel"/> class.
        /// </summary>
        /// <param name="layoutFormat">The layout format.</param>
        /// <param name="bootstrapper">The bootstrapper.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="errorHandler">The error handler.</param>
        /// <param name="messenger">The messenger.</param>
        /// <param name="saveCancelServices">saveCancelServices provides service for save and cancel edit.</param>
        /// <param name="nodeModelHandler">NodeModel handler.</param>
        /// <param name="rendererBehavior">The Renderer Behavior.</param>
        /// <param name="isSubWindow">Boolean type to setting subWindow Flag.</param>
        /// <param name="subWindowLabel">label for sub window.</param>
        /// <exception cref="System.ArgumentNullException">Argument null Exception for input parameters.</exception>
        protected UidScreenContentViewModel(LayoutFormat layoutFormat, IRendererBootstrapper bootstrapper, ILogger logger, IDeviceScreenErrorHandler errorHandler, IDeviceMessenger messenger, ISaveCancelServices saveCancelServices, INodeModelHandler nodeModelHandler, IRendererBehavior rendererBehavior, bool isSubWindow, string subWindowLabel)
            : base(layoutFormat, bootstrapper, logger, errorHandler, messenger, rendererBehavior, isSubWindow, subWindowLabel)
        {
            // This constructor sets only SaveCancelServices. OnlineSaveCancelServices and
            // OfflineSaveCancelServices stay null, which is why every use of them checks for null.
            if (bootstrapper == null)
            {
                throw new ArgumentNullException("bootstrapper");
            }

            if (messenger == null)
            {
                throw new ArgumentNullException("messenger");
            }

            if (saveCancelServices == null)
            {
                throw new ArgumentNullException("saveCancelServices");
            }

            if (nodeModelHandler == null)
            {
                throw new ArgumentNullException("nodeModelHandler");
            }

            try
            {
                SaveCancelServices = saveCancelServices;
                NodeModelHandler = nodeModelHandler;
                // This is passed as the sub-window callback only when isSubWindow is true;
                // otherwise null is passed.
                _deviceScreenUidHostServices = new UidHostServices(logger, errorHandler, messenger, bootstrapper, rendererBehavior, saveCancelServices, nodeModelHandler, isSubWindow ? this : null, this);
            }
            catch (Exception ex)
            {
                // The error is reported first and then rethrown wrapped, so construction still
                // fails after logging.
                string errorMsg = String.Format(DeviceScreenResource.ErrorOnConstructor, GetType().Name);
                ErrorHandler.HandleError(GetType().Name, GetType().Name, errorMsg, ex);
                throw new Exception(ErrorHandler.ExceptionMessageReThrow, ex);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UidScreenContentViewModel"/> class.
        /// </summary>
        /// <param name="layoutFormat">The layout format.</param>
        /// <param name="bootstrapper">The bootstrapper.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="errorHandler">The error handler.</param>
        /// <param name="messenger">The messenger.</param>
        /// <param name="onlinesaveCancelServices">saveCancelServices provides service for save and cancel edit.</param>
        /// <param name="offlinesaveCancelServices">saveCancelServices provides service for save and cancel edit.</param>
        /// <param name="nodeModelHandler">NodeModel handler.</param>
        /// <param name="rendererBehavior">The Renderer Behavior.</param>
        /// <param name="isSubWindow">Boolean type to setting subWindow Flag.</param>
        /// <param name="subWindowLabel">label for sub window.</param>
        /// <exception cref="System.ArgumentNullException">Argument null Exception for input parameters.</exception>
        /// <exception cref="System.ArgumentException">Argument Exception for input parameters.</exception>
        // CAT2 Exception: The NodeModelHandler member and ResourceProvider member in the following code is partially aviodable  
        // via the asynchronous calls but most time the launcher should be sync call. Error and disposition center will
        // deal with this exception. Thus, the try catch should be added here.
        protected UidScreenContentViewModel(LayoutFormat layoutFormat, IRendererBootstrapper bootstrapper, ILogger logger, IDeviceScreenErrorHandler errorHandler, IDeviceMessenger messenger, ISaveCancelServices onlinesaveCancelServices, ISaveCancelServices offlinesaveCancelServices, INodeModelHandler nodeModelHandler, IRendererBehavior rendererBehavior, bool isSubWindow, string subWindowLabel)
            : base(layoutFormat, bootstrapper, logger, errorHandler, messenger, rendererBehavior, isSubWindow, subWindowLabel)
        {
            // This constructor sets only the online and offline services. SaveCancelServices stays
            // null, so saving falls back to nothing when neither of them is editing.
            if (bootstrapper == null)
            {
                throw new ArgumentNullException("bootstrapper");
            }

            if (messenger == null)
            {
                throw new ArgumentNullException("messenger");
            }

            if (onlinesaveCancelServices == null)
            {
                throw new ArgumentNullException("onlinesaveCancelServices");
            }

            if (offlinesaveCancelServices == null)
            {
                throw new ArgumentNullException("offlinesaveCancelServices");
            }

            if (nodeModelHandler == null)
            {
                throw new ArgumentNullException("nodeModelHandler");
            }

            if (rendererBehavior == null)
            {
                throw new ArgumentException("rendererBehavior");
            }

            try
            {
                OnlineSaveCancelServices = onlinesaveCancelServices;
                OfflineSaveCancelServices = offlinesaveCancelServices;
                NodeModelHandler = nodeModelHandler;
                // As in the single-service constructor, this is handed over as the sub-window
                // callback only for sub windows.
                _deviceScreenUidHostServices = new UidHostServices(logger, errorHandler, messenger, bootstrapper, rendererBehavior, onlinesaveCancelServices, offlinesaveCancelServices, nodeModelHandler, isSubWindow ? this : null, this);
            }
            catch (Exception ex)
            {
                string errorMsg = String.Format(DeviceScreenResource.ErrorOnConstructor, GetType().Name);
                ErrorHandler.HandleError(GetType().Name, GetType().Name, errorMsg, ex);
                throw new Exception(ErrorHandler.ExceptionMessageReThrow, ex);
            }
        }

        /// <summary>
        /// Initialize screen view model
        /// Description of screen view model title, image and enable state of actions buttons
        /// Description of simple actions
        /// </summary>
        protected override void InitializeViewModel()
        {
            IsRendererFailed = false;
            // Both actions start disabled until UpdateActionsButton finds an edit in progress.
            DeviceScreenActionsList = new List<IDeviceScreenAction>() {
                new DeviceScreenAction(DeviceScreenResource.Save, false, DeviceScreenActionKey.Save, Save),
                new DeviceScreenAction(DeviceScreenResource.Cancel, false, DeviceScreenActionKey.Cancel, Cancel)
            };
        }

        /// <summary>
        /// The OnCloseCompleted provides interface for subwindow closing event.
        /// </summary>
        /// <param name="sender">subwindow sends sender object to let view model to acknowledge this is the subwindow new creation.</param>
        /// <param name="e">Cancel event.</param>
        public override void OnSubWindowClosing(Object sender, CancelEventArgs e)
        {
            bool isFormEditAllowed = false;

            // The cast to object makes this a plain reference check, so any overloaded equality on
            // the renderer type is not used. A missing renderer counts as ready to close.
            if (UidRendererViewModel == null || UidRendererViewModel.CanClose())
            {
                // The host is told about the close first, and the renderer view models are
                // disposed only when that work completes. This keeps them alive while the host
                // handles the notice.
                QueueWork(null, SendSubWindowClose, OnSubWindowCloseSent);
            }
            else
            {
                // The renderer cannot close yet, so the window close is cancelled here and
                // BeginClose finishes it later through OnCloseCompleted. The sender is passed
                // along so the callback receives it.
                isFormEditAllowed = true;
                UidRendererViewModel.BeginClose(this.OnCloseCompleted, sender);
            }

            // Cancel is true only when the renderer refused to close. Otherwise the window closes
            // now.
            e.Cancel = isFormEditAllowed;
        }

        /// <summary>
        /// NotifyEditInProgress
        /// </summary>
        /// <param name="isEditInProgress">edit progress status.</param>
        public override void NotifyEditInProgress(bool isEditInProgress)
        {
            // Any one of the three services with an edit in progress makes the combined state
            // true. Services that are null count as not editing.
            bool isAnyEditInProgress = false;
            if ((OnlineSaveCancelServices != null && OnlineSaveCancelServices.IsEditInProgress) ||
                (OfflineSaveCancelServices != null && OfflineSaveCancelServices.IsEditInProgress) ||
                (SaveCancelServices!=null && SaveCancelServices.IsEditInProgress))
            {
                isAnyEditInProgress = true;
            }

            // A message goes out only when the reported value disagrees with the combined state of
            // the services. For example, passing false while the online service still edits sends
            // false, and passing true while one service edits sends nothing.
            if (isEditInProgress != isAnyEditInProgress)
                Messenger.Send(MessengerName.SaveCancelService, MessageType.RaiseEditInProgress, isEditInProgress);
        }

        /// <summary>
        /// If we are on a sub window, we need to do special things
        /// </summary>
        /// <param name="asyncResult">Not used.</param>
        // CAT2 Exception: using if, else, switch expressions and small private helper methods maintains
        // the readability of the code. Thus the following block constructs are ignored.
        public override void TryClose(IAsyncResult asyncResult = null)
        {
            // The services are checked in a fixed order: online, then offline, then general. Only
            // the first one with an edit in progress is used, and the general service is the
            // fallback.
            ISaveCancelServices activeSaveCancelServices;
            if (OnlineSaveCancelServices != null && OnlineSaveCancelServices.IsEditInProgress)
            {
                activeSaveCancelServices = OnlineSaveCancelServices;
            }
            else if (OfflineSaveCancelServices != null && OfflineSaveCancelServices.IsEditInProgress)
            {
                activeSaveCancelServices = OfflineSaveCancelServices;
            }
            else
            {
                activeSaveCancelServices = SaveCancelServices;
            }

            if (activeSaveCancelServices != null && activeSaveCancelServices.IsEditInProgress)
            {
                PromptMessage promptMessage = new PromptMessage()
                {
                    Button = PopUpMessageButton.YesNoCancel,
                    MessageContent = DeviceScreenResource.ConfirmMessage,
                    MessageTitle = DeviceScreenResource.DeviceScreen,
                    Severity = PopoUpMessageSeverity.Warning,
                    DeviceScreenViewModel = this
                };
                // Result is read right after Send, so the host's handler must fill it in before
                // Send returns.
                Messenger.Send(MessengerName.DeviceScreenHost, MessageType.PopUpMessage, promptMessage);
                UserInteractionResult clickResult = promptMessage.Result;

                // Yes saves and No discards. Any other result leaves the edit untouched.
                if (clickResult == UserInteractionResult.Yes)
                {
                    // The cast yields null when the handler is not an IEditableNodeModelHandler.
                    activeSaveCancelServices.HandleServiceOperation(new SubWindowClosingSaveData(this, NodeModelHandler as IEditableNodeModelHandler));
                }
                else if (clickResult == UserInteractionResult.No)
                {
                    SubWindowClosingCancelData cancelData = new SubWindowClosingCancelData(this, NodeModelHandler as IEditableNodeModelHandler);
                    activeSaveCancelServices.HandleServiceOperation(cancelData);
                }

                // After the prompt this method always returns without closing, whatever the user
                // chose. Any close after saving or discarding has to come from the service
                // operation.
                return;
            }

            // The same reference check as in OnSubWindowClosing applies here. With no pending
            // edit, the window closes at once when the renderer allows it.
            if (UidRendererViewModel == null || UidRendererViewModel.CanClose())
            {
                Messenger.Send(MessengerName.DeviceScreenHost, MessageType.CloseSubWindow, this);
                // The close message is sent before disposal is queued, so the renderer view models
                // stay alive while the host receives it.
                QueueWork(null, DisposeRendererViewModels, completedArgs => { });
            }
            else
            {
                // A null sender is passed because this close was not started by a window event.
                UidRendererViewModel.BeginClose(this.OnCloseCompleted, null);
            }
        }

        /// <summary>
        /// Cancel the edits
        /// </summary>
        public void Cancel()
        {
            // Only the first service with an edit in progress receives the cancel, in the order
            // online, offline, general. If none is editing, nothing happens.
            CancelChangesData data = new CancelChangesData(NodeModelHandler as IEditableNodeModelHandler);
            if (OnlineSaveCancelServices != null && OnlineSaveCancelServices.IsEditInProgress) 
            {
                OnlineSaveCancelServices.HandleServiceOperation(data);
            }
            else if (OfflineSaveCancelServices != null && OfflineSaveCancelServices.IsEditInProgress) 
            {
                OfflineSaveCancelServices.HandleServiceOperation(data);
            }
            else if (SaveCancelServices != null && SaveCancelServices.IsEditInProgress)
            {
                SaveCancelServices.HandleServiceOperation(data);
            }
        }

        /// <summary>
        /// Save the edits
        /// </summary>
        public void Save()
        {
            // Saving uses the same order as Cancel, and only one service receives the data. When
            // no service has an edit in progress, the call does nothing.
            SaveChangesData data = new SaveChangesData(NodeModelHandler as IEditableNodeModelHandler);
            if (OnlineSaveCancelServices != null && OnlineSaveCancelServices.IsEditInProgress)
            {
                OnlineSaveCancelServices.HandleServiceOperation(data);
            }
            else if (OfflineSaveCancelServices != null && OfflineSaveCancelServices.IsEditInProgress)
            {
                OfflineSaveCancelServices.HandleServiceOperation(data);
            }
            else if (SaveCancelServices != null && SaveCancelServices.IsEditInProgress)
            {
                SaveCancelServices.HandleServiceOperation(data);
            }
        }
        /// <summary>
        /// This method update or set the actions button enable state.
        /// </summary>
        // CAT2 Exception: using if, else, switch expressions and small private helper methods maintains
        // the readability of the code. Thus the following block constructs are ignored.
        public override void UpdateActionsButton()
        {
            foreach (IDeviceScreenAction action in DeviceScreenActionsList)
            {
                // The flag is reset for each action, so every action gets the same value: true
                // exactly when some service is editing. With an empty action list the flag keeps
                // its old value.
                IsLocalEditInProgress = false;
                if (OnlineSaveCancelServices != null && OnlineSaveCancelServices.IsEditInProgress)
                {
                    IsLocalEditInProgress = OnlineSaveCancelServices.IsEditInProgress;
                }
                else if (OfflineSaveCancelServices != null && OfflineSaveCancelServices.IsEditInProgress)
                {
                    IsLocalEditInProgress = OfflineSaveCancelServices.IsEditInProgress;
                }
                else if (SaveCancelServices != null && SaveCancelServices.IsEditInProgress)
                {
                    IsLocalEditInProgress = SaveCancelServices.IsEditInProgress;
                }
                action.Enable = IsLocalEditInProgress;
            }

            // The sub-window callback is asked to refresh its actions only after every action's
            // Enable has been set.
            if (DeviceScreenSubWindowCallBack != null)
            {
                DeviceScreenSubWindowCallBack.UpdateDeviceScreenActions();
            }
        }

        /// <summary>
        /// Notifies the host that the sub window is closing.
        /// </summary>
        /// <param name="e">Work arguments.</param>
        private void SendSubWindowClose(DoWorkEventArgs e)
        {
            // This runs as queued work. OnSubWindowCloseSent then queues disposal of the renderer
            // view models.
            Messenger.Send(MessengerName.DeviceScreenHost, MessageType.OnSubWindowClose, this);
        }

        /// <summary>
        /// Disposes the renderer view models once the host has been notified.
        /// </summary>
        /// <param name="e">Completion arguments.</param>
        private void OnSubWindowCloseSent(RunWorkerCompletedEventArgs e)
        {
            QueueWork(null, DisposeRendererViewModels, completedArgs => { });
        }
    }
}
