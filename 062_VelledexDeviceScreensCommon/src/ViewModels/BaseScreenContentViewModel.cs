using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Velledex.DeviceScreens.Common.ViewModels
{
    /// <summary>
    /// Provides common base functionality for the Ui screens. 
    /// </summary>
    public abstract class BaseScreenContentViewModel : DeviceScreenBaseViewModel, IUidScreenContentViewModel
    {
        #region Protected Members

        /// <summary>
        /// Flag to determine i editing is in progress
        /// </summary>
        protected bool IsLocalEditInProgress;

        /// <summary>
        /// Represents flag to determine whether the view is launched as Subwindow
        /// </summary>
        protected bool IsSubWindow;

        /// <summary>
        /// Represents the Uid Layout Format
        /// </summary>
        protected readonly LayoutFormat LayoutFormat;

        /// <summary>
        ///  Represents the behavior of the renderer.
        /// </summary>
        protected readonly IRendererBehavior RendererBehavior;

        #endregion

        #region "Private members"

        #region "Root members"
        /// <summary>
        /// Deivce Screen Host Display Type
        /// </summary>
        private DisplayTypeEnum _displayType;

        /// <summary>
        /// Object will releases the lock for applying Status.
        /// </summary>
        private readonly object statusLocker = new object();
        #endregion

        #region "DeviceScreenUid DSvM members"
        /// <summary>
        /// Used for Uid Renderer
        /// </summary>
        private readonly IRendererBootstrapper _bootstrapper;

        /// <summary>
        /// Status of the Device Screen Host.
        /// </summary>
        private DeviceScreenStatus _status;

        /// <summary>
        /// Represents the host services of the Uid.
        /// </summary>
        protected IHostServices _deviceScreenUidHostServices;

        /// <summary>
        /// object will releases the lock for applying busy flag.
        /// </summary>
        private readonly object _busyLocker = new object();
        #endregion

        #region "Device Screen Host members"
        private bool _isLaunchedAsSubWindow;

        private string _subWindowLabel;

        private List<IDeviceScreenError> _rendererErrorList;

        private bool _isModal;

        private bool _isRendererFailed;

        private List<IDeviceScreenAction> _deviceScreenActionsList;

        private IDeviceScreenSubWindowCallBack _iDeviceScreenSubWindowCallBack;

        private bool _isBusy;

        private string _busyMessage;
        #endregion

        #region "Shared members"
        /// <summary>
        /// Represents the Uid renderer viewmodel.
        /// </summary>
        private IUidRenderer _uidRendererViewModel;

        /// <summary>
        /// Represents the device messenger.
        /// </summary>
        private IDeviceMessenger _iDeviceMessenger;

        /// <summary>
        /// Flag handles Dispose calls only once.
        /// </summary>
        private bool DisposeOnce = false;
        #endregion

        #endregion

        /// <summary>
        /// Abstract Method for creating renderer object for each scenario (OP/SUB Window/Modal Window module)
        /// </summary>
        public abstract object GetNode();

        /// <summary>
        /// Creates the device renderer.
        /// </summary>
        protected abstract void CreateDeviceRenderer();

        /// <summary>
        /// Update Action Button
        /// </summary>
        public abstract void UpdateActionsButton();

        /// <summary>
        /// Initialize ViewModel
        /// </summary>
        protected abstract void InitializeViewModel();

        /// <summary>
        /// OnSubWindowClosing will be invoked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        public abstract void OnSubWindowClosing(object sender, System.ComponentModel.CancelEventArgs e);
        
        /// <summary>
        /// Closes the Uid.
        /// </summary>
        /// <remarks>
        /// Called when a Client is Done so that the scope can close its connection, and release subscriptions.
        /// </remarks>
        public abstract void TryClose(IAsyncResult asyncResult = null);

        /// <summary>
        /// Notifies the edit in progress.
        /// </summary>
        /// <param name="isEditInProgress">if set to <c>true</c> [is edit in progress].</param>
        public abstract void NotifyEditInProgress(bool isEditInProgress);

        #region "Constructor/Destructors"

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseScreenContentViewModel" /> class.
        /// </summary>
        protected BaseScreenContentViewModel(IRendererBehavior rendererBehavior,
                                             ILogger logger, IDeviceScreenErrorHandler errorHandler)
            : base(logger, errorHandler)
        {
            RendererBehavior = rendererBehavior;
            // Status starts as Created; this constructor registers with no messenger and does not
            // set the busy flag.
            UpdateDeviceStatus(DeviceScreenStatus.Created);

            IsLocalEditInProgress = false;
            RendererErrorList = new List<IDeviceScreenError>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseScreenContentViewModel "/> class.
        /// </summary>
        protected BaseScreenContentViewModel(LayoutFormat layoutFormat, IRendererBootstrapper bootstrapper, ILogger logger, IDeviceScreenErrorHandler errorHandler, IDeviceMessenger messenger, IRendererBehavior rendererBehavior, bool isSubWindow, string subWindowLabel)
            : base(logger, errorHandler)
        {
            // Both the bootstrapper and the messenger are required; the null checks run before the
            // try so they surface as ArgumentNullException and are not reported through the error
            // handler.
            if (bootstrapper == null)
            {
                throw new ArgumentNullException("bootstrapper");
            }

            if (messenger == null)
            {
                throw new ArgumentNullException("messenger");
            }

            try
            {
                // Registration happens before the other fields are set, so the messenger can
                // already hold this instance if a later step throws.
                messenger.Register(this);
                RendererBehavior = rendererBehavior;
                LayoutFormat = layoutFormat;
                UpdateDeviceStatus(DeviceScreenStatus.Created);

                _bootstrapper = bootstrapper;

                RendererErrorList = new List<IDeviceScreenError>();

                // The screen starts busy until renderer creation completes and CancelBusyStatus
                // runs.
                IsBusy = true;
                IsLocalEditInProgress = false;

                SubWindowLabel = subWindowLabel;
            }
            catch (Exception e)
            {
                string message = string.Format(DeviceScreenResource.ErrorOnConstructor, GetType().Name);

                ErrorHandler.HandleError(GetType().Name, GetType().Name, message, e, ErrorDisposition.Critical, null, ErrorDisplayType.Popup);
                // Construction errors are reported as critical and then rethrown wrapped, so the
                // caller never receives a half-built instance.
                throw new Exception(ErrorHandler.ExceptionMessageReThrow, e);
            }
        }
        #endregion

        #region "Properties"

        /// <summary>
        /// Gets or sets the Display Type.
        /// </summary>
        protected DisplayTypeEnum DisplayType
        {
            get
            {
                return _displayType;
            }

            set
            {
                _displayType = value;
            }
        }

        /// <summary>
        /// Status of the Device Screen
        /// </summary>
        public DeviceScreenStatus Status
        {
            get
            {
                return _status;
            }

            private set
            {
                _status = value;
                OnPropertyChanged("Status");
            }
        }

        /// <summary>
        /// Gets the Uid renderer bootstrapper.
        /// </summary>
        /// <value>
        /// The Uid renderer bootstrapper.
        /// </value>
        public IRendererBootstrapper UidRendererBootstrapper
        {
            get
            {
                return _bootstrapper;
            }
        }

        /// <summary>
        /// Gets the device screen device screen uid host services.
        /// </summary>
        /// <value>
        /// The device screen device screen uid host services.
        /// </value>
        public IHostServices DeviceScreenUidHostServices
        {
            get
            {
                return _deviceScreenUidHostServices;
            }
        }

        /// <summary>
        /// Get the value when view is launched as Subwindow in Device Screen
        /// </summary>
        public bool IsLaunchedAsSubWindow
        {
            get
            {
                return _isLaunchedAsSubWindow;
            }
            protected set
            {
                _isLaunchedAsSubWindow = value;
            }
        }

        /// <summary>
        /// Represents the Other equipment(OP)/ submenu(SubWindow)/ popup(Modal) detail id used to indentify the windows and launch the subwindow
        /// </summary>
        public string SubWindowLabel
        {
            get
            {
                return _subWindowLabel;
            }

            private set
            {
                _subWindowLabel = value;
            }
        }

        /// <summary>
        /// Represents list of the connection error.
        /// </summary>
        public List<IDeviceScreenError> RendererErrorList
        {
            get
            {
                return _rendererErrorList;
            }

            protected set
            {
                _rendererErrorList = value;
            }
        }

        /// <summary>
        /// This is set by the Device Screen Host to determine if this content is being shown 
        /// in a modal window or not.
        /// </summary>
        public bool IsModal
        {
            get
            {
                return _isModal;
            }

            set
            {
                _isModal = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="BaseScreenContentViewModel" /> is rendererFailed.
        /// </summary>
        /// <value>
        ///   <c>true</c> if renderer failed; otherwise, <c>false</c>.
        /// </value>
        public bool IsRendererFailed
        {
            get
            {
                return _isRendererFailed;
            }

            set
            {
                _isRendererFailed = value;
            }
        }

        /// <summary>
        /// Gets the device screen actions list.
        /// </summary>
        /// <value>
        /// The device screen actions list.
        /// </value>
        public List<IDeviceScreenAction> DeviceScreenActionsList
        {
            get
            {
                return _deviceScreenActionsList;
            }

            protected set
            {
                _deviceScreenActionsList = value;
            }
        }

        /// <summary>
        /// Gets or sets the device screen sub window call back.
        /// </summary>
        /// <value>
        /// The device screen sub window call back.
        /// </value>
        public IDeviceScreenSubWindowCallBack DeviceScreenSubWindowCallBack
        {
            get
            {
                return _iDeviceScreenSubWindowCallBack;
            }

            set
            {
                _iDeviceScreenSubWindowCallBack = value;
            }
        }

        #region "Busy Indicator"

        /// <summary>
        /// Gets a value indicating whether a busy indicator should be visible.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }

            private set
            {
                _isBusy = value;
                this.OnPropertyChanged("IsBusy");
            }
        }

        /// <summary>
        /// Gets the busy message.
        /// </summary>
        public string BusyMessage
        {
            get
            {
                return _busyMessage;
            }

            set
            {
                _busyMessage = value;
                this.OnPropertyChanged("BusyMessage");
            }
        }
        #endregion

        #region Uid Renderer (including Subscription)

        /// <summary>
        /// UidViewModel gets the Uid renderer viewmodel.
        /// </summary>
        public IUidRenderer UidRendererViewModel
        {
            get
            {
                return _uidRendererViewModel;
            }

            set
            {
                _uidRendererViewModel = value;
                OnPropertyChanged("UidRendererViewModel");
            }
        }
        #endregion

        #region IMessengerMember Implementation

        /// <summary>
        /// Gets the Messenger.
        /// </summary>
        /// <value>
        /// The Messenger
        /// </value>
        public IDeviceMessenger Messenger
        {
            get
            {
                return _iDeviceMessenger;
            }

            set
            {
                _iDeviceMessenger = value;
            }
        }

        /// <summary>
        /// Gets the name of the member.
        /// </summary>
        public MessengerName MemberName
        {
            get
            {
                return MessengerName.DeviceScreenUidViewModel;
            }
        }

        /// <summary>
        /// A message has been received.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="message">The message.</param>
        public void Receive(MessageType type, object message)
        {
        }
        #endregion

        #endregion

        /// <summary>
        /// Call Request for renderer to create.
        /// </summary>
        protected virtual void OnCreateDeviceRendererCompleted()
        {
            // The renderer outcome is read from Status, which the creation path is expected to
            // have set to RendererFailed on failure.
            IsRendererFailed = (Status == DeviceScreenStatus.RendererFailed);
            if (IsRendererFailed)
            {
                // On failure the host is asked to close this window and the busy indicator is left
                // on, since CancelBusyStatus is skipped.
                Messenger.Send(MessengerName.DeviceScreenHost, MessageType.CloseSubWindow, this);
                return;
            }

            // Clearing busy also moves Status to Ready.
            CancelBusyStatus();
        }


        /// <summary>
        /// Used to determine if the Uid can be closed, if the Uid contains changes.
        /// </summary>
        public bool CanClose()
        {
            if (UidRendererViewModel != null)
            {
                return UidRendererViewModel.CanClose();
            }

            // Without a renderer the screen reports that it cannot close.
            return false;
        }

        /// <summary>
        /// Refresh the current Uid.
        /// </summary>
        public void Refresh()
        {
            if (UidRendererViewModel != null)
            {
                UidRendererViewModel.Refresh();
            }
        }

        /// <summary>
        /// Reverts the Uid to its state before any changes were made after the Uid was opened initially.
        /// </summary>
        public void Revert()
        {
            if (UidRendererViewModel != null)
            {
                UidRendererViewModel.Revert();
            }
        }

        /// <summary>
        /// Ok, the Ui can start doing stuff with the renderer. Uid has opened, and no loader.
        /// </summary>
        public void PreProcess()
        {
            if (UidRendererViewModel != null)
            {
                UidRendererViewModel.PreProcess();
            }
        }

        /// <summary>
        /// Executes the BeginClose command.
        /// </summary>
        /// <param name="callback">The callback.</param>
        /// <param name="state">The state.</param>
        /// <returns>
        /// The IAsync Result as <see cref="IAsyncResult" />.
        /// </returns>
        public IAsyncResult BeginClose(AsyncCallback callback, object state)
        {
            if (UidRendererViewModel == null)
            {
                // Callers get null instead of an IAsyncResult when no renderer exists, and must
                // check for it before waiting or calling EndClose.
                return null;
            }

            return UidRendererViewModel.BeginClose(callback, state);
        }

        /// <summary>
        /// Ends the Close.
        /// </summary>
        /// <param name="ar">The iar.</param>
        /// <returns>
        /// The Status as <see cref="Status" />.
        /// </returns>
        public Status EndClose(IAsyncResult ar)
        {
            if (UidRendererViewModel == null)
            {
                // Returns a null Status without a renderer, matching the null result from
                // BeginClose.
                return null;
            }

            return UidRendererViewModel.EndClose(ar);
        }

        /// <summary>
        /// This method will be called from sub class (DeviceScreenUidViewModel/DeviceMainContentHost) to notify View about Renderer Errors 
        /// </summary>
        /// <param name="errorNotification">Notifier about the errors</param>
        public void OnRendererError(IErrorNotification errorNotification)
        {
            try
            {
                // The notification is copied once so the clear pass and the raise pass below
                // compare against the same set of descriptions.
                List<string> currentErrorDescriptions = errorNotification.UniqueError.ToList();

                List<IDeviceScreenError> removeRendererError = new List<IDeviceScreenError>();
                List<IDeviceScreenError> errorUIDisplayList = new List<IDeviceScreenError>();

                #region "Clear Non-occurring Errors"
                // Null entries are skipped here, but the raise pass below reads ErrorDescription
                // on every entry without that check.
                foreach (IDeviceScreenError deviceScreenError in RendererErrorList)
                {
                    if (deviceScreenError == null)
                    {
                        continue;
                    }

                    // With at least one current error, only stored errors whose description no
                    // longer appears are cleared and queued for removal; matching is by exact
                    // ErrorDescription text.
                    if (currentErrorDescriptions.Count >= 1)
                    {
                        if (!currentErrorDescriptions.Any(errorDesc => errorDesc == deviceScreenError.ErrorDescription))
                        {
                            deviceScreenError.Disposition = ErrorDisposition.Clear;
                            ErrorHandler.HandleError(deviceScreenError);
                            removeRendererError.Add(deviceScreenError);
                        }
                    }
                    else
                    {
                        // With no current errors every stored error is cleared, and the list
                        // itself is emptied below instead of being pruned item by item.
                        deviceScreenError.Disposition = ErrorDisposition.Clear;
                        ErrorHandler.HandleError(deviceScreenError);
                    }
                }
                #endregion

                if (currentErrorDescriptions.Count >= 1)
                {
                    if (removeRendererError.Count > 0)
                    {
                        // Except builds a new list, so RendererErrorList is replaced rather than
                        // edited while the loop above enumerated it; removing inside that foreach
                        // would throw.
                        RendererErrorList = RendererErrorList.Except(removeRendererError).ToList();
                    }

                    #region "Raise New Errors"
                    // Only descriptions not already stored are raised, so an error reported again
                    // in later notifications is shown once, not on every call. For example, stored
                    // {A, B} and incoming {B, C} clears A, keeps B and raises only C.
                    foreach (string errorDesc in errorNotification.UniqueError)
                    {
                        if (!RendererErrorList.Any(rendererError => rendererError.ErrorDescription == errorDesc))
                        {
                            // New renderer errors are raised as warnings shown in a popup, with
                            // this view model passed to the handler.
                            IDeviceScreenError error = ErrorHandler.CreateErrorDetails((GetType().Name), "OnRendererError", errorDesc, ErrorDisposition.Warning, this, ErrorDisplayType.Popup);
                            ErrorHandler.HandleError(error);
                            errorUIDisplayList.Add(error);
                        }
                    }
                    #endregion

                    #region "Update Active Error"
                    // New errors are added only after the raise pass finishes, so the Any check
                    // above never sees errors created during the same notification.
                    if (errorUIDisplayList.Count >= 1)
                    {
                        RendererErrorList.AddRange(errorUIDisplayList);
                    }
                    #endregion
                }
                else
                {
                    // Reached when the notification carries no errors; entries were already
                    // cleared with the handler in the loop above.
                    RendererErrorList.Clear();
                }
            }
            catch (Exception e)
            {
                // Failures while reconciling errors are reported rather than thrown, so the
                // renderer's error callback never sees an exception.
                ErrorHandler.HandleError("DeviceScreenUidViewModel", "OnRendererError", DeviceScreenResource.ErrorOnHandlerErrorCallBack, e, ErrorDisposition.Critical, null, ErrorDisplayType.Popup);
            }
        }

        /// <summary>
        /// Updates the IsBusyFlag.
        /// </summary>
        /// <param name="isBusy">If set to<c>true</c> enable a busy indicator.</param>
        protected void UpdateIsBusyFlag(bool isBusy)
        {
            // The lock keeps concurrent busy updates from interleaving; the change notification is
            // raised inside it.
            lock (_busyLocker)
            {
                this.IsBusy = isBusy;
            }
        }

        /// <summary>
        /// Sets the busy status.
        /// </summary>
        /// <param name="statusMessage">The status message.</param>
        public void SetBusyStatus(string statusMessage)
        {
            // The busy flag is raised before the message is set, so a bound indicator may show
            // briefly with the previous message.
            UpdateIsBusyFlag(true);
            BusyMessage = statusMessage;
            UpdateDeviceStatus(DeviceScreenStatus.Busy);
        }

        /// <summary>
        /// Cancels the busy status.
        /// </summary>
        public void CancelBusyStatus()
        {
            UpdateIsBusyFlag(false);
            UpdateDeviceStatus(DeviceScreenStatus.Ready);
        }

        /// <summary>
        /// Handles the sub window error.
        /// </summary>
        /// <param name="deviceScreenError">The device screen error.</param>
        public void HandleSubWindowError(IDeviceScreenError deviceScreenError)
        {
            // Sub-window errors go to the host callback; with no callback set they are silently
            // dropped.
            DeviceScreenSubWindowCallBack?.HandleDeviceScreenError(deviceScreenError);
        }

        /// <summary>
        /// Handles the sub window clear error.
        /// </summary>
        /// <param name="deviceScreenError">The device screen error.</param>
        public void HandleSubWindowClearError(IDeviceScreenError deviceScreenError)
        {
            DeviceScreenSubWindowCallBack?.HandleClearDeviceScreenError(deviceScreenError);
        }

        /// <summary>
        /// Updates the device status.
        /// </summary>
        /// <param name="status">The device status.</param>
        public void UpdateDeviceStatus(DeviceScreenStatus status)
        {
            // Status changes are serialised under their own lock, separate from the busy lock.
            lock(this.statusLocker)
            {
                this.Status = status;
            }
        }

        /// <summary>
        /// Close the Uid Renderer in the Ui
        /// </summary>
        /// <param name="ar">The ar.</param>
        protected void OnCloseCompleted(IAsyncResult ar)
        {
            try
            {
                // Runs as the BeginClose callback; the catch below also covers a renderer that has
                // already been released.
                Status status = UidRendererViewModel.EndClose(ar);

                if (!status.IsSuccessful)
                {
                    string details = string.Format("{0}{1}{2}", DeviceScreenResource.ErrorCancellingChanges,
                                                                Environment.NewLine, status);

                    // Each inner status is appended on its own line after the top status so the
                    // popup shows the full failure chain.
                    status.InnerStatuses.ToList().ForEach(innerStatus => details = string.Format("{0}{1}{2}", details, Environment.NewLine, innerStatus));
                    ErrorHandler.HandleError("UidScreenContentViewModel", "OnCloseCompleted", details, ErrorDisposition.Critical, null, ErrorDisplayType.Popup);
                }

                // The host is asked to close the window whether or not closing the renderer
                // succeeded; a failure is only reported.
                Messenger.Send(MessengerName.DeviceScreenHost, MessageType.CloseSubWindow, this);
            }
            catch (Exception ex)
            {
                // Exceptions are reported as critical and not rethrown, so the close callback
                // always returns.
                ErrorHandler.HandleError(this.GetType().Name, "CloseRenderer", DeviceScreenResource.ErrorOnInvoke, ex, ErrorDisposition.Critical, null, ErrorDisplayType.Popup);
            }
        }

        /// <summary>
        /// Disposes the renderer viewmodels.
        /// </summary>
        /// <param name="args">The args.</param>
        protected void DisposeRendererViewModels(System.ComponentModel.DoWorkEventArgs args)
        {
            if (UidRendererViewModel != null)
            {
                UidRendererViewModel.Dispose();
            }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            HostServices.HostServices uidViewModelHostSrv = null;

            // DisposeOnce makes repeated Dispose calls do nothing after the first one.
            if (!DisposeOnce)
            {
                if ((disposing) && (_uidRendererViewModel != null))
                {
                    if (_uidRendererViewModel != null)
                    {
                        // The field is set to null after disposing the renderer, so the
                        // null-guarded members above treat the screen as having no renderer.
                        _uidRendererViewModel.Dispose();
                        _uidRendererViewModel = null;
                    }
                }

                if (disposing && !(_deviceScreenUidHostServices == null))
                {
                    // Only used for UidViewModel
                    uidViewModelHostSrv = (HostServices.HostServices)_deviceScreenUidHostServices;

                    if (!(uidViewModelHostSrv == null))
                    {
                        uidViewModelHostSrv.Dispose();                        
                    }
                }

                // The reference is dropped even when disposing is false, without disposing the
                // object.
                _deviceScreenUidHostServices = null;

                // Unregister from messenger service
                if (Messenger != null)
                {
                    // Unregistering stops the messenger from holding and sending to this instance
                    // after disposal.
                    Messenger.Unregister(this);
                }

                // The base class is disposed last, after the renderer and host services are
                // released.
                base.Dispose(disposing);

                // The flag is set only after base disposal returns, so an exception above allows a
                // later Dispose call to retry.
                DisposeOnce = true;
            }
        }
       
    }
}
