using System;
using System.ComponentModel;

using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.HostServices;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Common.ViewModels;
using Velledex.DeviceScreens.Interfaces;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.ContentViewModel
{
    /// <summary>
    /// Device Screen to Write as One Parameter of a particular block.
    /// </summary>
    public class WriteAsOneScreenContentViewModel : BaseScreenContentViewModel
    {
        private readonly IParameterBase _paramBaseNode;
        private readonly IRendererBehavior _rendererBehavior;
        private readonly IParameterValueChangeNotificationCallback _parameterChangeNotificationCallback;
        private readonly IAsyncResult _asyncResult;

        /// <summary>
        /// The constructor 
        /// </summary>
        /// <param name="parameterBaseNode">The ParameterBase Node</param>
        /// <param name="layoutFormat">The layout format enum</param>
        /// <param name="rendererBehavior">Renderer Behavior.</param>
        /// <param name="parameterChangeNotificationCallback">callBack to close hybrid state machine.</param>
        /// <param name="asyncResult">Async Result Object.</param>
        /// <param name="bootstrapper">UID Renderer Bootstrapper for dependency injection</param>
        /// <param name="logger">Logger used to log all the messages.</param>
        /// <param name="errorHandler">Interface that help to bring up an Appropriate Alert to the user.</param>
        /// <param name="messenger">Interface that help to send an Appropriate message to the Messenger.</param>
        /// <param name="isSubwindow">is it sub window.</param>
        /// <param name="subWindowLabel">sub window label.</param>
        #region PUBLIC_CONSTRUCTOR
        public WriteAsOneScreenContentViewModel(IParameterBase parameterBaseNode, LayoutFormat layoutFormat, IRendererBehavior rendererBehavior, IParameterValueChangeNotificationCallback parameterChangeNotificationCallback, 
            IAsyncResult asyncResult, IRendererBootstrapper bootstrapper, ILogger logger, IDeviceScreenErrorHandler errorHandler, IDeviceMessenger messenger, bool isSubwindow, string subWindowLabel)
            : base(layoutFormat, bootstrapper, logger, errorHandler, messenger, rendererBehavior, isSubwindow, subWindowLabel)
        {
            // The parameter node, callback and async result are required; rendererBehavior is not
            // checked and may be null.
            if (parameterBaseNode == null)
                throw new ArgumentNullException(nameof(parameterBaseNode));
            if (parameterChangeNotificationCallback == null)
                throw new ArgumentNullException(nameof(parameterChangeNotificationCallback));
            if (asyncResult == null)
                throw new ArgumentNullException(nameof(asyncResult));
            try
            {
                _paramBaseNode = parameterBaseNode;
                this._rendererBehavior = rendererBehavior;
                this._parameterChangeNotificationCallback = parameterChangeNotificationCallback;
                this._asyncResult = asyncResult;
                // The host services get this instance twice, so it must be assigned before
                // InitializeViewModel and before any queued renderer work uses
                // DeviceScreenUidHostServices.
                _deviceScreenUidHostServices = new WriteAsOneHostServices(Logger, errorHandler, messenger, bootstrapper, this._rendererBehavior, this, this);
                InitializeViewModel();
                
                // The renderer is built on a background thread; OnCreateRendererWorkCompleted runs
                // afterwards to signal completion. Failures inside creation are handled in
                // CreateDeviceRenderer and do not reach this constructor.
                QueueWork(null, CreateRendererInBackground, OnCreateRendererWorkCompleted);
            }
            catch (Exception e)
            {
                // Any failure while wiring up the screen is shown as a pop-up and then rethrown
                // wrapped, so a half-built screen is never returned to the caller.
                var message = string.Format(DeviceScreenResource.ErrorOnConstructor, GetType().Name);
                ErrorHandler.HandleError(GetType().Name, GetType().Name, message, e, ErrorDisposition.ReThrow, null, ErrorDisplayType.Popup);
                throw new Exception(ErrorHandler.ExceptionMessageReThrow, e);
            }
        }
        #endregion PUBLIC_CONSTRUCTOR

        /// <summary>
        /// Creates the Device UID Renderer.
        /// This method calls when EDD for Item change.
        /// </summary>
        #region METHOD_CREATEEDDUIDRENDERER
        protected override void CreateDeviceRenderer()
        {
            try
            {
                // With no bootstrapper no renderer is created, and DisplayType is left unchanged.
                if (UidRendererBootstrapper != null)
                {
                    UidRendererViewModel = UidRendererBootstrapper.BootstrapWriteAsOne(_paramBaseNode, LayoutFormat, Logger, DeviceScreenUidHostServices, _rendererBehavior, _parameterChangeNotificationCallback);
                    // InitializeAsync is started but not awaited here; DisplayType switches to the
                    // renderer right after it is called.
                    UidRendererViewModel.InitializeAsync();
                    DisplayType = DisplayTypeEnum.UidRenderer;
                }
            }
            catch (Exception e)
            {
                // Renderer creation failures are reported and the status is set to Failed instead
                // of throwing, because this runs on background work, where an exception would not
                // reach the screen.
                ErrorHandler.HandleError(GetType().Name, "CreateDeviceRenderer", DeviceScreenResource.ErrorOnRefreshRenderer, e, ErrorDisposition.Continue, this, ErrorDisplayType.Popup);
                UpdateDeviceStatus(DeviceScreenStatus.Failed);
                // no throw in this case
            }
        }
        #endregion METHOD_CREATEEDDUIDRENDERER
        #region PROTECTED_METHODS

        #region METHOD_INITIALIZEVIEWMODEL
        /// <summary>
        /// This method initialize device view model
        /// </summary>
        protected override void InitializeViewModel()
        {
            if (_paramBaseNode != null)
            {
                // The list holds only the Close action. It is built only when a parameter node is
                // present, which the constructor has already required.
                DeviceScreenActionsList =
                    new System.Collections.Generic.List<IDeviceScreenAction>()
                    {
                        new DeviceScreenAction(DeviceScreenResource.Close, true, DeviceScreenActionKey.Close, CloseContent)
                    };
            }
        }
        #endregion METHOD_INITIALIZEVIEWMODEL

        #endregion PROTECTED_METHODS
        #region PUBLIC_METHODS
        #region METHOD_POINSTANCENAME
        /// <summary>
        /// This method return Node.
        /// </summary>
        /// <returns>The parameter node.</returns>
        public override object GetNode()
        {
            return _paramBaseNode;
        }
        #endregion METHOD_POINSTANCENAME

        #region METHOD_UPDATEACTIONSBUTTONS
        /// <summary>
        /// This method update actions button.
        /// </summary>
        public override void UpdateActionsButton()
        {
        }
        #endregion METHOD_UPDATEACTIONSBUTTONS

        #region METHOD_TRYCLOSE
        /// <summary>
        /// This method Close the handled Device Screen
        /// </summary>
        /// <param name="asyncResult">Async Result.</param>
        public override void TryClose(IAsyncResult asyncResult = null)
        {
            // When the renderer reports it cannot close yet, closing is handed to it and the
            // pop-up stays; removal and disposal below only run once CanClose is true.
            if (UidRendererViewModel != null && !UidRendererViewModel.CanClose())
            {
                UidRendererViewModel.BeginClose(OnCloseCompleted, null);
                return;
            }
            Messenger.Send(MessengerName.HybridScreenRegion, MessageType.RemovePopUpWindow, this); 
            // Disposal is queued as background work after the pop-up removal message, so the
            // region stops showing this screen before its renderer view models go away.
            QueueWork(null, DisposeRendererViewModels, completedArgs => { });
        }
        #endregion METHOD_TRYCLOSE

        #region METHOD_UPDATEEDITINPROGRESSS
        /// <summary>
        /// Notifies the shell whether an edit is in progress.
        /// </summary>
        /// <param name="isEditInProgress">True if an edit is in progress.</param>
        public override void NotifyEditInProgress(bool isEditInProgress)
        {
            // Edit state is forwarded to the shell messenger unchanged, so the shell can track
            // whether an edit is still open.
            Messenger.Send(MessengerName.ShellMessenger, MessageType.RaiseEditInProgress, isEditInProgress);
        }
        #endregion METHOD_UPDATEEDITINPROGRESSS

        #region METHOD_ONSUBWINDOWCLOSING
        /// <summary>
        /// This method handle Sub window closing logic.
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event arguments</param>
        public override void OnSubWindowClosing(object sender, CancelEventArgs e)
        {
            // Completes the pending operation with success before the close check below, so a
            // close that is deferred to the renderer still leaves the caller's async result
            // completed. Only an AsyncResult<Status> is completed here; any other IAsyncResult is
            // left as it is.
            if (_paramBaseNode != null && _asyncResult is AsyncResult<Status>)
            {
                ((AsyncResult<Status>)_asyncResult).SetAsCompleted(CCS.Common.Status.Status.CreateSuccessStatus(), null, false);
            }
            if (UidRendererViewModel != null && !UidRendererViewModel.CanClose())
            {
                // Cancels this window close while the renderer still has an edit open;
                // OnCloseCompleted receives the sender so the close can be retried once the
                // renderer finishes.
                e.Cancel = true;
                UidRendererViewModel.BeginClose(OnCloseCompleted, sender);
                return;
            }
            // A sub window sends RemoveSubWindow, unlike the pop-up path in TryClose, which sends
            // RemovePopUpWindow.
            Messenger.Send(MessengerName.HybridScreenRegion, MessageType.RemoveSubWindow, this);
            QueueWork(null, DisposeRendererViewModels, completedArgs => { });
        }
        #endregion METHOD_ONSUBWINDOWCLOSING
        #endregion
        #region Private Methods
        /// <summary>
        /// Closes the screen when the close action is invoked.
        /// </summary>
        private void CloseContent()
        {
            // Close only asks the region to remove the pop-up; it does not dispose the renderer or
            // complete the async result.
            Messenger.Send(MessengerName.HybridScreenRegion, MessageType.RemovePopUpWindow, this);
        }

        /// <summary>
        /// Command for work from refreshed in the background thread.
        /// </summary>
        /// <param name="e">DoWork arguments.</param>
        private void CreateRendererInBackground(DoWorkEventArgs e)
        {
            CreateDeviceRenderer();
        }

        /// <summary>
        /// Method for work on the foreground thread after command in work in background.
        /// </summary>
        /// <param name="e">RunWorkerCompleted arguments.</param>
        private void OnCreateRendererWorkCompleted(RunWorkerCompletedEventArgs e)
        {
            // Notify view model that refresh is completed.
            OnCreateDeviceRendererCompleted();
        }
        #endregion Private Methods
    }
}
