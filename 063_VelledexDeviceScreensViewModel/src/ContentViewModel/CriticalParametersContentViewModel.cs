/*
 * Drives the critical parameter screen. The constructor checks its dependencies, registers with
 * the messenger and starts an asynchronous load that bootstraps the parameter list renderer and
 * initializes it. Save and Cancel go to one of two save/cancel services: the online one is tried
 * first, and the offline one is used only when the online one has no edit in progress.
 * UpdateActionsButton enables both actions while either service reports an edit. TryClose and
 * OnSubWindowClosing use the same edit state to decide whether to keep the window open, ask the
 * user, revert edits or dispose the renderer view models. Prompts go out through the messenger,
 * and their answer is read back from the PromptMessage once Send returns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Async;
using Velledex.DeviceScreens.Common.HostServices;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Common.Messages;
using Velledex.DeviceScreens.Common.ViewModels;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using AsyncOperation = Velledex.DeviceScreens.Common.Async.AsyncOperation;

namespace Velledex.DeviceScreens.ViewModel.ContentViewModel
{
    /// <summary>
    /// Content view model for critical parameter page
    /// </summary>
    public class CriticalParametersContentViewModel : BaseScreenContentViewModel
    {
        /// <summary>
        /// View the renderer is bootstrapped into, passed on unchanged at each bootstrap.
        /// </summary>
        private readonly IView parentView;
        private readonly LayoutFormat layoutFormat;
        /// <summary>
        /// Not used for rendering directly; it is handed to the host services built in
        /// RenderCriticalParamViewAsync.
        /// </summary>
        private readonly IRendererBootstrapper uidRendererBootstrapper;
        private readonly IParameterListRenderererBootstrapper criticalParamsBootstrapper;
        private readonly INodeModelHandler deviceNodeModelHandler;
        /// <summary>
        /// Either this or offlineSaveCancel may be null, but not both. Every method that uses them
        /// checks this one first.
        /// </summary>
        private readonly ISaveCancelServices onlineSaveCancel;
        private readonly ISaveCancelServices offlineSaveCancel;

        public CriticalParametersContentViewModel(IView view, LayoutFormat layoutFormat, IRendererBootstrapper uidRendererBootstrapper,
            IParameterListRenderererBootstrapper criticalParamsBootstrapper, ILogger logger, IDeviceScreenErrorHandler errorHandler,
            IDeviceMessenger messenger, INodeModelHandler nodeModelHandler, ISaveCancelServices onlinesaveCancelServices, ISaveCancelServices offlinesaveCancelServices, IRendererBehavior rendererBehavior) : base(rendererBehavior, logger, errorHandler)
        {
            if (view == null)
            {
                throw new ArgumentNullException("view");
            }

            if (uidRendererBootstrapper == null)
            {
                throw new ArgumentNullException("uidRendererBootstrapper");
            }

            if (criticalParamsBootstrapper == null)
            {
                throw new ArgumentNullException("criticalParamsBootstrapper");
            }

            // Throws only when both services are missing, and reports the online parameter name
            // even though either one would satisfy the check.
            if (onlinesaveCancelServices == null && offlinesaveCancelServices == null)
            {
                throw new ArgumentNullException("onlinesaveCancelServices");
            }

            if (nodeModelHandler == null)
            {
                throw new ArgumentNullException("nodeModelHandler");
            }

            this.parentView = view;
            this.layoutFormat = layoutFormat;
            this.uidRendererBootstrapper = uidRendererBootstrapper;
            this.criticalParamsBootstrapper = criticalParamsBootstrapper;
            this.deviceNodeModelHandler = nodeModelHandler;
            this.onlineSaveCancel = onlinesaveCancelServices;
            this.offlineSaveCancel = offlinesaveCancelServices;
            // Messenger must be set before the load starts below, because
            // RenderCriticalParamViewAsync passes it to the host services.
            this.Messenger = messenger;
            this.Messenger.Register(this);
            this.DisplayType = DisplayTypeEnum.CriticalParameters;

            // Execute starts the load without the constructor waiting for it. UidRendererViewModel
            // can therefore still be null after construction, which is why TryClose and
            // OnSubWindowClosing test it for null.
            AsyncOperation loadData = new AsyncOperation(logger);
            loadData.Execute(this.RenderCriticalParamViewAsync);
        }

        private async Task RenderCriticalParamViewAsync()
        {
            // start awaiting Status, our continuation action will occur on the same thread as we start on
            var hostServices = new CriticalParamatersHostServices(this.Logger, this.Messenger, this.uidRendererBootstrapper, this);
            // The host services receive this view model. Each call replaces UidRendererViewModel
            // with a newly bootstrapped one before it is initialized.
            this.UidRendererViewModel = this.criticalParamsBootstrapper.Bootstrap(this.parentView, this.layoutFormat, this.Logger, hostServices, this.RendererBehavior);
            await this.UidRendererViewModel.InitializeAsync();
        }

        /// <summary>
        /// Creates the device renderer
        /// </summary>
        protected override void CreateDeviceRenderer()
        {
            // Repeats the constructor's bootstrapping, but the task is not awaited, so this
            // returns before InitializeAsync completes.
            this.RenderCriticalParamViewAsync().ConfigureAwait(false);       
        }

        /// <summary>
        /// Initialize
        /// </summary>
        protected override void InitializeViewModel()
        {
            // Both actions start with the flag false. Their Enable state is later driven by
            // UpdateActionsButton.
            this.DeviceScreenActionsList = new List<IDeviceScreenAction>
            {
                new DeviceScreenAction(DeviceScreenResource.Save, false, DeviceScreenActionKey.Save, Save),
                new DeviceScreenAction(DeviceScreenResource.Cancel, false, DeviceScreenActionKey.Cancel, Cancel)
            };
        }

        /// <summary>
        /// On cancel evemt
        /// </summary>
        public void Cancel()
        {
            // The cast yields null when the handler is not an IEditableNodeModelHandler, and that
            // null is passed on as is.
            CancelChangesData cancelData = new CancelChangesData(this.deviceNodeModelHandler as IEditableNodeModelHandler);

            // Only one service gets the operation. If neither has an edit in progress, Cancel does
            // nothing.
            if (this.onlineSaveCancel != null && this.onlineSaveCancel.IsEditInProgress)
            {
                this.onlineSaveCancel.HandleServiceOperation(cancelData);
            }
            else if (this.offlineSaveCancel != null && this.offlineSaveCancel.IsEditInProgress)
            {
                this.offlineSaveCancel.HandleServiceOperation(cancelData);
            }
        }

        /// <summary>
        /// on save event
        /// </summary>
        public void Save()
        {
            // Same routing as Cancel: online first, then offline, otherwise no action.
            SaveChangesData saveData = new SaveChangesData(this.deviceNodeModelHandler as IEditableNodeModelHandler);

            if (this.onlineSaveCancel != null && this.onlineSaveCancel.IsEditInProgress)
            {
                this.onlineSaveCancel.HandleServiceOperation(saveData);
            }
            else if (this.offlineSaveCancel != null && this.offlineSaveCancel.IsEditInProgress)
            {
                this.offlineSaveCancel.HandleServiceOperation(saveData);
            }
        }

        /// <summary>
        /// Get node
        /// </summary>
        /// <returns>returns node</returns>
        public override object GetNode()
        {
            return null;
        }

        /// <summary>
        /// Update action buttons
        /// </summary>
        public override void UpdateActionsButton()
        {
            // The edit state is recomputed for each action, so every action ends with the same
            // Enable value. With an empty list, IsLocalEditInProgress keeps its previous value.
            foreach (IDeviceScreenAction action in this.DeviceScreenActionsList)
            {
                // Reset first, so the flag turns false once neither service reports an edit.
                this.IsLocalEditInProgress = false;
                if (this.onlineSaveCancel != null && this.onlineSaveCancel.IsEditInProgress)
                {
                    this.IsLocalEditInProgress = this.onlineSaveCancel.IsEditInProgress;                        }
                else if (this.offlineSaveCancel != null && this.offlineSaveCancel.IsEditInProgress)
                {
                    this.IsLocalEditInProgress = this.offlineSaveCancel.IsEditInProgress;
                }

               action.Enable = this.IsLocalEditInProgress;
            }

            // Tells the hosting sub-window to redraw the actions. This is skipped when no callback
            // is attached.
            base.DeviceScreenSubWindowCallBack?.UpdateDeviceScreenActions();
        }

        /// <summary>
        /// Try to close the tab
        /// </summary>
        /// <param name="asyncResult">callback result</param>
        public override void TryClose(IAsyncResult asyncResult = null)
        {
            // Also counts the local flag set by UpdateActionsButton, not only the services'
            // current state.
            bool isEditInProgress = this.IsLocalEditInProgress ||
                                    (this.onlineSaveCancel != null && this.onlineSaveCancel.IsEditInProgress)
                                    || (this.offlineSaveCancel != null && this.offlineSaveCancel.IsEditInProgress);
            // && binds tighter than ||, so the renderer is asked CanClose only when no edit is in
            // progress. Either condition sends a LaunchScreen notification instead of closing.
            if (isEditInProgress || this.UidRendererViewModel != null && !this.UidRendererViewModel.CanClose())
            {
                this.Messenger.Send(MessengerName.UserNotification, MessageType.LaunchScreen, this);
            }
            else
            {
                // Disposal runs as queued work with an empty completion callback, so TryClose
                // returns before the renderer view models are disposed.
                QueueWork(null,
                              this.DisposeRendererViewModels,
                              workerCompleted => { });
            }
        }

        /// <summary>
        /// Notifies the control that an edit is in progress
        /// </summary>
        /// <param name="isEditInProgress">true when an edit is in progress, false otherwise</param>
        public override void NotifyEditInProgress(bool isEditInProgress)
        {
            // The flag is always sent as an OfflineEdit message, whichever service holds the edit.
            this.Messenger.Send(MessengerName.ParameterServices, MessageType.OfflineEdit, isEditInProgress);
        }

        /// <summary>
        /// Asks, while an edit of the list is in progress, whether to abort the changes and close: Yes discards them,
        /// any other answer keeps the window open. Without an edit in progress nothing is asked (None).
        /// </summary>
        /// <returns>The answer as the closing handler takes it.</returns>
        private UserInteractionResult HandlePanelCloseEvent()
        {
            bool isEditInProgress = (this.onlineSaveCancel != null && this.onlineSaveCancel.IsEditInProgress)
                || (this.offlineSaveCancel != null && this.offlineSaveCancel.IsEditInProgress);
            if (!isEditInProgress)
            {
                return UserInteractionResult.None;
            }

            PromptMessage message = new PromptMessage
            {
                Button = PopUpMessageButton.YesNo,
                MessageContent = DeviceScreenResource.ConfirmMessage,
                MessageTitle = DeviceScreenResource.DeviceScreen,
                Severity = PopoUpMessageSeverity.Question
            };
            this.Messenger.Send(MessengerName.UserNotification, MessageType.PopUpMessage, message);
            // Result is read as soon as Send returns. Yes maps to UnsavedChangesDiscard; anything
            // else, including an unanswered prompt, maps to UnsavedChangesCancel and keeps the
            // window open.
            return message.Result == UserInteractionResult.Yes ? UserInteractionResult.UnsavedChangesDiscard : UserInteractionResult.UnsavedChangesCancel;
        }

        /// <summary>
        /// Subscribes to panel events.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="CancelEventArgs" /> instance containing the event data.</param>
        public override void OnSubWindowClosing(object sender, CancelEventArgs e)
        {
            // Setting e.Cancel to true keeps the sub-window open; leaving it unset lets the close
            // go ahead.
            switch (this.HandlePanelCloseEvent())
            {
                // The user declined to abort, so the pending edit stays and the window stays open.
                case UserInteractionResult.UnsavedChangesCancel:
                    e.Cancel = true;
                    break;
                case UserInteractionResult.UnsavedChangesSave:
                    this.Save();
                    PromptMessage savingMessage = new PromptMessage()
                    {
                        Button = PopUpMessageButton.OK,
                        MessageContent = DeviceScreenResource.SaveSuccessful,
                        Severity = PopoUpMessageSeverity.Info
                    };
                    this.Messenger.Send(MessengerName.UserNotification, MessageType.PopUpMessage, savingMessage);
                    break;
                // Cancel reverts the pending edit through the active service, then the close goes
                // ahead.
                case UserInteractionResult.UnsavedChangesDiscard:
                    this.Cancel();
                    break;
                case UserInteractionResult.Cancel:
                    e.Cancel = true;
                    break;
                case UserInteractionResult.Ok:
                    PromptMessage clearDynamicAlertMessage = new PromptMessage
                    {
                        Button = PopUpMessageButton.OKCancel,
                        MessageContent = DeviceScreenResource.ConfirmMessage,
                        MessageTitle = DeviceScreenResource.DeviceScreen,
                        Severity = PopoUpMessageSeverity.Question
                    };

                    this.Messenger.Send(MessengerName.UserNotification, MessageType.PopUpMessage, clearDynamicAlertMessage);

                    // check if the user has selected OK
                    if (clearDynamicAlertMessage.Result == UserInteractionResult.Ok)
                    {
                        // With a renderer view model present, this close is cancelled and finished
                        // asynchronously through BeginClose and OnCloseCompleted.
                        if (this.UidRendererViewModel != null)
                        {
                            e.Cancel = true;
                            this.UidRendererViewModel.BeginClose(this.OnCloseCompleted, sender);
                        }

                        break;
                    }
                    else
                    {
                        e.Cancel = true;
                        return;
                    }

                // No edit was in progress. The close always goes ahead; the extra work runs only
                // when no renderer view model exists.
                case UserInteractionResult.None:
                default:
                    if (this.UidRendererViewModel == null)
                    {
                        // Sends the layout resize and editing notifications before disposal
                        // starts.
                        this.Messenger.Send(MessengerName.ParameterServices, MessageType.LayoutResized, new object());
                        this.Messenger.Send(MessengerName.UINotification, MessageType.Editing, this);
                        // Disposal runs on a thread-pool task that is not awaited, so the closing
                        // handler returns immediately.
                        System.Threading.Tasks.Task.Run(() =>
                        {
                            this.DisposeRendererViewModels(null);
                        });
                    }

                    break;
            }

        }
    }
}
