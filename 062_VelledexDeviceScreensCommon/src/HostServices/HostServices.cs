namespace Velledex.DeviceScreens.Common.HostServices
{
    using System;
    using System.ComponentModel;
    using System.Threading.Tasks;
    using Velledex.CCS.Client.Interfaces;
    using Velledex.CCS.Common.Actions;
    using Velledex.CCS.Common.Async;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.Common.Status;
    using Velledex.CCS.UipHosting.Interfaces;
    using Velledex.DeviceScreens.Common.Interfaces;
    using Velledex.DeviceScreens.Common.LanguageResource;
    using Velledex.DeviceScreens.Common.Messages;
    using Velledex.DeviceScreens.Common.ViewModels;
    using Velledex.DeviceScreens.Interfaces;
    using Velledex.DeviceUI.Compare.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Interfaces;

    /// <summary>
    /// This class implements the IHostServices interface and provides services like Invoke, Post, Receive etc to the
    /// Renderer assembly.
    /// HostServices class is considered a base class and its sub classes extend its functionalities.
    /// The dependency on the various customisation from the DeviceUI is taken care by the sub-classes.
    /// </summary>
    public abstract class HostServices : DeviceScreenBaseViewModel, IHostServices, ISubWindowLaunchNotificationCallback, IRendererErrorNotificationCallback, IActionNotificationService, IUipLaunchNotificationCallback, IIsMarkedForTransferParameterHostCallback, IBulkEditHostNotificationCallback, IMessengerMember
    {
        #region Fields

        /// <summary>
        /// Reference to the IRendererBootstrapper instance
        /// </summary>
        protected readonly IRendererBootstrapper RendererBootstrapper;

        /// <summary>
        /// Reference to the IRendererBehavior instance
        /// </summary>
        protected readonly IRendererBehavior RendererBehavior;

        /// <summary>
        /// Reference to the parent window i.e. the Device Screen that clicked an action, edit display, etc
        /// </summary>
        protected readonly IContent ParentContent;

        /// <summary>
        /// Reference to the callback to the DeviceScreenModel (i.e. ViewModel of Device Screen)
        /// This callback is used to notify for specific events
        /// </summary>
        private readonly IHostServicesCallback hostServicesCallback;

        /// <summary>
        /// Reference to the IIsMarkedForTransferParameterHostCallback instance which is used to notify
        /// about whether a parameter is marked for bulk edit or not.
        /// </summary>
        protected IIsMarkedForTransferParameterHostCallback IsMarkedForTransferParameterHostCallback;

        /// <summary>
        /// Indicates whether this instance is disposed or not.
        /// </summary>
        private bool isDisposed;

        /// <summary>
        /// Messenger
        /// </summary>
        private IDeviceMessenger messenger;
        #endregion

        /// <summary>
        /// Gets or sets Messenger
        /// </summary>
        public IDeviceMessenger Messenger
        {
            get
            {
                return this.messenger;
            }

            set
            {
                this.messenger = value;
            }
        }

        /// <summary>
        /// Gets Member Name
        /// </summary>
        public MessengerName MemberName
        {
            get
            {
                return MessengerName.HostServices;
            }
        }

        /// <summary>
        /// Initializes a new instance of the HostServices class.
        /// </summary>
        /// <param name="logger">The referance of the ILogger for logging exceptions, messages, etc</param>
        /// <param name="errorHandler">Referene of the Devicescreen Error Handler.</param>
        /// <param name="messenger">Messenger</param>
        /// <param name="rendererBootstrapper">
        /// The Renderer bootstrapper object implement the IRendererBootstrapper interface.
        /// </param>
        /// <param name="rendererBehavior">
        /// The Renderer behavior object that implements the IRendererBehavior interface.
        /// </param>
        /// <param name="parentContent">Parent window of the device screen</param>
        /// <param name="callback">The reference of the IHostServicesCallback.</param>
        public HostServices(ILogger logger, IDeviceScreenErrorHandler errorHandler, IDeviceMessenger messenger, IRendererBootstrapper rendererBootstrapper, IRendererBehavior rendererBehavior, IContent parentContent, IHostServicesCallback callback)
            : base(logger, errorHandler)
        {
            if (messenger == null)
            {
                throw new ArgumentNullException(nameof(messenger));
            }

            if (rendererBootstrapper == null)
            {
                throw new ArgumentNullException(nameof(rendererBootstrapper));
            }

            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            // Registration happens before the fields below are assigned.
            messenger.Register(this);
            this.RendererBootstrapper = rendererBootstrapper;
            this.RendererBehavior = rendererBehavior;
            this.ParentContent = parentContent;
            this.hostServicesCallback = callback;
        }

        /// <summary>
        /// When edit display content is in progress, this API would be called by Renderer code.
        /// </summary>
        /// <param name="isEditInProgress">A boolean parameter which states whether edit is in progress or not.</param>
        public void Notify(bool isEditInProgress)
        {
            // Passed straight through to the device screen callback, which the constructor
            // guarantees is not null.
            this.hostServicesCallback.NotifyEditInProgress(isEditInProgress);
        }

        /// <summary>
        /// The Invoke for IUid Operates on a thread from thread pool.
        /// Encountering an exception shall not impact the DCG and the other operations.
        /// </summary>
        /// <param name="uid">The IUid instance.</param>
        public void Invoke(IUid uid)
        {
            // Any failure is logged with Ignore and swallowed, so the renderer never sees an
            // exception from this call.
            try
            {
                this.HandleInvokeCallBack(uid, null);
            }
            catch (Exception exception)
            {
                this.ErrorHandler.HandleError(this.GetType().Name, nameof(this.Invoke), DeviceScreenResource.ErrorOnInvoke, exception, ErrorDisposition.Log, null);
            }
        }

        /// <summary>
        /// Launches the edit display window for the given IUidEditDisplay.
        /// </summary>
        /// <param name="uidEditDisplay">The IUidEditDisplay instance</param>
        /// <param name="isReadOnly">Indicates whether the content of this edit display is read only or not.</param>
        public virtual void Invoke(IUidEditDisplay uidEditDisplay, bool isReadOnly)
        {
            // Unlike the other Invoke overloads, a failure here is logged with Reset and rethrown
            // to the caller.
            try
            {
                if (null == uidEditDisplay)
                {
                    throw new ArgumentNullException(nameof(uidEditDisplay));
                }

                // The edit display is sent straight to the host, bypassing the type mapping in
                // HandleInvokeCallBack.
                SubWindowMessage message = new SubWindowMessage()
                {
                    LaunchItemType = LaunchItemType.EditDisplay,
                    LayoutFormat = LayoutFormat.Default,
                    UidEditDisplay = uidEditDisplay,
                    RendererBootstrapper = this.RendererBootstrapper,
                    IsEditDisplayReadOnly = isReadOnly,
                    DeviceScreenViewModel = this.ParentContent,
                    RendererBehavior = this.RendererBehavior,
                    MarkedForTransferParameterHostCallback = this.IsMarkedForTransferParameterHostCallback
                };
                // Sent on the calling thread, not queued, so the window launch starts before this
                // method returns.
                this.Messenger.Send(MessengerName.DeviceScreenHost, MessageType.LaunchWindow, message);
            }
            catch (Exception ex)
            {
                this.ErrorHandler.HandleError(this.GetType().Name, nameof(this.Invoke), DeviceScreenResource.ErrorOnInvoke, ex, ErrorDisposition.Log, null);
                // The original exception is replaced by one carrying only the handler's rethrow
                // message.
                throw new Exception(this.ErrorHandler.ExceptionMessageReThrow);
            }
        }

        /// <summary>
        /// The Invoke for IUIdBase Operates on a thread from thread pool.
        /// Encountering an exception shall not impact the DCG and the other operations.
        /// </summary>
        /// <param name="uidBase">The UIDBase instance</param>
        public void Invoke(IUidBase uidBase)
        {
            // Failures are swallowed the same way as for the IUid overload.
            try
            {
                this.HandleInvokeCallBack(null, uidBase);
            }
            catch (Exception exception)
            {
                this.ErrorHandler.HandleError(this.GetType().Name, nameof(this.Invoke), DeviceScreenResource.ErrorOnInvoke, exception, ErrorDisposition.Log, null);
            }
        }

        /// <summary>
        /// Initiates an asynchronous call, run a worker thread which launches the Write as one window.
        /// This method Operates on a thread from thread pool.
        /// </summary>
        /// <param name="writeAsOneSpecifier">Write specifier</param>
        /// <param name="callback">Callback method to be invoked when the operation is completed</param>
        /// <param name="state">The state of the asynchronous operation</param>
        /// <returns>AsyncResult returned to the caller, on this caller closed the window</returns>
        public IAsyncResult BeginInvokeWriteAsOneWindow(IWriteAsOneSpecifier writeAsOneSpecifier, AsyncCallback callback, object state)
        {
            AsyncResult<Status> writeAsOneResult = new AsyncResult<Status>(callback, state);
            try
            {
                // The tuple carries both the async result and the specifier because the worker
                // receives one argument; InvokeWriteAsOneWindow unpacks it in the same order and
                // type, so any change here must be matched there.
                this.QueueWork(new Tuple<AsyncResult<Status>, IWriteAsOneSpecifier>(writeAsOneResult, writeAsOneSpecifier), this.InvokeWriteAsOneWindow, (args) => { });
            }
            catch (Exception exception)
            {
                // If queuing fails, the result is completed right away with an Unknown status, so
                // the caller's callback still fires and EndInvokeWriteAsOneWindow has a finished
                // result to read.
                writeAsOneResult.SetAsCompleted(new Status(null, StatusType.Unknown, false), null, true);
                this.ErrorHandler.HandleError(this.GetType().Name, nameof(this.Invoke), DeviceScreenResource.ErrorOnInvoke, exception, ErrorDisposition.Log, null);
            }

            return writeAsOneResult;
        }

        /// <summary>
        /// Launches the Write As One window with the data passed in the worker arguments.
        /// </summary>
        /// <param name="args">The DoWorkEventArgs that contains the data related tothis event.</param>
        public virtual void InvokeWriteAsOneWindow(DoWorkEventArgs args)
        {
            try
            {
                if (args == null)
                {
                    throw new ArgumentNullException(nameof(args));
                }

                // An argument that is not exactly this tuple type is treated like a missing
                // argument and ends in the catch below, which logs and ignores it.
                if (!(args.Argument is Tuple<AsyncResult<Status>, IWriteAsOneSpecifier> tuple))
                {
                   throw new ArgumentNullException(nameof(args));
                }

                var writeAsOneResult = tuple.Item1;
                var writeAsOne = tuple.Item2;

                // The async result travels inside the message, so completing it is left to whoever
                // handles the launch window message; this method completes it only on a failure.
                SubWindowMessage message = new SubWindowMessage()
                {
                    LaunchItemType = LaunchItemType.WriteAsOne,
                    LayoutFormat = LayoutFormat.WriteAsOne,
                    Uid = null,
                    UidBase = null,
                    ParameterBase = writeAsOne.UidNode,
                    RendererBootstrapper = this.RendererBootstrapper,
                    DeviceScreenViewModel = this.ParentContent,
                    ParameterChangeNotificationCallback = writeAsOne.ParameterChangeNotificationCallback,
                    AsyncResult = writeAsOneResult,
                    RendererBehavior = writeAsOne.RendererBehavior,
                    MarkedForTransferParameterHostCallback = this.IsMarkedForTransferParameterHostCallback,
                };

                this.Messenger.Send(MessengerName.DeviceScreenHost, MessageType.LaunchWindow, message);
            }
            catch (Exception exception)
            {
                this.ErrorHandler.HandleError(this.GetType().Name, nameof(this.InvokeWriteAsOneWindow), "Failed to launch Write As One window!", exception, ErrorDisposition.Log);
                (args?.Argument as Tuple<AsyncResult<Status>, IWriteAsOneSpecifier>)?.Item1?.SetAsCompleted(new Status(null, StatusType.Unknown, false), null, false);
            }
        }

        /// <summary>
        /// Operates on a thread from the thread pool. An Ends the asynchronous request of opening the write as one window.
        /// Encountering an exception shall not impact the DCG and the other operations.
        /// </summary>
        /// <param name="asyncResult">The result of the asynchronous operation</param>
        /// <returns>Status of window opened and user made the selection</returns>
        public Status EndInvokeWriteAsOneWindow(IAsyncResult asyncResult)
        {
            Status retStatus;
            try
            {
                // A cast failure or a failure inside EndInvoke both end in the catch, so this
                // method never throws and never logs; callers only see an Unknown status.
                retStatus = ((AsyncResult<Status>)asyncResult).EndInvoke();
            }
            catch (Exception)
            {
                retStatus = new Status(null, StatusType.Unknown, false);
            }

            return retStatus;
        }

        /// <summary>
        /// This callback handles renderer errors and notify it to the DeviceScreenView model to report.
        /// </summary>
        /// <param name="errorNotification">The error notification object with the details of the error.</param>
        public void OnRendererError(IErrorNotification errorNotification)
        {
            // Forwarded without handling here; reporting is left to the device screen callback.
            this.hostServicesCallback.OnRendererError(errorNotification);
        }

        /// <summary>
        /// Operates on a thread from thread pool. An Initiates an asynchronous call to launch the actions.
        /// Encountering an exception shall not impact the DCG and the other operations.
        /// </summary>
        /// <param name="clientInvokeActionSpecifier">Encapsulates the specific action launched from the renderer code.</param>
        /// <param name="callback">The callback to be invoked when the action is completed</param>
        /// <param name="state">The AsyncState object used to track the status of an operation</param>
        /// <returns>The AsyncResult that tracks the launched action.</returns>
        public IAsyncResult BeginInvokeActions(ClientInvokeActionSpecifier clientInvokeActionSpecifier, AsyncCallback callback, object state)
        {
            // These checks sit outside the try block, so a null specifier or callback reaches the
            // caller as an exception instead of a completed Unknown result.
            if (clientInvokeActionSpecifier == null)
            {
                throw new ArgumentNullException(nameof(clientInvokeActionSpecifier));
            }

            if (callback == null)
            {
                throw new ArgumentNullException(nameof(callback));
            }

            try
            {
                // The result is handed to the caller at once, while the message carrying it is
                // sent later on a worker, so the caller's callback depends on the receiver
                // completing it.
                AsyncResult<Status> invokeActionsResult = new AsyncResult<Status>(callback, state);
                UidActionMessage actionMessage = new UidActionMessage()
                {
                    RendererBootstrapper = this.RendererBootstrapper,
                    RendererBehavior = clientInvokeActionSpecifier.RendererBehavior,
                    ClientInvokeActionSpecifier = clientInvokeActionSpecifier,
                    AsyncResult = invokeActionsResult,
                    SubWindowContent = this.ParentContent
                };

                // No worker argument is needed because the lambda captures the specifier and the
                // prepared message.
                this.QueueWork(null, (args) => this.TriggerUserActions(clientInvokeActionSpecifier, actionMessage), (args) => { });
                return invokeActionsResult;
            }
            catch (Exception exception)
            {
                this.ErrorHandler.HandleError(this.GetType().Name, nameof(this.BeginInvokeActions), "Error encountered while executing method", exception, ErrorDisposition.Log);
                // On failure a new result is created and completed with Unknown status, so the
                // caller still gets a finished IAsyncResult whose callback has run.
                AsyncResult<Status> invokeActionsResult = new AsyncResult<Status>(callback, state);
                invokeActionsResult.SetAsCompleted(new Status(null, StatusType.Unknown, false), null, true);
                return invokeActionsResult;
            }
        }

        /// <summary>
        /// Ends the asynchronous request of opening the subwindow.
        /// </summary>
        /// <param name="asyncResult">Async status of call</param>
        /// <returns>Status for the call</returns>
        public Status EndInvokeActions(IAsyncResult asyncResult)
        {
            try
            {
                // Only results made by BeginInvokeActions are accepted; any other IAsyncResult is
                // logged and answered with an Unknown status instead of throwing.
                if (!(asyncResult is AsyncResult<Status>))
                {
                    throw new System.IO.InvalidDataException(nameof(asyncResult));
                }

                return ((AsyncResult<Status>)asyncResult).EndInvoke();
            }
            catch (Exception e)
            {
                this.ErrorHandler.HandleError(this.GetType().Name, nameof(this.EndInvokeActions), "Error encountered while executing method", e, ErrorDisposition.Log);
            }

            // Reached only after the catch, so an Unknown status always means the end call failed
            // and was logged.
            return new Status(null, StatusType.Unknown, false);
        }

        /// <summary>
        /// This method checks the ClientInvokeActionSpecifier to check whether the action is a UserAction or SPAction.
        /// If it is a user action, OpenUserAction is trigeered with the corresponding data; else CreateDiscreetActionView
        /// is invoked.
        /// </summary>
        /// <param name="inputClientInvokeActionSpecifier">Specifier that contains data captured from the Renderer that
        /// is required for system action or user action processing</param>
        /// <param name="actionMessage">Message which contains all relevant information to launch the action.</param>
        private void TriggerUserActions(ClientInvokeActionSpecifier inputClientInvokeActionSpecifier, UidActionMessage actionMessage)
        {
            try
            {
                // Only UserInvokeActionSpecifier goes to OpenUserAction; every other specifier
                // type, including ones added later, goes to CreateDiscreetActionView.
                if (inputClientInvokeActionSpecifier is UserInvokeActionSpecifier)
                {
                    this.Messenger.Send(MessengerName.DeviceScreenHost, MessageType.OpenUserAction, actionMessage);
                }
                else
                {
                    this.Messenger.Send(MessengerName.DeviceScreenHost, MessageType.CreateDiscreetActionView, actionMessage);
                }
            }
            catch (Exception e)
            {
                this.ErrorHandler.HandleError(this.GetType().Name, nameof(this.TriggerUserActions), "Error encountered while executing method", e, ErrorDisposition.Log);
                actionMessage.AsyncResult?.SetAsCompleted(new Status(null, StatusType.Unknown, false), null, false);
            }
        }

        /// <summary>
        /// Opens an UIP window.
        /// </summary>
        /// <param name="uipId">UIP id</param>
        /// <param name="uipLabel">UIP label</param>
        public virtual void InvokeUip(Guid uipId, string uipLabel)
        {
            // An empty id is logged and the call returns without sending anything; the label is
            // passed on unchecked and may be null.
            if (Guid.Empty == uipId)
            {
                this.ErrorHandler.HandleError(this.GetType().Name, nameof(this.InvokeUip), "UipId is null or empty", ErrorDisposition.Log);
                return;
            }

            var launchUipMessage = new LaunchUipMessage(uipId, uipLabel, this.ParentContent, UipContext.None);
            this.Messenger.Send(MessengerName.DeviceScreenHost, MessageType.LaunchUipWindow, launchUipMessage);
        }

        /// <summary>
        /// Determines the launch item type of the given Uid/UidBase and queues a request to launch the
        /// corresponding window.
        /// </summary>
        /// <param name="uid">The IUid instance.</param>
        /// <param name="uidBase">The IUidBase instance.</param>
        /// <param name="parameterChangeNotificationCallback">ParameterChangeNotificationCallback instance.</param>
        protected virtual void HandleInvokeCallBack(IUid uid, IUidBase uidBase, IParameterValueChangeNotificationCallback parameterChangeNotificationCallback = null)
        {
            // At least one of the two must be set; the checks below let uidBase decide the launch
            // type when both are given.
            if ((null == uid) && (null == uidBase))
            {
                throw new ArgumentException("uid and uidBase cannot be both null!");
            }

            try
            {
                // Other is kept only when neither object matches any of the interfaces tested
                // below.
                LaunchItemType launchItemType = LaunchItemType.Other;
                // The layout is always Default here; other layouts are chosen only by the
                // dedicated launch methods.
                LayoutFormat layoutFormat = LayoutFormat.Default;
                // The checks are not exclusive: an object that implements several interfaces takes
                // the type of the last matching check, so reordering them changes the result.
                if (null != uid)
                {
                    if (uid is IUidDialog)
                    {
                        launchItemType = LaunchItemType.Dialog;
                    }

                    if (uid is IUidEditDisplay)
                    {
                        launchItemType = LaunchItemType.EditDisplay;
                    }

                    if (uid is IUidWindow)
                    {
                        launchItemType = LaunchItemType.Window;
                    }

                    if (uid is IUidMenu)
                    {
                        launchItemType = LaunchItemType.Window;
                    }

                    if (uid is IUidAction)
                    {
                        launchItemType = LaunchItemType.Action;
                    }
                }

                // This block runs after the uid block, so for the same object the uidBase result
                // replaces the uid result.
                if (null != uidBase)
                {
                    if (uidBase is IUidDialog)
                    {
                        launchItemType = LaunchItemType.Dialog;
                    }

                    if (uidBase is IUidEditDisplay)
                    {
                        launchItemType = LaunchItemType.EditDisplay;
                    }

                    if (uidBase is IUidWindow)
                    {
                        launchItemType = LaunchItemType.Window;
                    }

                    if (uidBase is IUidMenu)
                    {
                        launchItemType = LaunchItemType.Window;
                    }

                    if (uidBase is IUidAction)
                    {
                        launchItemType = LaunchItemType.Action;
                    }

                    if (uidBase is IUidChart)
                    {
                        launchItemType = LaunchItemType.Graph;
                    }

                    if (uidBase is IUidGraph)
                    {
                        launchItemType = LaunchItemType.Graph;
                    }

                    if (uidBase is IUidGrid)
                    {
                        launchItemType = LaunchItemType.Graph;
                    }

                    if (uidBase is IUidImage)
                    {
                        launchItemType = LaunchItemType.Graph;
                    }

                    // Being last, a parameter check wins over every earlier match and turns the
                    // launch into a Dialog.
                    if (uidBase is IUidParameter)
                    {
                        launchItemType = LaunchItemType.Dialog;
                    }
                }

                // The bulk-edit callback is read now, so a callback set later by
                // UpdateBulkEditParameterHostCallBack only reaches messages built after that call.
                SubWindowMessage message = new SubWindowMessage()
                {
                    LaunchItemType = launchItemType,
                    LayoutFormat = layoutFormat,
                    Uid = uid,
                    UidBase = uidBase,
                    RendererBootstrapper = this.RendererBootstrapper,
                    RendererBehavior = this.RendererBehavior,
                    DeviceScreenViewModel = this.ParentContent,
                    ParameterChangeNotificationCallback = parameterChangeNotificationCallback,
                    MarkedForTransferParameterHostCallback = this.IsMarkedForTransferParameterHostCallback
                };

                // Without a messenger the message is built but never queued, and no error is
                // raised.
                if (this.Messenger != null)
                {
                    // Sending on a worker means failures of the send itself are not caught by the
                    // catch below.
                    this.QueueWork(null, (args) => this.Messenger.Send(MessengerName.DeviceScreenHost, MessageType.LaunchWindow, message), (args) => { });
                }
            }
            catch (Exception e)
            {
                // Logged with Reset and then rethrown with the handler's generic message, so the
                // original exception reaches the caller only through the handler's log.
                this.ErrorHandler.HandleError(this.GetType().Name, nameof(this.HandleInvokeCallBack), DeviceScreenResource.ErrorOnInvoke, e, ErrorDisposition.Log);
                throw new Exception(this.ErrorHandler.ExceptionMessageReThrow);
            }
        }

        /// <summary>
        /// This method is used to on boarding the bulk edit api. This method will assign the bulk edit callback
        /// to renderer.
        /// </summary>
        /// <param name="isMarkedForTransferParameterHostCallback">Instance of the object that has implemented
        /// <see cref="IIsMarkedForTransferParameterHostCallback"/> interface which will be
        /// used to notify the parameter whether it is marked for bulk edit or not.</param>
        public void UpdateBulkEditParameterHostCallBack(IIsMarkedForTransferParameterHostCallback isMarkedForTransferParameterHostCallback)
        {
            // Null is refused, so once set the callback can be replaced but never cleared through
            // this method.
            if (isMarkedForTransferParameterHostCallback == null)
            {
                throw new ArgumentNullException(nameof(isMarkedForTransferParameterHostCallback));
            }

            this.IsMarkedForTransferParameterHostCallback = isMarkedForTransferParameterHostCallback;
        }

        /// <summary>
        /// This method is used to implement the IMessengerMember interface. This method is used to send and receive
        /// messages on an internal messenger.
        /// </summary>
        /// <param name="type">Type of Message.</param>
        /// <param name="message">Message Object.</param>
        public void Receive(MessageType type, object message)
        {
            // Currently no messages being supported by this class.
        }

        /// <summary>
        /// This method is used to raise the parameter that is marked for edit as checked to device screen host.
        /// </summary>
        /// <param name="parameter">Instance of the parameter that is marked for edit</param>
        public async Task ParameterMarkedForEditCheckedAsync(IParameterViewModel parameter)
        {
            // Until a bulk-edit callback has been set, marking a parameter does nothing and the
            // task completes at once.
            if (this.IsMarkedForTransferParameterHostCallback != null)
            {
                // ConfigureAwait(false) lets the continuation run off the UI context, so nothing
                // after the await may touch WPF objects.
                await this.IsMarkedForTransferParameterHostCallback.ParameterMarkedForEditCheckedAsync(parameter).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// This method is used to raise the parameter that is marked for edit as unchecked to device screen host.
        /// </summary>
        /// <param name="parameter">Instance of the parameter that is unchecked for edit</param>
        public async Task ParameterMarkedForEditUncheckedAsync(IParameterViewModel parameter)
        {
            // Same rule as for checking: with no callback set this is a no-op.
            if (this.IsMarkedForTransferParameterHostCallback != null)
            {
                await this.IsMarkedForTransferParameterHostCallback.ParameterMarkedForEditUncheckedAsync(parameter).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Disposes the unmanaged resources.
        /// </summary>
        /// <param name="disposing">If disposing equals true, it disposes the managed and unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // The flag is set before base.Dispose, so a second call skips both unregistering and
            // the base dispose.
            if (!this.isDisposed)
            {
                if (disposing)
                {
                    // Unregistering only on the managed path; the messenger may already be gone
                    // during finalization.
                    this.Messenger?.Unregister(this);
                }

                this.isDisposed = true;
                base.Dispose(disposing);
            }
        }
    }
}
