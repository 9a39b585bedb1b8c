/*
 * Hosts one DTM user-interface plugin for a device in a WPF view model, and also acts as the
 * frame's IFrameUi by forwarding message boxes, progress displays and nested UIP open and close
 * requests to injected services. InitializeAsync loads the control from the UIP path.
 * OnLoadDtmUiAsync then sets up the DTM UI function and initialises it on the dispatcher,
 * recording LoadingError and a user-facing ErrorMessage on failure. Closing runs in stages:
 * invoking the close-me handler given to Init marks the state Closing and notifies the closing
 * callback, CloseAsync starts BeginClose only in that state, and CompleteClose ends in Deactivated
 * or falls back to Ready. Progress reported during close updates the progress view model stored by
 * ShowProgress, and both sides share one lock. The Begin/End pairs wrap task-based service calls
 * in AsyncResult objects, and the End methods throw rather than wait on the dispatcher thread.
 */
namespace Velledex.CCS.UipHosting.UipRenderer.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;

    using Velledex.CCS.Common.Async;
    using Velledex.CCS.Common.Contexts;
    using Velledex.CCS.Common.Data;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.Common.Status;
    using Velledex.CCS.UipHosting.Interfaces;
    using Velledex.CCS.UipHosting.UipRenderer.Common;
    using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
    using Velledex.CCS.UipHosting.UipRenderer.Logging;
    using Velledex.UIPHosting;

    using Fdi;
    using Fdi.DeviceAccess;
    using Fdi.Dtm.Ui;
    using Fdi.Frame;
    using Fdi.Frame.Ui;

    /// <summary>
    /// One instance serves one UIP instance of one device: deviceId, uipInstanceId and
    /// uipInformation.Id are stamped on every log entry it writes.
    /// </summary>
    public class UipRendererViewModel : BaseViewModel, IUipRendererViewModel, IDisposable, IFrameUi
    {
        private readonly SystemId deviceId;
        private readonly IUipInstanceId uipInstanceId;
        private readonly string label;
        private readonly IUipInformation uipInformation;
        private readonly IUipControlService uipControlService;
        private readonly IUipMessageBoxService uipMessageBoxService;
        private readonly IUipProgressService uipProgressService;
        private readonly IUipProgressModelFactory uipProgressModelFactory;
        private readonly IDtmUiService dtmUiService;
        private readonly IUipErrorCallback uipErrorCallback;
        private readonly IUipClosingCallback uipClosingCallback;
        private readonly IDeviceAccess deviceAccess;
        /// <summary>
        /// Passed unchanged to dtmUiFunction.Init; the constructor does not null-check it.
        /// </summary>
        private readonly Context context;
        /// <summary>
        /// Its LanguageName is the only member read here, and OnLoadDtmUiAsync turns it into both
        /// the RegionInfo and the CultureInfo handed to Init.
        /// </summary>
        private readonly CallContext callContext;
        /// <summary>
        /// Copied onto dtmUiFunction.TraceLevel before Init runs.
        /// </summary>
        private readonly TraceEventTypes traceLevel;
        private readonly IUipErrorCodeMessageService uipErrorCodeMessageService;
        /// <summary>
        /// Guards progressViewModel, which is written by OnShowProgressAsync on a pool thread and
        /// read by OnClosingProgressCallback on whatever thread the DTM reports progress from.
        /// </summary>
        private readonly object progressModelLock = new object();

        /// <summary>
        /// Set only through the UipControl property so that bindings see the change.
        /// </summary>
        private FrameworkElement uipControl;

        /// <summary>
        /// Starts null; OnLoadDtmUiAsync adds OnCloseMeRequested and passes the resulting delegate
        /// to Init as the way the DTM asks to be closed.
        /// </summary>
        private CloseMeRequestHandler closeMeRequestHandler;
        /// <summary>
        /// Filled in the constructor with OnClosingProgressCallback and handed to BeginClose, so
        /// close progress flows back into this object.
        /// </summary>
        private ProgressCallback progressCallback;

        /// <summary>
        /// Null until ShowProgress has completed; OnClosingProgressCallback skips the update while
        /// it is null.
        /// </summary>
        private IUipProgressViewModel progressViewModel;

        private UipRendererState state;
        /// <summary>
        /// Null until InitializeAsync gets a successful result; OnLoadDtmUiAsync, CloseAsync and
        /// CompleteClose dereference it, so they depend on that success.
        /// </summary>
        private IDtmUiFunction dtmUiFunction;
        private string errorMessage;

        /// <summary>
        /// Every argument except uipInformation, logger, context, traceLevel and dispatcher is
        /// checked for null here; logger and dispatcher go straight to the base class.
        /// </summary>
        public UipRendererViewModel(
            SystemId deviceId,
            IUipInstanceId uipInstanceId,
            IUipInformation uipInformation,
            IUipControlService uipControlService, 
            IUipMessageBoxService uipMessageBoxService,
            IUipProgressService uipProgressService,
            IUipProgressModelFactory uipProgressModelFactory,
            IDtmUiService dtmUiService, 
            ILogger logger,
            Context context,
            CallContext callContext,
            TraceEventTypes traceLevel, 
            IDeviceAccess deviceAccess, 
            string label, 
            IUipErrorCallback uipErrorCallback,
            IUipClosingCallback uipClosingCallback,
            System.Windows.Threading.Dispatcher dispatcher,
            IUipErrorCodeMessageService uipErrorCodeMessageService) 
            : base(dispatcher, logger)
        {
            // The checks run before any field is set, so a null argument throws
            // ArgumentNullException directly, not the wrapped exception from the catch below.
            if (label == null)
            {
                throw new ArgumentNullException("label");
            }

            if (uipInstanceId == null)
            {
                throw new ArgumentNullException("uipInstanceId");
            }

            if (deviceId == null)
            {
                throw new ArgumentNullException("deviceId");
            }

            if (deviceAccess == null)
            {
                throw new ArgumentNullException("deviceAccess");
            }

            if (uipControlService == null)
            {
                throw new ArgumentNullException("uipControlService");
            }


            if (uipMessageBoxService == null)
            {
                throw new ArgumentNullException("uipMessageBoxService");
            }

            if (uipProgressService == null)
            {
                throw new ArgumentNullException("uipProgressService");
            }

            if (uipProgressModelFactory == null)
            {
                throw new ArgumentNullException("uipProgressModelFactory");
            }

            if (dtmUiService == null)
            {
                throw new ArgumentNullException("dtmUiService");
            }

            if (uipErrorCallback == null)
            {
                throw new ArgumentNullException("uipErrorCallback");
            }

            if (uipClosingCallback == null)
            {
                throw new ArgumentNullException("uipClosingCallback");
            }

            if (callContext == null)
            {
                throw new ArgumentNullException("callContext");
            }

            if (uipErrorCodeMessageService == null)
            {
                throw new ArgumentNullException("uipErrorCodeMessageService");
            }

            // Any failure while storing state is wrapped in a plain Exception whose inner
            // exception is the cause.
            try
            {
                //Initialize to Initializing state
                this.State = UipRendererState.Initializing;

                this.label = label;
                this.deviceId = deviceId;
                this.uipInformation = uipInformation;
                this.uipInstanceId = uipInstanceId;
                this.uipErrorCallback = uipErrorCallback;
                this.uipClosingCallback = uipClosingCallback;

                this.context = context;
                this.callContext = callContext;
                this.uipControlService = uipControlService;
                this.uipMessageBoxService = uipMessageBoxService;
                this.uipProgressModelFactory = uipProgressModelFactory;
                this.dtmUiService = dtmUiService;
                this.uipProgressService = uipProgressService;
                this.deviceAccess = deviceAccess;
                this.traceLevel = traceLevel;
                this.uipErrorCodeMessageService = uipErrorCodeMessageService;

                // Subscribing here means progressCallback is never null when CloseAsync passes it
                // to BeginClose, unless Dispose has removed the handler.
                this.progressCallback += OnClosingProgressCallback;
            }
            catch (Exception ex)
            {
                // Callers see a generic Exception; the original is kept as InnerException.
                throw new Exception("Failed to create instance of UipRendererViewModel", ex);
            }
        }

        #region Implement IFrameUi

        /// <summary>
        /// ShowMessageBox Overload 1
        /// </summary>
        public MessageBoxResult ShowMessageBox(
            string messageBoxText, 
            string caption, 
            MessageBoxButton button, 
            MessageBoxImage icon,
            MessageBoxResult defaultResult)
        {
            try
            {
                // Forwards all five arguments unchanged to the message box service and blocks the
                // calling thread until the user answers.
                var awaiter = this.uipMessageBoxService.ShowMessageBoxAsync(
                            messageBoxText,
                            caption,
                            button,
                            icon,
                            defaultResult).GetAwaiter();

                // GetResult rethrows the service's own exception rather than an
                // AggregateException, so the catch sees the original type and message.
                return awaiter.GetResult();
            }
            catch (Exception ex)
            {
                //Log History Log Entry to Log the exception encountered
                var log =
                    new UipRendererViewModelLogEntry(
                        "An exception occurred while processing the ShowMessageBox method...",
                        this.deviceId,
                        this.uipInformation.Id,
                        System.Diagnostics.TraceEventType.Error);
                // The original exception is attached to the log entry so the full stack survives
                // even though the caller only gets the FDI wrapper.
                log.ExtendedProperties.Add("Exception", ex);
                this.Logger.Log(log);

                //Convert the exception to FdiUnexpectedErrorException and re-throw the exception
                throw new FdiUnexpectedErrorException(ex.Message, ex);
            }
        }

        /// <summary>
        /// ShowMessageBox Overload 2
        /// </summary>
        public MessageBoxResult ShowMessageBox(
            string messageBoxText, 
            string caption, 
            MessageBoxButton button,
            MessageBoxImage icon)
        {
            try
            {
                // Same as the first overload without a default result; the service decides which
                // result applies.
                var awaiter = this.uipMessageBoxService.ShowMessageBoxAsync(
                            messageBoxText,
                            caption,
                            button,
                            icon).GetAwaiter();

                return awaiter.GetResult();
            }
            catch (Exception ex)
            {
                //Log History Log Entry to Log the exception encountered
                var log =
                    new UipRendererViewModelLogEntry(
                        "An exception occurred while processing the ShowMessageBox method...",
                        this.deviceId,
                        this.uipInformation.Id,
                        System.Diagnostics.TraceEventType.Error);
                log.ExtendedProperties.Add("Exception", ex);
                this.Logger.Log(log);

                //Convert the exception to FdiUnexpectedErrorException and re-throw the exception
                throw new FdiUnexpectedErrorException(ex.Message, ex);
            }
        }

        /// <summary>
        /// ShowMessageBox Overload 3
        /// </summary>
        public MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button)
        {
            // Only returned if no exception occurs, and in that case it is overwritten by the
            // service result first.
            var result = MessageBoxResult.None;

            try
            {
                // Blocks until the service completes; a failure skips the return below and leaves
                // by the catch.
                result = this.uipMessageBoxService.ShowMessageBoxAsync(
                            messageBoxText,
                            caption,
                            button).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                //Log History Log Entry to Log the exception encountered
                var log =
                    new UipRendererViewModelLogEntry(
                        "An exception occurred while processing the ShowMessageBox method...",
                        this.deviceId,
                        this.uipInformation.Id,
                        System.Diagnostics.TraceEventType.Error);
                log.ExtendedProperties.Add("Exception", ex);
                this.Logger.Log(log);

                //Convert the exception to FdiUnexpectedErrorException and re-throw the exception
                throw new FdiUnexpectedErrorException(ex.Message, ex);
            }

            return result;
        }

        /// <summary>
        /// ShowMessageBox Overload 4
        /// </summary>
        public MessageBoxResult ShowMessageBox(string messageBoxText, string caption)
        {
            try
            {
                // Text and caption only; button and icon choice are left to the service.
                var awaiter = this.uipMessageBoxService.ShowMessageBoxAsync(
                            messageBoxText,
                            caption).GetAwaiter();

                return awaiter.GetResult();
            }
            catch (Exception ex)
            {
                //Log History Log Entry to Log the exception encountered
                var log =
                    new UipRendererViewModelLogEntry(
                        "An exception occurred while processing the ShowMessageBox method...",
                        this.deviceId,
                        this.uipInformation.Id,
                        System.Diagnostics.TraceEventType.Error);
                log.ExtendedProperties.Add("Exception", ex);
                this.Logger.Log(log);

                //Convert the exception to FdiUnexpectedErrorException and re-throw the exception
                throw new FdiUnexpectedErrorException(ex.Message, ex);
            }
        }

        /// <summary>
        /// ShowMessageBox Overload 5
        /// </summary>
        public MessageBoxResult ShowMessageBox(string messageBoxText)
        {
            try
            {
                // Text only; every other setting comes from the service.
                var awaiter = this.uipMessageBoxService.ShowMessageBoxAsync(
                            messageBoxText).GetAwaiter();
                return awaiter.GetResult();
            }
            catch (Exception ex)
            {
                //Log History Log Entry to Log the exception encountered
                var log =
                    new UipRendererViewModelLogEntry(
                        "An exception occurred while processing the ShowMessageBox method...",
                        this.deviceId,
                        this.uipInformation.Id,
                        System.Diagnostics.TraceEventType.Error);
                log.ExtendedProperties.Add("Exception", ex);
                this.Logger.Log(log);

                //Convert the exception to FdiUnexpectedErrorException and re-throw the exception
                throw new FdiUnexpectedErrorException(ex.Message, ex);
            }
        }

        /// <summary>
        /// ShowProgress...
        /// </summary>
        public IProgressUi ShowProgress(string message, CancelEventHandler cancelEventHandler)
        {
            try
            {
                // The factory builds the IProgressUi object that is both shown and returned, so
                // the caller and the progress service share the same instance.
                var progressUi = this.uipProgressModelFactory.Create(message, cancelEventHandler);
                // OnShowProgressAsync runs on a pool thread, so its continuation after the await
                // does not need the caller's synchronization context while the caller blocks here.
                var awaiter = Task.Run(() => OnShowProgressAsync(progressUi)).GetAwaiter();
                awaiter.GetResult();

                // Returned only after OnShowProgressAsync has stored the progress view model, so
                // close progress can update it from this point on.
                return progressUi;
            }
            catch (Exception ex)
            {
                //Log History Log Entry to Log the exception encountered
                var log =
                    new UipRendererViewModelLogEntry(
                        "An exception occurred while processing the ShowMessageBox method...",
                        this.deviceId,
                        this.uipInformation.Id,
                        System.Diagnostics.TraceEventType.Error);
                log.ExtendedProperties.Add("Exception", ex);
                this.Logger.Log(log);

                // Convert the exception to FdiUnexpectedErrorException and re-throw the exception
                throw new FdiUnexpectedErrorException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Returns the instance id of the hosted Uip
        /// </summary>
        public IUipInstanceId GetUipInstanceId()
        {
            return this.uipInstanceId;
        }

        #endregion

        #region Implement UipRenderer

        /// <summary>
        /// Every assignment raises PropertyChanged, even when the value is unchanged; Initializing,
        /// LoadingError, Closing, Deactivated and Ready are the values this class assigns.
        /// </summary>
        public UipRendererState State
        {
            get => this.state;
            set
            {
                this.state = value;
                this.OnPropertyChanged("State");
            }
        }

        /// <summary>
        /// Set once by InitializeAsync from the control service result; the view binds to it to
        /// show the plugin's element.
        /// </summary>
        public FrameworkElement UipControl
        {
            get => this.uipControl;
            set
            {
                this.uipControl = value;
                this.OnPropertyChanged("UipControl");
            }
        }

        /// <summary>
        /// IDtmUiFunction created and returned by the DTM
        /// </summary>
        public IDtmUiFunction DtmUiFunction => this.dtmUiFunction;

        /// <summary>
        /// Only this class and subclasses can set it; InitializeAsync and OnLoadDtmUiAsync fill it
        /// with text from the error code message service.
        /// </summary>
        public string ErrorMessage
        {
            get => this.errorMessage;
            protected set
            {
                this.RaiseAndSetIfChanged(nameof(ErrorMessage), ref this.errorMessage, value);
            }
        }

        /// <summary>
        /// Loads the control for uipInformation.Path, stores the control and its DTM UI function,
        /// then runs OnLoadDtmUiAsync. Every failure ends as a plain Exception with State
        /// LoadingError and a non-empty ErrorMessage.
        /// </summary>
        public async Task InitializeAsync(IFrame uipFrame)
        {
            try
            {
                //Use the factory to create the Dtm Control
                var result =
                    await this.uipControlService.GetUipControlInstanceAsync(this.uipInformation.Path);

                // The status decides the path: success continues to Init, anything else is logged
                // and turned into an exception.
                if (result.Status.IsSuccessful)
                {
                    // The control is published before Init runs, so the view may bind to it even
                    // if OnLoadDtmUiAsync fails afterwards.
                    this.UipControl = result.UipControl;
                    this.dtmUiFunction = result.DtmUiFunction;

                    // A failure here has already set LoadingError and the FailedToInitializeUip
                    // message, and then lands in the catch below.
                    await this.OnLoadDtmUiAsync(uipFrame);
                }
                else
                {
                    var log = 
                        new UipRendererViewModelLogEntry(
                        $"Failed to Initialize UipControl instance... {result.Status.StatusData}",
                        this.deviceId,
                        this.uipInformation.Id,
                        System.Diagnostics.TraceEventType.Error);
                    this.Logger.Log(log);
                    // LoadingError is set at once so the view reflects the failure before the
                    // message is chosen.
                    this.State = UipRendererState.LoadingError;

                    // An error code is translated only when StatusData carries a UipErrorCodes
                    // value. Any other status leaves ErrorMessage empty, so the catch below fills
                    // in UnknownError.
                    if (result.Status.StatusData is UipErrorCodes)
                    {
                        this.ErrorMessage = this.uipErrorCodeMessageService.GetErrorMessage((UipErrorCodes)result.Status.StatusData);
                    }

                    // This throw is caught by this method's own catch, which logs a second time
                    // and wraps it again, so the caller gets an Exception whose inner exception is
                    // this one.
                    throw new Exception(
                        "Failed to initialize the UipRendererViewModel... ");
                }
            }
            catch (Exception ex)
            {
                //Log History Log Entry to Log the exception encountered
                var log =
                    new UipRendererViewModelLogEntry(
                        "An exception occurred while Initializing the DtmUiControl... ",
                        this.deviceId,
                        this.uipInformation.Id,
                        System.Diagnostics.TraceEventType.Error);
                log.ExtendedProperties.Add("Exception", ex);
                this.Logger.Log(log);
                // Set again because the catch also handles failures thrown by
                // GetUipControlInstanceAsync or OnLoadDtmUiAsync, which reach here by other paths.
                this.State = UipRendererState.LoadingError;

                //We need to show some UI to the end user if the exception is thrown. 
                //E.g. UIP Control is not Loaded... 
                if (string.IsNullOrEmpty(this.ErrorMessage))
                {
                    this.ErrorMessage = this.uipErrorCodeMessageService.GetErrorMessage(UipErrorCodes.UnknownError);
                }

                // The wrapped exception keeps the cause: the status failure, a service exception,
                // or the rethrown Init failure.
                throw new Exception("Failed to initialize the UipRendererViewModel... ", ex);
            }
        }

        #endregion

        /// <summary>
        /// Configures the DTM UI function, subscribes the close-me handler, builds region and
        /// culture from the call context language, and runs Init on the dispatcher. Any failure
        /// sets LoadingError and the FailedToInitializeUip message and is rethrown.
        /// </summary>
        private async Task OnLoadDtmUiAsync(IFrame uipFrame)
        {
            try
            {
                // Trace level and label are set before Init, so they are in place when the DTM
                // initialises.
                this.dtmUiFunction.TraceLevel = this.traceLevel;
                this.dtmUiFunction.SystemGuiLabel = this.label;

                // The handler must be attached before Init, because Init receives the delegate
                // value as it stands at that moment.
                closeMeRequestHandler += OnCloseMeRequested;

                // Both objects are built from the same language name; a name RegionInfo or
                // CultureInfo does not accept throws an ArgumentException here, before Init is
                // reached.
                var cultureCodings = new RegionInfo(this.callContext.LanguageName);
                var culture = new System.Globalization.CultureInfo(this.callContext.LanguageName);

                // Init runs on this view model's dispatcher thread and is awaited, so an exception
                // thrown by Init comes back through this await into the catch.
                await this.Dispatcher.InvokeAsync(
                    () => this.dtmUiFunction.Init(
                        this.deviceAccess,
                        uipFrame,
                        this.closeMeRequestHandler,
                        this.context,
                        cultureCodings,
                        culture));
            }
            catch (Exception ex)
            {
                this.State = UipRendererState.LoadingError;
                // Any start-up failure, including a culture name error, is reported with the
                // FailedToInitializeUip text. InitializeAsync keeps that text because it is not
                // empty.
                this.ErrorMessage = this.uipErrorCodeMessageService.GetErrorMessage(UipErrorCodes.FailedToInitializeUip);

                //Log History Log Entry to Log the exception encountered
                var log =
                       new UipRendererViewModelLogEntry(
                           "An exception occurred while Initializing the DtmUiControl... ",
                           this.deviceId,
                           this.uipInformation.Id,
                           System.Diagnostics.TraceEventType.Error);
                log.ExtendedProperties.Add("Exception", ex);
                this.Logger.Log(log);

                // Rethrows with the original stack, so InitializeAsync wraps the real Init or
                // culture exception.
                throw;
            }
        }

        /// <summary>
        /// Starts the DTM's own close, but only when State is Closing, meaning the close-me handler
        /// has already run; in any other state it only logs. It returns a completed task at once;
        /// completion is reported later through onCloseCompletedCallback.
        /// </summary>
        public Task CloseAsync(IUipCloseCompletedCallback onCloseCompletedCallback)
        {
            try
            {
                UipRendererViewModelLogEntry log = null;
                log = new UipRendererViewModelLogEntry("CloseAsync was called...", deviceId, this.uipInformation.Id, System.Diagnostics.TraceEventType.Error);
                Logger.Log(log);

                // Guards against a close that the DTM did not ask for; calls in Initializing,
                // Ready or LoadingError do nothing more.
                if(this.State.Equals(UipRendererState.Closing))
                {
                    log = new UipRendererViewModelLogEntry("Initiating DtmUiFunction Close....", deviceId, this.uipInformation.Id, System.Diagnostics.TraceEventType.Information);
                    Logger.Log(log);

                    // Call the UiFunction Close Async Method
                    this.dtmUiFunction.BeginClose(this.progressCallback, OnCloseCompleted, onCloseCompletedCallback);
                }
            }
            catch (Exception ex)
            {
                //Log History Log Entry to Log the exception encountered
                var log =
                    new UipRendererViewModelLogEntry(
                        "An exception occurred while Closing the DtmUiFunction... ",
                        this.deviceId,
                        this.uipInformation.Id,
                        System.Diagnostics.TraceEventType.Error);
                log.ExtendedProperties.Add("Exception", ex);
                this.Logger.Log(log);
                this.State = UipRendererState.Ready;
            }


            // The task carries no outcome; BeginClose only starts the work, and results arrive in
            // OnCloseCompleted.
            return Task.CompletedTask;
        }

        /// <summary>
        /// Completion callback from BeginClose. CompleteClose must run on an STA thread, so a call
        /// from another thread is posted to the application dispatcher.
        /// </summary>
        private void OnCloseCompleted(IAsyncResult result)
        {
            var log = new UipRendererViewModelLogEntry("DtmUiFunction Close done.", deviceId, this.uipInformation.Id, System.Diagnostics.TraceEventType.Information);
            Logger.Log(log);

            // Post to the Dispatcher explicitly when the callback does not arrive on an STA thread.
            if (System.Threading.Thread.CurrentThread.GetApartmentState() != System.Threading.ApartmentState.STA)
            {
                // Render priority queues CompleteClose ahead of lower-priority dispatcher work;
                // the method returns at once, so nothing after this runs on the calling thread.
                Application.Current.Dispatcher.BeginInvoke(
                    System.Windows.Threading.DispatcherPriority.Render,
                    new Action(() =>
                        this.CompleteClose(result)));
                return;
            }

            this.CompleteClose(result); 
        }

        /// <summary>
        /// Finishes the close on the UI thread: calls EndClose, notifies the host callback, and
        /// sets Deactivated. If EndClose throws, State goes back to Ready and the host callback is
        /// not notified.
        /// </summary>
        private void CompleteClose(IAsyncResult result)
        {
           try
            {
                // CloseAsync passed onCloseCompletedCallback as the async state of BeginClose, so
                // it comes back here; a null state or another type leaves callback null.
                var callback = result.AsyncState as IUipCloseCompletedCallback;
                // EndClose comes before the notification, so an exception from it skips both the
                // notify and the Deactivated state.
                dtmUiFunction.EndClose(result);

                // Notify of Close Completed
                if (callback != null)
                {
                    // The returned task is not awaited, so a failure inside the host callback is
                    // not caught here.
                    callback.NotifyOnCloseCompletedAsync(true);
                }

                // Deactivated is set only after EndClose and the notification were started without
                // an exception.
                this.State = UipRendererState.Deactivated;
            }
            catch (Exception ex)
            {
                //Log History Log Entry to Log the exception encountered
                var log =
                    new UipRendererViewModelLogEntry(
                        "An exception occurred while executing EndClose() routine of the DtmUiFunction... ",
                        this.deviceId,
                        this.uipInformation.Id,
                        System.Diagnostics.TraceEventType.Error);
                log.ExtendedProperties.Add("Exception", ex);
                this.Logger.Log(log);

                // Ready lets a later close-me request start the cycle again.
                this.State = UipRendererState.Ready;
            }
        }

        /// <summary>
        /// OnClosingProgressCallback executes till dispose of viewmodel...
        /// </summary>
        private void OnClosingProgressCallback(ProgressInfo info)
        {
            // Logs every progress report, then copies message and percentage into the progress
            // view model. Failures are logged and swallowed so the DTM's close is never stopped by
            // a progress update.
            try
            {
                var log =
                       new UipRendererViewModelLogEntry(
                           $"Closing... Progress Message [{info.Message}], Percent Complete [{info.PercentComplete}%]",
                           this.deviceId,
                           this.uipInformation.Id,
                           System.Diagnostics.TraceEventType.Information);
                this.Logger.Log(log);

                // Takes the same lock as OnShowProgressAsync, so the null check and both
                // assignments see one consistent view model reference.
                lock (this.progressModelLock)
                {
                    if (this.progressViewModel != null)
                    {
                        this.progressViewModel.ProgressMessage = info.Message;
                        this.progressViewModel.ProgressValue = info.PercentComplete;
                    }
                }
            }
            catch (Exception ex)
            {
                //Log History Log Entry to Log the exception encountered
                var log =
                    new UipRendererViewModelLogEntry(
                        "An exception occurred while processing the OnClosingProgressCallback method...",
                        this.deviceId,
                        this.uipInformation.Id,
                        System.Diagnostics.TraceEventType.Error);
                log.ExtendedProperties.Add("Exception", ex);
                this.Logger.Log(log);
            }
        }

        /// <summary>
        /// Awaits the progress service and stores the view model from Item1 of its result; a null
        /// result or null Item1 leaves any earlier view model in place.
        /// </summary>
        private async Task OnShowProgressAsync(IProgressUi progressUi)
        {
            var result = await this.uipProgressService.ShowProgressAsync(progressUi);

            lock (this.progressModelLock)
            {
                // Both null checks are needed because the service may return no tuple or a tuple
                // without a view model.
                if (result != null && result.Item1 != null)
                {
                    this.progressViewModel = result.Item1;
                }
            }
        }

        /// <summary>
        /// Runs when the delegate passed to Init is invoked. It sets Closing, which CloseAsync
        /// needs, and starts NotifyUipClosingAsync on a separate long-running task without waiting
        /// for it.
        /// </summary>
        private void OnCloseMeRequested()
        {
            try
            {
                // Set first, so that CloseAsync, if the host calls it in response, finds the
                // Closing state already in place.
                this.State = UipRendererState.Closing;

                var log =
                    new UipRendererViewModelLogEntry(
                        "OnUipClose callback invoked for UipRendererViewModel...",
                        this.deviceId,
                        this.uipInformation.Id,
                        System.Diagnostics.TraceEventType.Information);
                this.Logger.Log(log);

                // StartNew returns a Task of Task that is not awaited; the method returns as soon
                // as the task is scheduled, and the closing callback's Status is not inspected
                // here.
                Task.Factory.StartNew<Task<Status>>(this.NotifyUipClosingAsync, TaskCreationOptions.LongRunning);
            }
            catch (Exception ex)
            {
                //Log History Log Entry to Log the exception encountered
                var log =
                    new UipRendererViewModelLogEntry(
                        "An exception occurred while processing the OnCloseCommand callback!",
                        this.deviceId,
                        this.uipInformation.Id,
                        System.Diagnostics.TraceEventType.Error);
                log.ExtendedProperties.Add("Exception", ex);
                this.Logger.Log(log);
            }
        }

        /// <summary>
        /// Returns an AsyncResult at once and completes it later from a continuation: with the new
        /// UipInstanceId on success, or with an FdiUnexpectedErrorException when OpenDtmUiAsync
        /// yields null.
        /// </summary>
        public IAsyncResult BeginOpenDtmUi(Guid functionId, AsyncCallback callback, object asyncState)
        {
            // The caller's callback and state are stored in the AsyncResult, so the callback fires
            // when SetAsCompleted is called below.
            var asyncResult = new AsyncResult<UipInstanceId>(callback, asyncState);

            UipInstanceId uipInstanceId = null;
            try
            {
                // The lambda writes the captured local, and ContinueWith runs only after that task
                // has finished, so the continuation reads the final value. OpenDtmUiAsync catches
                // its own exceptions, so null is the only failure signal.
                Task.Run(async () => { uipInstanceId = await this.OpenDtmUiAsync(functionId); }).ContinueWith(
                   task =>
                       {
                           // Null covers both a service exception and a service that returned
                           // null; the cast in OpenDtmUiAsync also yields null if the service
                           // returned null.
                           if (uipInstanceId != null)
                           {
                               // Log to indicate that UIP Render Instance opened...
                               var logEntry =
                                   new UipRendererViewModelLogEntry(
                                       $"Successfully opened Uip [Id: {functionId}]",
                                       this.deviceId,
                                       this.uipInformation.Id,
                                       System.Diagnostics.TraceEventType.Information);
                               this.Logger.Log(logEntry);

                               asyncResult.SetAsCompleted(uipInstanceId, null, false);
                           }
                           else
                           {
                               // Log to indicate that an _Error occurred in UIP initialisation...
                               var errLogEntry =
                                   new UipRendererViewModelLogEntry(
                                       $"Failed to open Uip [Id: {functionId}]",
                                       this.deviceId,
                                       this.uipInformation.Id,
                                       System.Diagnostics.TraceEventType.Error);
                               this.Logger.Log(errLogEntry);

                               // The service's exception is not attached here; it was already
                               // logged and sent to the error callback inside OpenDtmUiAsync.
                               var exception = new FdiUnexpectedErrorException("An exception occurred while calling the OpenDtmUiAsync(...)", null);
                               asyncResult.SetAsCompleted(null, exception, false);
                           }
                       });
            }
            catch (Exception ex)
            {
                //Log History Log Entry to Log the exception encountered
                var log =
                    new UipRendererViewModelLogEntry(
                        "An exception occurred while processing the BeginOpenDtmUi method...",
                        this.deviceId,
                        this.uipInformation.Id,
                        new List<string> { functionId.ToString() },
                        System.Diagnostics.TraceEventType.Error);
                // This catch only sees exceptions thrown while scheduling the task; it completes
                // the AsyncResult at once with an FdiUnexpectedErrorException that wraps the
                // cause, passing true as the last argument.
                log.ExtendedProperties.Add("Exception", ex);
                this.Logger.Log(log);

                // Convert to FDI Error Exception Type
                asyncResult.SetAsCompleted(null, new FdiUnexpectedErrorException(string.Empty, ex), true);
            }

            // Returned before the open finishes, so callers must go through the callback or
            // EndOpenDtmUi to get the id.
            return asyncResult;
        }

        /// <summary>
        /// Never throws. It returns null on failure after logging and reporting FailedToOpenDtmUi
        /// through the error callback, and Begin treats that null as failure.
        /// </summary>
        private async Task<UipInstanceId> OpenDtmUiAsync(Guid functionId)
        {
            UipInstanceId uipInstanceId = null;
            try
            {
                // The cast requires the service to return a UipInstanceId; any other type throws
                // InvalidCastException, which the catch turns into FailedToOpenDtmUi.
                uipInstanceId = (UipInstanceId)await this.dtmUiService.OpenDtmUiAsync(functionId);
            }
            catch (Exception ex)
            {
                //Log History Log Entry to Log the exception encountered
                var log =
                    new UipRendererViewModelLogEntry(
                        $"An exception occurred while calling the _dtmUiService.OpenDtmUi... functionId: {functionId}",
                        this.deviceId,
                        this.uipInformation.Id,
                        System.Diagnostics.TraceEventType.Error);
                log.ExtendedProperties.Add("Exception", ex);
                this.Logger.Log(log);

                // uipInstanceId is still null here, because the assignment above never completed.
                var errorInformation = new UipErrorInformationWithException(
                    this.deviceId,
                    uipInstanceId,
                    UipErrorCodes.FailedToOpenDtmUi,
                    this.uipErrorCodeMessageService,
                    ex);
                // The error is reported to the host before null is returned, so the host is told
                // of the failure ahead of the AsyncResult completing.
                await this.uipErrorCallback.OnUipErrorAsync(errorInformation);
            }

            return uipInstanceId;
        }

        /// <summary>
        /// Returns the UipInstanceId from BeginOpenDtmUi as an InvokeId. Any exception, including
        /// the one stored by Begin, is logged and rethrown as FdiUnexpectedErrorException.
        /// </summary>
        public InvokeId EndOpenDtmUi(IAsyncResult asyncResult)
        {
            InvokeId invokeId = null;
            try
            {
                // Waiting on the dispatcher thread is refused only while the result is still
                // pending; an already completed result may be ended from the UI thread.
                if (!asyncResult.IsCompleted && this.Dispatcher.CheckAccess())
                {
                    throw new InvalidOperationException(
                        "It is illegal to wait for the completion of opening an UIP on UI thread.");
                }

                // An IAsyncResult not created by BeginOpenDtmUi makes the cast null, and the
                // method then returns null without an exception.
                var result = asyncResult as AsyncResult<UipInstanceId>;
                if (result != null)
                {
                    invokeId = result.EndInvoke();
                }
            }
            catch (Exception ex)
            {
                //Log History Log Entry to Log the exception encountered
                var log =
                    new UipRendererViewModelLogEntry(
                        $"An exception occurred while processing the EndOpenDtmUi method... [InvokeId: {invokeId}]",
                        this.deviceId,
                        this.uipInformation.Id,
                        System.Diagnostics.TraceEventType.Error);
                log.ExtendedProperties.Add("Exception", ex);
                this.Logger.Log(log);

                throw new FdiUnexpectedErrorException(ex.Message, ex);
            }

            return invokeId;
        }

        /// <summary>
        /// Same scheme as BeginOpenDtmUi, but it opens the UI modally through OpenDtmUiModalAsync
        /// and reports a scheduling failure as FdiException rather than
        /// FdiUnexpectedErrorException.
        /// </summary>
        public IAsyncResult BeginOpenDtmUiModal(Guid functionId, AsyncCallback callback, object asyncState)
        {
            var asyncResult = new AsyncResult<UipInstanceId>(callback, asyncState);

            UipInstanceId uipInstanceId = null;
            try
            {
                Task.Run(async () => { uipInstanceId = await this.OpenDtmUiModalAsync(functionId); }).ContinueWith(
                   task =>
                   {
                       if (uipInstanceId != null)
                       {
                            // Log to indicate that UIP Render Instance opened...
                            var logEntry =
                                new UipRendererViewModelLogEntry(
                                    $"Successfully opened Uip [Id: {functionId}]",
                                    this.deviceId,
                                    this.uipInformation.Id,
                                    System.Diagnostics.TraceEventType.Information);
                           this.Logger.Log(logEntry);

                           asyncResult.SetAsCompleted(uipInstanceId, null, false);
                       }
                       else
                       {
                           // Log to indicate that an _Error occurred in UIP initialisation...
                           var errLogEntry =
                               new UipRendererViewModelLogEntry(
                                   $"Failed to open Uip [Id: {functionId}]",
                                   this.deviceId,
                                   this.uipInformation.Id,
                                   System.Diagnostics.TraceEventType.Error);
                           this.Logger.Log(errLogEntry);

                           var exception = new FdiUnexpectedErrorException("An exception occurred while calling the OpenDtmUiAsync(...)", null);
                           asyncResult.SetAsCompleted(null, exception, false);
                       }
                   });
            }
            catch (Exception ex)
            {
                //Log History Log Entry to Log the exception encountered
                var log =
                    new UipRendererViewModelLogEntry(
                        $"An exception occurred while processing the BeginOpenDtmUi method... functionId: {functionId}",
                        this.deviceId,
                        this.uipInformation.Id,
                        System.Diagnostics.TraceEventType.Error);
                // Only a failure while scheduling the task reaches this catch; the AsyncResult is
                // completed at once with an FdiException that wraps the cause.
                log.ExtendedProperties.Add("Exception", ex);
                this.Logger.Log(log);

                // Convert to FDI Error Exception Type
                asyncResult.SetAsCompleted(null, new FdiException("An exception occurred while processing the BeginOpenDtmUi method", ex), true);
            }

            return asyncResult;
        }

        /// <summary>
        /// Like OpenDtmUiAsync, it returns null on failure and reports FailedToOpenDtmUiModal through
        /// the error callback.
        /// </summary>
        private async Task<UipInstanceId> OpenDtmUiModalAsync(Guid functionId)
        {
            UipInstanceId uipInstanceId = null;
            try
            {
                // The service result must be a UipInstanceId; a failing cast is handled like a
                // failed open.
                uipInstanceId = (UipInstanceId)await this.dtmUiService.OpenDtmUiModalAsync(functionId);
            }
            catch (Exception ex)
            {
                //Log History Log Entry to Log the exception encountered
                var log =
                    new UipRendererViewModelLogEntry(
                        $"An exception occurred while calling the OpenDtmUiModal... functionId: {functionId}",
                        this.deviceId,
                        this.uipInformation.Id,
                        System.Diagnostics.TraceEventType.Error);
                log.ExtendedProperties.Add("Exception", ex);
                this.Logger.Log(log);

                var errorInformation = new UipErrorInformationWithException(
                    this.deviceId,
                    uipInstanceId,
                    UipErrorCodes.FailedToOpenDtmUiModal, 
                    this.uipErrorCodeMessageService,
                    ex);
                await this.uipErrorCallback.OnUipErrorAsync(errorInformation);
            }

            return uipInstanceId;
        }

        /// <summary>
        /// Waits for a BeginOpenDtmUiModal result and rethrows any stored failure as
        /// FdiUnexpectedErrorException; the opened id is not returned.
        /// </summary>
        public void EndOpenDtmUiModal(IAsyncResult asyncResult)
        {
            UipInstanceId uipInstanceId = null;
            try
            {
                // Unlike EndOpenDtmUi, this refuses the dispatcher thread even when the result is
                // already complete.
                if (this.Dispatcher.CheckAccess())
                {
                    throw new InvalidOperationException(
                        "It is illegal to wait for the completion of opening an UIP on UI thread.");
                }

                // Polls every millisecond instead of waiting on a handle, so the calling thread
                // stays blocked until the continuation in Begin has completed the result.
                while (!asyncResult.IsCompleted)
                {
                    System.Threading.Thread.Sleep(1);
                }

                // If EndInvoke throws, uipInstanceId stays null and the log message below shows
                // empty UipId and InstanceId values.
                var result = asyncResult as AsyncResult<UipInstanceId>;
                uipInstanceId = result.EndInvoke();
            }
            catch (Exception ex)
            {
                //Log History Log Entry to Log the exception encountered
                var log =
                    new UipRendererViewModelLogEntry(
                        $"An exception occurred while processing the EndOpenDtmUiModal method... UipInstance [UipId: {uipInstanceId?.UipId}, UipInstanceId: {uipInstanceId?.InstanceId}]",
                        this.deviceId,
                        this.uipInformation.Id,
                        System.Diagnostics.TraceEventType.Error);
                log.ExtendedProperties.Add("Exception", ex);
                this.Logger.Log(log);

                throw new FdiUnexpectedErrorException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Returns an AsyncResult at once and completes it with no value on success, or with an
        /// FdiException when CloseDtmUiAsync reports false.
        /// </summary>
        public IAsyncResult BeginCloseDtmUi(InvokeId invokeId, AsyncCallback callback, object asyncState)
        {
            var asyncResult = new AsyncResult<InvokeId>(callback, asyncState);
            try
            {
                // The flag is written by the task and read only in the continuation, which runs
                // after that task has finished.
                var isSuccessful = false;
                Task.Run(async () => { isSuccessful = await CloseDtmUiAsync(invokeId); }).ContinueWith(
                    task =>
                        {
                            // The log messages cast invokeId to UipInstanceId, so both branches
                            // rely on the host passing an id that came from BeginOpenDtmUi or
                            // BeginOpenDtmUiModal.
                            if (isSuccessful)
                            {
                                // Log to indicate that UIP Render Instance closed...
                                var logEntry =
                                    new UipRendererViewModelLogEntry(
                                        $"Successfully closed Uip [Id: {((UipInstanceId)invokeId).UipId}, UipInstanceId: {((UipInstanceId)invokeId).InstanceId}]",
                                        this.deviceId,
                                        this.uipInformation.Id,
                                        System.Diagnostics.TraceEventType.Information);
                                this.Logger.Log(logEntry);

                                // A successful close carries no result, so EndCloseDtmUi only
                                // checks for a stored exception.
                                asyncResult.SetAsCompleted(null, null, false);
                            }
                            else
                            {
                                // Log to indicate that an _Error occurred while closing...
                                var errLogEntry =
                                    new UipRendererViewModelLogEntry(
                                        $"Failed to close Uip [UipId: {((UipInstanceId)invokeId).UipId}, UipInstanceId: {((UipInstanceId)invokeId).InstanceId}]",
                                        this.deviceId,
                                        this.uipInformation.Id,
                                        System.Diagnostics.TraceEventType.Error);
                                this.Logger.Log(errLogEntry);

                                // The cause was already logged and sent to the error callback in
                                // CloseDtmUiAsync, so none is attached here.
                                var exception = new FdiException("Failed to close the Uip.", null);
                                asyncResult.SetAsCompleted(null, exception, false);
                            }
                        });
            }
            catch (Exception ex)
            {
                //Log History Log Entry to Log the exception encountered
                var log =
                    new UipRendererViewModelLogEntry(
                        $"An exception occurred while processing the BeginCloseDtmUi method... [InvokeId: {invokeId}]",
                        this.deviceId,
                        this.uipInformation.Id,
                        System.Diagnostics.TraceEventType.Error);
                log.ExtendedProperties.Add("Exception", ex);
                this.Logger.Log(log);

                // Scheduling failures complete the result at once with the cause wrapped, and true
                // as the last argument, unlike the false used from the continuation.
                asyncResult.SetAsCompleted(
                    null,
                    new FdiException("An exception occurred while processing the BeginCloseDtmUi method", ex),
                    true);
            }

            return asyncResult;
        }

        /// <summary>
        /// Returns false instead of throwing, after logging and reporting FailedToCloseDtmUi
        /// through the error callback. The error information is built before logging so both use
        /// the same cast id.
        /// </summary>
        private async Task<bool> CloseDtmUiAsync(InvokeId invokeId)
        {
            var result = false;

            try
            {
                // Any exception from the service, whether thrown or faulted, lands in the catch,
                // and result stays false.
                await this.dtmUiService.CloseDtmUiAsync(invokeId);
                result = true;
            }
            catch (Exception ex)
            {
                var errorInformation = new UipErrorInformationWithException(
                    this.deviceId,
                    (UipInstanceId)invokeId,
                    UipErrorCodes.FailedToCloseDtmUi, 
                    this.uipErrorCodeMessageService,
                    ex);

                //Log History Log Entry to Log the exception encountered
                var log =
                    new UipRendererViewModelLogEntry(
                        $"An exception occurred while calling the _dtmUiService.CloseDtmUiAsync(...). UipInstance [UipId: {((UipInstanceId)invokeId).UipId}, UipInstanceId: {((UipInstanceId)invokeId).InstanceId}]",
                        this.deviceId,
                        this.uipInformation.Id,
                        System.Diagnostics.TraceEventType.Error);
                log.ExtendedProperties.Add("Exception", ex);
                this.Logger.Log(log);

                // Awaited, so the host is told of the failure before false is returned and the
                // continuation fails the AsyncResult.
                await this.uipErrorCallback.OnUipErrorAsync(errorInformation);
            }

            return result;
        }

        /// <summary>
        /// Blocks a non-UI thread until BeginCloseDtmUi's result completes, then surfaces any
        /// stored failure as FdiCannotCloseUiException.
        /// </summary>
        public void EndCloseDtmUi(IAsyncResult asyncResult)
        {
            try
            {
                // Called on the dispatcher thread, the method throws at once, whether or not the
                // close has finished.
                if (this.Dispatcher.CheckAccess())
                {
                    throw new InvalidOperationException(
                        "It is illegal to wait for the completion of opening an UIP on UI thread.");
                }

                // One-millisecond polling keeps the caller blocked until the continuation in
                // BeginCloseDtmUi has run.
                while (!asyncResult.IsCompleted)
                {
                    System.Threading.Thread.Sleep(1);
                }

                var result = asyncResult as AsyncResult<InvokeId>;
                // A result of another type is ignored, so the method returns normally without
                // checking anything.
                result?.EndInvoke();
            }
            catch (Exception ex)
            {
                var log = new UipRendererViewModelLogEntry("Failed to end close UIP", this.deviceId, this.uipInformation.Id, System.Diagnostics.TraceEventType.Error);
                log.ExtendedProperties.Add("Exception", ex);
                this.Logger.Log(log);

                // Every failure, including the thread check above, is reported to the caller under
                // this single exception type.
                throw new FdiCannotCloseUiException("Uip refuses to close", ex);
            }
        }

        /// <summary>
        /// Public dispose only runs the managed path; no finalizer is declared.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// Removes this object's own handlers from its two delegate fields; after the removal each
        /// field is null if that handler was its only entry.
        /// </summary>
        private void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                // Remove delegate from the Event
                if (this.closeMeRequestHandler != null)
                {
                    this.closeMeRequestHandler -= OnCloseMeRequested;
                }

                if (this.progressCallback != null)
                {
                    this.progressCallback -= OnClosingProgressCallback;
                }
            }
        }

        /// <summary>
        /// Tells the host that this UIP instance is closing, passing the device and instance ids
        /// given to the constructor; OnCloseMeRequested runs it on a long-running task.
        /// </summary>
        private Task<Status> NotifyUipClosingAsync()
        {
            return this.uipClosingCallback.OnUipClosingAsync(this.deviceId, this.uipInstanceId);
        }
    }
}
