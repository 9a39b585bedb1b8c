namespace Velledex.DeviceScreens.ViewModel.ContentViewModel
{
    using System.Collections.Generic;
    using Velledex.DeviceScreens.Common.Interfaces;
    using Velledex.DeviceScreens.Common.LanguageResource;
    using Velledex.DeviceUI.UidRenderer.Interfaces;
    using Velledex.DeviceScreens.Common.ViewModels;
    using System;
    using Velledex.DeviceUI.Actions.Interfaces;
    using Velledex.CCS.Client.Interfaces;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.Common.Async;
    using System.ComponentModel;
    using Velledex.CCS.Common.Status;

    /// <summary>
    /// Provides the base UidActionContentViewModel for any 
    /// UI elements that require user interaction.
    /// </summary>
    public class UidUserActionScreenContentViewModel : UidActionContentViewModel
    {
        #region Private Variables

        /// <summary>
        /// The variable holding the Async Result.
        /// </summary>
        private readonly AsyncResult<Status> asyncResult;

        #endregion

        #region Constructor

        /// <summary>
        /// Initialize a new instance of the UidUserActionContentViewModel class.
        /// </summary>
        /// <param name="label">The label of the screen that should be displayed to the user.</param>
        /// <param name="actions">List of UID actions </param>
        /// <param name="rendererBootstrapper">The rendererbootstrapper to use in bootstrapping the UidUserActionContentViewModel.</param>
        /// <param name="errorHandler">DeviceScreen error handler.</param>       
        /// <param name="logger">Logger of the app.</param>
        /// <param name="messenger">Messenger used to communication between content viewmodels.</param>
        /// <param name="actionBoostrapper">Action bootstrapper used to bootstrap the ActionHostServices.</param>        
        /// <param name="rendererBehavior">Renderer Behavior.</param>
        /// <param name="asyncResult">Async result of the action execution.</param>
        /// <param name="isBlocking">Flag to indicate if device is disconnected, to limit user actions specific to that device</param>
        public UidUserActionScreenContentViewModel(
            string label, 
            IEnumerable<IActionBase> actions, 
            IRendererBootstrapper rendererBootstrapper,  
            IDeviceScreenErrorHandler errorHandler, 
            ILogger logger,
            IDeviceMessenger messenger, 
            IActionBootstrapper actionBoostrapper,
            IRendererBehavior rendererBehavior,
            AsyncResult<Status> asyncResult, 
            bool isBlocking = false)            
            : base(label, rendererBootstrapper, messenger, errorHandler, isBlocking, logger, rendererBehavior)
        {
            // Any failure while storing the inputs or bootstrapping the action view model is
            // reported to the error handler under this type's name. It is then rethrown wrapped,
            // so callers never receive a partly built instance.
            try
            {
                this.asyncResult = asyncResult;
                this.UidActions = actions;
                // The bootstrapper receives this instance, so the base class state and UidActions
                // must already be set at this point.
                this.DeviceScreenActionViewModel = actionBoostrapper.Bootstrap(this);
            }
            catch (Exception ex)
            {
                string customErrorString = string.Format(DeviceScreenResource.ErrorOnConstructor, this.GetType().Name);
                this.ErrorHandler.HandleError(this.GetType().Name, this.GetType().Name, customErrorString, ex);
                throw new Exception(this.ErrorHandler.ExceptionMessageReThrow, ex);
            }
        }

        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the Async Result.
        /// </summary>
        #region Property Description
        /// Parameter:- AsyncResult<Status>
        /// The Async Result from the calling controller.
        #endregion
        public AsyncResult<Status> AsyncResultObject
        {
            get { return this.asyncResult; }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Checks if action window is closing.
        /// </summary>
        /// <param name="cancelEvent">Cancel parameter.</param>
        /// <returns>Retrurn true if action window is closing.</returns>
        public bool IsActionClosing(CancelEventArgs cancelEvent)
        {
            //// DeviceScreenActionViewModel.CloseActionCommand might be NULL if it is a child of ContentViewModel
            if (this.DeviceScreenActionViewModel?.CloseActionCommand == null)
            {
                // With no action view model or no close command, there is nothing to stop, so the
                // window may close.
                return true;
            }

            // In the Canceled, Valid and Completed states the action needs no shutdown, so closing
            // goes ahead unchanged.
            if (this.DeviceScreenActionViewModel.ProcessState == ActionProcessStateEnum.Canceled ||
                this.DeviceScreenActionViewModel.ProcessState == ActionProcessStateEnum.Valid ||
                this.DeviceScreenActionViewModel.ProcessState == ActionProcessStateEnum.Finish)
            {
                return true;
            }
            else
            {
                // For any other state the running action is asked to close through its own
                // command. The window close is refused, and closing is left to that command.
                this.DeviceScreenActionViewModel.CloseActionCommand.Execute(null);

                // A null event is allowed. The false return value alone then tells the caller not
                // to close.
                if (cancelEvent != null)
                {
                    cancelEvent.Cancel = true;
                }

                return false;
            }
        }

        #endregion
    }
}
