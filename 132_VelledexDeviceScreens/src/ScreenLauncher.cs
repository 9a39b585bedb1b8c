/*
 * Turns a launch message into a method window, runs the user action in it and then restores the
 * screen that started it. HandleUserActionLaunch checks the message, builds the content view model
 * and queues window creation on the UI dispatcher. The queued work calls ShowUserAction, which
 * blocks the parent screen, shows the window, may ask for an electronic signature and queues the
 * action with OnUserActionCompleted as its close callback. OnUserActionCompleted closes the window
 * through RemoveActionView, resets the parent through UpdateParentStatus and completes the async
 * result. ActionsList, SubWindowsList, CurrentMainView and CurrentMainViewModel are shared state:
 * they drive parent lookup and decide when RemoveActionView disposes the launcher, which also
 * unregisters it from its messenger.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Common.Messages;
using Velledex.DeviceScreens.Common.ScanDevice;
using Velledex.DeviceScreens.Common.ViewModels;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.View;
using Velledex.DeviceScreens.ViewModel.ContentViewModel;
using Velledex.DeviceUI.Actions.Bootstrapping;
using Velledex.DeviceUI.Actions.Interfaces;
using Velledex.Utilities.Common.Interfaces;
using System;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Status;

namespace Velledex.DeviceScreens
{
    /// <summary>
    /// Screen launcher base class
    /// </summary>
    public abstract class ScreenLauncher : DeviceScreenBackgroundWorker, IMessengerMember
    {
        #region fields & members

        /// <summary>
        /// Logger
        /// </summary>
        protected ILogger Logger;

        /// <summary>
        /// Error handler
        /// </summary>
        protected readonly IDeviceScreenErrorHandler ErrorHandler;

        /// <summary>
        /// Current main view
        /// </summary>
        protected DeviceScreenMainWindow CurrentMainView;

        /// <summary>
        /// Current main view model
        /// </summary>
        protected IDeviceScreenShellViewModel CurrentMainViewModel;

        /// <summary>
        /// Subwindow list
        /// </summary>
        protected readonly List<DeviceScreenWindow> SubWindowsList = new List<DeviceScreenWindow>();
        
        /// <summary>
        /// Open method
        /// </summary>
        protected readonly List<DeviceScreenMethodView> ActionsList = new List<DeviceScreenMethodView>(); 

        /// <summary>
        /// Window icon
        /// </summary>
        protected ImageSource WindowIcon;
        
        /// <summary>
        /// Event Aggregator
        /// </summary>
        private readonly IEventAggregator eventAggregator;

        /// <summary>
        /// Messenger for member screen.
        /// </summary>
        private IDeviceMessenger messenger;

        /// <summary>
        /// Scan Device Progress tracker
        /// </summary>
        private IScanDeviceProgressTracker scanDeviceProgressTracker;

        /// <summary>
        /// Electronic signature service of Device screen
        /// </summary>
        private IElectronicSignatureService electronicSignatureService;

        /// <summary>
        /// Device Screen Host Options
        /// </summary>
        private IDeviceScreenHostOptions deviceScreenHostOptions;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ScreenLauncher"/> class.
        /// </summary>
        /// <param name="logger">Logger</param>
        /// <param name="messenger">Messenger</param>
        /// <param name="errorHandler">Error handler</param>
        /// <param name="electronicSignatureService">Electronic signature service</param>
        /// <param name="eventAggregator">Event Aggregator</param>
        protected ScreenLauncher(ILogger logger, IDeviceMessenger messenger, IDeviceScreenErrorHandler errorHandler, IElectronicSignatureService electronicSignatureService, IEventAggregator eventAggregator)
        {
            // The arguments are checked before any field is set, so a failed check leaves no
            // messenger registration behind.
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            if (errorHandler == null)
            {
                throw new ArgumentNullException("errorHandler");
            }

            if (messenger == null)
            {
                throw new ArgumentNullException("messenger");
            }

            if (electronicSignatureService == null)
            {
                throw new ArgumentNullException("electronicSignatureService");
            }

            Logger = logger;
            Messenger = messenger;
            // Register goes through the Messenger property, so it must follow the assignment
            // above; Dispose(bool) undoes it with Unregister.
            Messenger.Register(this);
            ErrorHandler = errorHandler;
            ElectronicSignatureService = electronicSignatureService;
            // This aggregator is handed to every UserActionBootstrapper that
            // HandleUserActionLaunch creates.
            this.eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ScreenLauncher"/> class.
        /// </summary>
        /// <param name="logger">Logger</param>
        /// <param name="electronicSignatureService">Electronic signature service</param>
        protected ScreenLauncher(ILogger logger, IElectronicSignatureService electronicSignatureService)
        {
            // This overload creates its own DeviceMessenger and DeviceScreenErrorHandler instead
            // of receiving them, and it leaves eventAggregator unassigned.
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            if (electronicSignatureService == null)
            {
                throw new ArgumentNullException("electronicSignatureService");
            }

            Logger = logger;
            ElectronicSignatureService = electronicSignatureService;
            Messenger = new DeviceMessenger();
            Messenger.Register(this);
            // The error handler is created only after Messenger is assigned, because it is given
            // that messenger.
            ErrorHandler = new DeviceScreenErrorHandler(Logger, Messenger);
        }

        #endregion

        #region Properties
        /// <summary>
        /// Uniquely name of a messenger.
        /// </summary>
        /// <remarks>
        /// Returned string must be unique with in a process.
        /// </remarks>
        public abstract MessengerName MemberName { get; }

        /// <summary>
        /// Gets or sets the messenger.
        /// </summary>
        public IDeviceMessenger Messenger
        {
            get
            {
                // This is a plain backing-field accessor: setting it neither registers nor
                // unregisters the instance, and Dispose unregisters from whichever messenger is
                // held at that time.
                return messenger;
            }

            set
            {
                messenger = value;
            }
        }

        /// <summary>
        /// Gets the scan device progress tracker.
        /// </summary>
        protected IScanDeviceProgressTracker ScanDeviceProgressTracker
        {
            // This is assigned only by CreateScanDeviceProgressTracker and stays null until that
            // runs; each launch passes the value held at that moment.
            get => scanDeviceProgressTracker;
            private set => scanDeviceProgressTracker = value;
        }

        /// <summary>
        /// Get electronic signature service.
        /// </summary>
        protected IElectronicSignatureService ElectronicSignatureService
        {
            get => electronicSignatureService;
            private set => electronicSignatureService = value;
        }

        /// <summary>
        /// Get device screen host options.
        /// </summary>
        protected IDeviceScreenHostOptions DeviceScreenHostOptions
        {
            get => deviceScreenHostOptions;
            private set => deviceScreenHostOptions = value;
        }
        #endregion

        #region public methods

        /// <summary>
        /// Hanldes during user activity launch.
        /// </summary>
        /// <param name="message">Message value.</param>
        public void HandleUserActionLaunch(object message)
        {
            // Check message and type 
            if (message == null)
            {
                // The null check comes first, so a null argument raises ArgumentNullException and
                // not the InvalidDataException from the type test.
                throw new ArgumentNullException("message");
            }

            if (!(message is UidActionMessage))
            {
                throw new InvalidDataException("Message is not UidActionMessage.");
            }

            var actionMessage = (UidActionMessage)message;

            try
            {
                UserActionBootstrapper actionBootstrapper;
                string windowLabel;

                // The window title comes from the main view model when there is one, otherwise
                // from the action label; the content keeps the action label either way.
                if (CurrentMainViewModel != null)
                {
                    windowLabel = CurrentMainViewModel.WindowLabel;
                }
                else
                {
                    windowLabel = actionMessage.ClientInvokeActionSpecifier.Label;
                }

                // A new bootstrapper is built for each launch, using the scan tracker that is
                // current at this moment.
                actionBootstrapper = new UserActionBootstrapper(Logger, ScanDeviceProgressTracker, eventAggregator);
                var contentViewModel =
                        new UidUserActionScreenContentViewModel(actionMessage.ClientInvokeActionSpecifier.Label,
                        actionMessage.ClientInvokeActionSpecifier.Actions, actionMessage.RendererBootstrapper, ErrorHandler, Logger, Messenger, actionBootstrapper, actionMessage.ClientInvokeActionSpecifier.RendererBehavior, actionMessage.AsyncResult, false)
                        {
                            ViewModel = actionMessage.SubWindowContent,
                            MethodWindowTitle = windowLabel,
                            WindowIcon = WindowIcon
                        };
                // The application's dispatcher is preferred so the window is created on the UI
                // thread even when the message arrives on another thread; with no Application the
                // code falls back to the calling thread's dispatcher.
                Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
                if (Application.Current != null)
                {
                    dispatcher = Application.Current.Dispatcher;
                }

                // Render priority is carried through every later BeginInvoke by way of the state
                // tuple.
                DispatcherPriority dispatcherPriority = DispatcherPriority.Render;
                // Only exceptions raised while building and queueing reach the catch below; the
                // queued delegate runs later on the dispatcher, outside this try.
                dispatcher.BeginInvoke(dispatcherPriority, new Action(()=> 
                {
                    // The owner is the active window showing this content, or else the main view;
                    // ShowUserAction clears it again for non-blocking actions.
                    DeviceScreenMethodView methodView = new DeviceScreenMethodView() { DataContext = contentViewModel, Owner = GetParentWindow(contentViewModel.ViewModel) };
                    // This reassigns the captured variable to the view's own dispatcher, so
                    // ShowUserAction and the completion tuple target the thread that owns the
                    // window.
                    dispatcher = methodView.Dispatcher;
                    ShowUserAction(contentViewModel,methodView, dispatcher, dispatcherPriority);
                }));
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleError("DeviceScreen", "OnUidActionCompleted", "Launch Method Error", ex, ErrorDisposition.Log, null, ErrorDisplayType.Normal);
            }
        }

        /// <summary>
        /// Show user action.
        /// </summary>
        /// <param name="actionContentViewModel">Action content view model</param>
        /// <param name="actionView">Action view</param>
        /// <param name="dispatcher">Dispatcher</param>
        /// <param name="dispatcherPriority">Dispatcher priority</param>
        protected void ShowUserAction(UidUserActionScreenContentViewModel actionContentViewModel, DeviceScreenMethodView actionView, Dispatcher dispatcher, DispatcherPriority dispatcherPriority)
        {
            try
            {
                // The content's view model decides what is blocked: sub-window content blocks only
                // its own window, otherwise the main screen is blocked if there is one.
                var actionScreenContentViewModel = actionContentViewModel.ViewModel as ISubWindowContent;
                if (actionScreenContentViewModel != null)
                {
                    actionScreenContentViewModel.UpdateDeviceStatus(DeviceScreenStatus.NotOperationalBlocking);
                }
                else if (CurrentMainViewModel != null)
                {
                    CurrentMainViewModel.MainScreenStatusUpdate(DeviceScreenStatus.NotOperationalBlocking);
                }

                // IsBlocking chooses between a free-standing topmost window and ShowAndWaitDialog.
                if (!actionContentViewModel.IsBlocking)
                {
                    actionView.ShowInTaskbar = true;
                    actionView.Owner = null; //if set, action window will not be moved to front
                    actionView.WindowStartupLocation = WindowStartupLocation.CenterScreen; //when action moves to front and goes back to center
                    actionView.Topmost = true;
                    actionView.Show();
                    // The view is tracked in ActionsList so RemoveActionView and GetWindow can
                    // find it later.
                    ActionsList.Add(actionView);
                }
                else
                {
                    // The view is added before ShowAndWaitDialog, so it is already tracked while
                    // that call runs and RemoveActionView can find it if the action closes during
                    // it.
                    ActionsList.Add(actionView);
                    actionView.ShowAndWaitDialog();
                }

                ElectronicSignaturePopUpMessage electronicSignaturePopUpMessage = null;
                // The signature check follows showing the window, because the dialog is given
                // actionView.
                if (ElectronicSignatureService.ShouldDisplayESignature())
                {
                    // Launch the electronic signature confirmation PopUp.
                    string electronicSignature = ElectronicSignatureService.ESignatureMessage;
                    electronicSignaturePopUpMessage = new ElectronicSignaturePopUpMessage
                    {
                        Button = PopUpMessageButton.YesNo,
                        MessageContent = electronicSignature,
                        MessageTitle = DeviceScreenResource.ElectronicSignature,
                        Severity = PopoUpMessageSeverity.Status,
                        DeviceScreenViewModel = null
                    };

                    // A No answer aborts the launch: the action command is never executed, and
                    // Aborted is reported, which OnUserActionCompleted turns into a false Status
                    // and the Ready screen state.
                    if (ElectronicSignatureService.ShowESignatureDialog(electronicSignaturePopUpMessage, actionView) == UserInteractionResult.No)
                    {
                        dispatcher.BeginInvoke(dispatcherPriority, new Action(() =>
                        {
                            // Task.Run moves the completion call off the dispatcher thread;
                            // OnUserActionCompleted then queues its UI work back onto the
                            // dispatcher carried in the tuple.
                            Task.Run(() =>
                            {
                                OnUserActionCompleted(ActionStateEnum.Aborted,
                                    new Tuple<DeviceScreenMethodView, AsyncResult<Status>, Dispatcher, DispatcherPriority>(
                                        actionView, actionContentViewModel.AsyncResultObject, dispatcher, dispatcherPriority));
                            });
                        }));
                        // Returning here also skips the SetAsCompleted at the end, so in this case
                        // only OnUserActionCompleted completes the async result.
                        return;
                    }
                }

                // Launch User Action.
                dispatcher.BeginInvoke(dispatcherPriority, new Action(() =>
                {
                    // The callback is registered before the command executes, so a close raised
                    // while the command runs still reaches OnUserActionCompleted with the same
                    // tuple.
                    actionContentViewModel.DeviceScreenActionViewModel.RegisterCloseNotificationCallback(OnUserActionCompleted,
                        new Tuple<DeviceScreenMethodView, AsyncResult<Status>, Dispatcher, DispatcherPriority>(actionView,
                        actionContentViewModel.AsyncResultObject, dispatcher, dispatcherPriority));
                    actionContentViewModel.DeviceScreenActionViewModel.InvokeActionCommand.Execute(null);
                }));

                // This runs right after the invoke is queued, so the async result reports OK and
                // true before the action has run; the view branch of OnUserActionCompleted
                // therefore skips completion when IsCompleted is already set.
                actionContentViewModel.AsyncResultObject.SetAsCompleted(new Status(null, StatusType.OK, true), null, false);
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleError("DeviceScreen", "ShowUidAction", "Launch Method Error", ex, ErrorDisposition.Log, null, ErrorDisplayType.Normal);
            }
        }

        /// <summary>
        /// On uiaction complete.
        /// </summary>
        /// <param name="actionStateEnum">Action state</param>
        /// <param name="state">State</param>
        protected virtual void OnUserActionCompleted(ActionStateEnum actionStateEnum, object state)
        {
            try
            {
                // The state must be the four-item tuple built in ShowUserAction; any other object
                // makes this cast throw, and the catch below logs it.
                var stateTuple = (Tuple<DeviceScreenMethodView, AsyncResult<Status>, Dispatcher, DispatcherPriority>)state;
                var actionView = stateTuple.Item1;
                var asyncResultObject = stateTuple.Item2;
                var dispatcher = stateTuple.Item3;
                var dispatcherPriority = stateTuple.Item4;
                // Completed gives Status(null, OK, true) and the Normal screen state; Aborted or
                // any other state gives false and Ready.
                var status = new Status(null, StatusType.OK, actionStateEnum == ActionStateEnum.Completed);
                var screenStatus = actionStateEnum != ActionStateEnum.Completed
                    ? DeviceScreenStatus.Ready
                    : DeviceScreenStatus.Normal;

                if (actionView != null)
                {
                    // With a view present, all cleanup is marshalled to the dispatcher that owns
                    // it, and the order matters: UpdateParentStatus reads DataContext before it is
                    // cleared at the end, so swapping the steps would pass null and reset the main
                    // screen instead of the sub-window.
                    dispatcher.BeginInvoke(dispatcherPriority, new Action(() =>
                    {
                        // Remove action view.
                        RemoveActionView(actionView);

                        // Set UI status.
                        UpdateParentStatus(actionView.DataContext as IUidActionContentViewModel, screenStatus, status);

                        // The guard covers results that ShowUserAction has already completed.
                        if (asyncResultObject != null && !asyncResultObject.IsCompleted)
                        {
                            asyncResultObject.SetAsCompleted(status, null, false);
                        }

                        // The view model is disposed before DataContext is cleared, while the view
                        // still references it.
                        if ((actionView.DataContext as IUidActionContentViewModel) != null)
                        {
                            ((IUidActionContentViewModel) actionView.DataContext).Dispose();
                        }

                        // Clearing DataContext drops the closed view's link to the disposed view
                        // model.
                        actionView.DataContext = null;
                    }));
                    return;
                }

                // Without a view there is nothing to close or remove, so the result is completed
                // at once on the calling thread, with no IsCompleted check.
                if (asyncResultObject != null)
                {
                    asyncResultObject.SetAsCompleted(status, null, false);
                }

                if (state is IDisposable)
                {
                    ((IDisposable)state).Dispose();
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.HandleError("DeviceScreen", "OnUidActionCompleted", "Method Complete Error", ex, ErrorDisposition.Log, null, ErrorDisplayType.Normal);
            }
        }

        /// <summary>
        /// Remove current action view from Action List
        /// </summary>
        /// <param name="methodView">Method view</param>
        protected void RemoveActionView(DeviceScreenMethodView methodView)
        {
            // Close and removal happen only while the list holds something; removing a view that
            // is not tracked leaves the list unchanged.
            if (methodView != null && ActionsList.Any())
            {
                // Close Window
                methodView.Close();
                ActionsList.Remove(methodView);
            }

            // The launcher is disposed only when no action window remains and the main view is
            // absent or not loaded. For example, with two action windows and no main view, the
            // first completion leaves one window and returns, and the second empties the list and
            // disposes.
            if (ActionsList.Any())
            {
                return;
            }

            if (CurrentMainView != null && CurrentMainView.IsLoaded)
            {
                return;
            }

            // Dispose
            Dispose();
        }

        /// <summary>
        /// Update parent view status.
        /// </summary>
        /// <param name="actionContentViewModel">Action content view model</param>
        /// <param name="deviceScreenStatus">Device screen status</param>
        /// <param name="status">Device status</param>
        protected void UpdateParentStatus(IUidActionContentViewModel actionContentViewModel, DeviceScreenStatus deviceScreenStatus, Status status)
        {
            // The target is chosen the same way as in ShowUserAction: the sub-window content if
            // there is one, otherwise the main screen.
            if (actionContentViewModel != null && actionContentViewModel.ViewModel is ISubWindowContent)
            {
                (actionContentViewModel.ViewModel as ISubWindowContent).UpdateDeviceStatus(deviceScreenStatus);
            }
            else if (CurrentMainViewModel != null)
            {
                CurrentMainViewModel.MainScreenStatusUpdate(deviceScreenStatus);
            }

            // The given status is applied and then at once replaced by Idle on the same target, so
            // the target receives both updates in that order.
            if (actionContentViewModel != null && actionContentViewModel.ViewModel is ISubWindowContent)
            {
                // Set windows state
                (actionContentViewModel.ViewModel as ISubWindowContent).UpdateDeviceStatus(DeviceScreenStatus.Idle);
                return;
            }

            // Set main form
            if (CurrentMainViewModel == null)
            {
                // With neither a sub-window nor a main view model there is nothing to reset.
                return;
            }

            CurrentMainViewModel.MainScreenStatusUpdate(DeviceScreenStatus.Idle);
        }

        /// <summary>
        /// Get window
        /// </summary>
        /// <param name="deviceScreenContent">Device screen content</param>
        /// <returns>Window</returns>
        protected Window GetWindow(IContent deviceScreenContent)
        {
            // Sub-windows are searched first, by the content their view model holds, and then
            // action windows, by DataContext identity. Single throws if two windows in one list
            // match the same content, and null or unmatched content gives null.
            if (deviceScreenContent != null)
            {
                return SubWindowsList.Any(p => p.DataContext as IDeviceScreenSubWindowViewModel != null && (p.DataContext as IDeviceScreenSubWindowViewModel).DeviceScreenContentViewModel == deviceScreenContent)
                    ? (Window)SubWindowsList.Single(p => p.DataContext is IDeviceScreenSubWindowViewModel && (p.DataContext as IDeviceScreenSubWindowViewModel).DeviceScreenContentViewModel == deviceScreenContent)
                    : ActionsList.Any(p => p.DataContext is UidActionContentViewModel && (p.DataContext as UidActionContentViewModel) == deviceScreenContent)
                    ? ActionsList.Single(p => p.DataContext as UidActionContentViewModel != null && (p.DataContext as UidActionContentViewModel) == deviceScreenContent)
                    : null;
            }

            return null;
        }

        /// <summary>
        /// Get Parent window
        /// </summary>
        /// <param name="deviceScreenContent">Device screen content</param>
        /// <returns>Parent window</returns>
        protected Window GetParentWindow(IContent deviceScreenContent)
        {
            // A matched window is used only while it is active; otherwise the main view is
            // returned, which may itself be null.
            DeviceScreenMainWindow mainWindow = CurrentMainView;
            Window window = null;
            if (deviceScreenContent != null)
            {
                window = GetWindow(deviceScreenContent);
                if (window != null && window.IsActive)
                {
                    return window;
                }
            }
            return mainWindow;
        }

        /// <summary>
        /// Create scan device progress tracker when Host is switching Device.
        /// </summary>
        /// <param name="eventAggregator">Event Aggregator</param>
        /// <param name="nodeDetails">Node Details</param>
        /// <param name="modelContext">Model Context</param>
        /// <param name="modelFactory">Model Factory</param>
        protected void CreateScanDeviceProgressTracker(IEventAggregator eventAggregator, INodeDetails nodeDetails, IModelContext modelContext, IModelFactory modelFactory)
        {
            // Tracking starts before the tracker is published, so later launches get a tracker
            // that already follows nodeDetails; each call replaces the tracker held before.
            var scanDeviceTracker = new ScanDeviceProgressTracker(modelFactory, modelContext, Logger, eventAggregator);
            scanDeviceTracker.Track(nodeDetails);
            ScanDeviceProgressTracker = scanDeviceTracker;
        }

        /// <summary>
        /// Performs managed cleanup.
        /// </summary>
        public void Dispose()
        {
            // The public Dispose always passes true; RemoveActionView calls it once the last
            // action window has closed and no main view is loaded.
            this.Dispose(true);
        }

        /// <summary>
        /// Performs managed cleanup.
        /// </summary>
        /// <param name="disposing">disposing</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (SubWindowsList != null)
                {
                    SubWindowsList.Clear();
                }

                // The main view is dropped only when no action windows remain, so open actions
                // keep their fallback parent for GetParentWindow.
                if (!ActionsList.Any())
                {
                    CurrentMainView = null;
                }

                // The messenger is read once into a local; if there is none, unregistration is
                // skipped.
                var m = this.Messenger;
                if (m == null)
                    return;
                m.Unregister(this);
            }
        }

        /// <summary>
        /// This is an empty method, because we don't handle any message here.
        /// </summary>
        /// <param name="type">Message type</param>
        /// <param name="message">Message object</param>
        public virtual void Receive(MessageType type, object message)
        {
        }
        #endregion
    }
}
