/*
 * Hosts one UIP inside a dispatcher-bound shell window and manages it from loading to closing.
 * InitializeAsync builds the pieces in a fixed order, because each later piece takes an earlier
 * one: UIP metadata, then device access, the renderer view model, its audit trail and frame, and
 * finally the action panel. The shell passes itself to the renderer factory, the audit trail
 * factory, the progress factory and the renderer's CloseAsync, so callbacks from those objects
 * arrive at the interface methods implemented here. Closing follows a small state machine held in
 * _state and guarded by _windowClosingSync. The window Closing event starts OnCloseCommand, which
 * closes child handlers and the renderer. NotifyOnCloseCompletedAsync then marks the shell closed
 * and tells the host.
 */
namespace Velledex.CCS.UipHosting.UipRenderer.ViewModels
{
    using Velledex.CCS.Common.Async;
    using Velledex.CCS.Common.Contexts;
    using Velledex.CCS.Common.Data;
    using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
    using Velledex.CCS.Common.Logging.Common;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.Common.Status;
    using Velledex.CCS.InformationModel.Interfaces;
    using Velledex.CCS.UipHosting.Interfaces;
    using Velledex.CCS.UipHosting.UipRenderer.Common;
    using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
    using Velledex.CCS.UipHosting.UipRenderer.Logging;
    using Velledex.CCS.UipHosting.UipRenderer.Models;
    using Velledex.CCS.UipHosting.UipRenderer.Views;
    using Velledex.UIPHosting;
    using Fdi;
    using Fdi.Dtm.Ui;
    using Fdi.Frame;
    using Fdi.Frame.Ui;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using System.Windows.Threading;

    public partial class UipWindowShellViewModel : BaseViewModel, IUipWindowShellViewModel, IUipClosingCallback, IUipErrorCallback, IDtmUiService, IUipProgressService, IProgressClosingCallback, IUipCloseCompletedCallback
    {
        /// <summary>
        /// Fixed at construction from the instance id passed in. Unlike _uipInstanceId, it does not
        /// change when the renderer reports its own instance id, so the metadata lookup and every
        /// log entry keep using the original UIP id.
        /// </summary>
        private readonly SystemId _localSystemId;
        private readonly Guid _localUipId;
        private readonly Context _context;
        private readonly IUipFrameModelFactory _uipFrameFactory;
        private readonly IUipProgressViewModelFactory _uipProgressViewModelFactory;
        /// <summary>
        /// Set only after a successful metadata lookup in InitializeAsync. It is built from the
        /// audit trail and the renderer view model cast to IFrameUi.
        /// </summary>
        private IFrame2 _frame2;
        private readonly IUipRendererViewModelFactory _uipRendererViewModelFactory;
        private readonly IUipInformationProvider _uipInformationProvider;
        private readonly IUipLauncher _uipLauncher;
        private readonly IUipAuditTrailFactory _uipAuditTrailFactory;
        private readonly IUipDeviceAccessFactory _uipDirectAccessFactory;
        private readonly ISubscriptionManagerFactory _subscriptionManagerFactory;
        private readonly IUipActionsModelFactory _uipActionsModelFactory;
        private readonly CallContext _callContext;
        private readonly IUipClosingCallback _uipClosingCallback;
        private readonly IUipErrorCallback _uipErrorCallback;
        private readonly IUipMessageBoxService _uipMessageBoxService;
        private readonly IUipErrorCodeMessageService _uipErrorCodeMessageService;
        private readonly ILockManager _lockManager;
        /// <summary>
        /// Passed unchanged to the device access factory.
        /// </summary>
        private readonly LaunchSource _launchSource;
        /// <summary>
        /// Close state: Opened at construction, CloseCommandTriggered while OnCloseCommand runs,
        /// and ShellClosed once the renderer reports its close. It is written only while
        /// _windowClosingSync is held.
        /// </summary>
        private State _state;
        private readonly object _windowClosingSync = new object();
        private string _windowTitle;
        private string _uipControlLabel;
        private IUipRendererViewModel _uipRendererViewModel;
        private UipActionPanelViewModel _uipActionPanelViewModel;
        private UipProgressViewModel _uipProgressViewModel;
        private UipWindowShellState _shellState;
        private bool _isModal;
        /// <summary>
        /// Holds the errors shown by the shell. InitializeAsync clears it before a fresh load and
        /// adds a CannotGetUipMetadata entry when the metadata cannot be found.
        /// </summary>
        private UipFastThreadSafeCollection<UipErrorInformation> _errorList;
        /// <summary>
        /// Held around snapshots, removals and clearing of _uipHandlers, so each close pass sees
        /// one consistent set even though the dictionary itself is concurrent.
        /// </summary>
        private readonly object _uipHandlers_Sync = new object();
        /// <summary>
        /// Child UIP handlers keyed by instance id. OnUipClosingAsync and CloseDtmUiAsync remove
        /// single entries, and OnCloseCommand empties the table after asking every handler to
        /// close.
        /// </summary>
        private readonly ConcurrentDictionary<IUipInstanceId, IUipHandler> _uipHandlers = new ConcurrentDictionary<IUipInstanceId, IUipHandler>();
        /// <summary>
        /// Starts as the constructor argument. InitializeAsync replaces it with the id the renderer
        /// reports, so the action panel and GetUipInstanceId use the renderer's id.
        /// </summary>
        private IUipInstanceId _uipInstanceId;
        /// <summary>
        /// Null until InitializeAsync finds the UIP metadata. NotifyOnCloseCompletedAsync disposes
        /// it when the close succeeded.
        /// </summary>
        private DeviceAccessUip _deviceAccess;

        /// <summary>
        /// Every property setter here raises PropertyChanged even when the value is unchanged, so
        /// bindings refresh on each assignment.
        /// </summary>
        public string WindowTitle
        {
            get { return this._windowTitle; }
            set
            {
                this._windowTitle = value;
                this.OnPropertyChanged(nameof(UipWindowShellViewModel.WindowTitle));
            }
        }

        public string UipControlLabel
        {
            get { return this._uipControlLabel; }
            set
            {
                this._uipControlLabel = value;
                this.OnPropertyChanged(nameof(UipWindowShellViewModel.UipControlLabel));
            }
        }

        public IUipRendererViewModel UipRendererViewModel
        {
            get { return this._uipRendererViewModel; }
            set
            {
                this._uipRendererViewModel = value;
                this.OnPropertyChanged(nameof(UipWindowShellViewModel.UipRendererViewModel));
            }
        }

        public UipActionPanelViewModel UipActionPanelViewModel
        {
            get { return this._uipActionPanelViewModel; }
            set
            {
                this._uipActionPanelViewModel = value;
                this.OnPropertyChanged(nameof(UipWindowShellViewModel.UipActionPanelViewModel));
            }
        }

        public UipProgressViewModel UipProgressViewModel
        {
            get { return this._uipProgressViewModel; }
            set
            {
                this._uipProgressViewModel = value;
                this.OnPropertyChanged(nameof(UipWindowShellViewModel.UipProgressViewModel));
            }
        }

        public UipWindowShellState ShellState
        {
            get { return this._shellState; }
            set
            {
                this._shellState = value;
                this.OnPropertyChanged(nameof(UipWindowShellViewModel.ShellState));
            }
        }

        /// <summary>
        /// True when the UIP metadata style is DIALOG; it is set in InitializeAsync.
        /// </summary>
        public bool IsModal
        {
            get { return this._isModal; }
            set
            {
                this._isModal = value;
                OnPropertyChanged(nameof(UipWindowShellViewModel.IsModal));
            }
        }

        public UipFastThreadSafeCollection<UipErrorInformation> ErrorList
        {
            get { return this._errorList; }
            set
            {
                this._errorList = value;
                OnPropertyChanged(nameof(UipWindowShellViewModel.ErrorList));
            }
        }

        /// <summary>
        /// Validates and stores the dependencies and leaves the shell in the Ready shell state with
        /// _state set to Opened. No UIP content is loaded until InitializeAsync is called.
        /// </summary>
        public UipWindowShellViewModel(SystemId systemId,
                                       IUipInstanceId uipInstanceId,
                                       CallContext callContext,
                                       IUipInformationProvider uipInformationProvider,
                                       Context context,
                                       IUipFrameModelFactory uipFrameFactory,
                                       IUipProgressViewModelFactory uipProgressViewModelFactory,
                                       IUipRendererViewModelFactory uipRendererViewModelFactory,
                                       IUipAuditTrailFactory uipAuditTrailFactory,
                                       IUipClosingCallback uipClosingCallback,
                                       IUipErrorCallback uipErrorCallback,
                                       IUipLauncher uipLauncher,
                                       IUipDeviceAccessFactory uipDirectAccessFactory,
                                       ISubscriptionManagerFactory subscriptionManagerFactory,
                                       IUipActionsModelFactory uipActionsModelFactory,
                                       Dispatcher dispatcher,
                                       ILogger logger,
                                       IUipErrorCodeMessageService uipErrorCodeMessageService,
                                       string label,
                                       ILockManager internalLockManager,
                                       LaunchSource launchSource) : base(dispatcher, logger)
        {
            if (systemId == null) throw new ArgumentNullException(nameof(systemId));
            if (uipInstanceId == null) throw new ArgumentNullException(nameof(uipInstanceId));
            if (uipFrameFactory == null) throw new ArgumentNullException(nameof(uipFrameFactory));
            if (uipRendererViewModelFactory == null) throw new ArgumentNullException(nameof(uipRendererViewModelFactory));
            if (uipProgressViewModelFactory == null) throw new ArgumentNullException(nameof(uipProgressViewModelFactory));
            if (callContext == null) throw new ArgumentNullException(nameof(callContext));
            if (uipInformationProvider == null) throw new ArgumentNullException(nameof(uipInformationProvider));
            if (uipAuditTrailFactory == null) throw new ArgumentNullException(nameof(uipAuditTrailFactory));
            if (uipLauncher == null) throw new ArgumentNullException(nameof(uipLauncher));
            if (uipDirectAccessFactory == null) throw new ArgumentNullException(nameof(uipDirectAccessFactory));
            if (subscriptionManagerFactory == null) throw new ArgumentNullException(nameof(subscriptionManagerFactory));
            if (uipClosingCallback == null) throw new ArgumentNullException(nameof(uipClosingCallback));
            if (uipErrorCallback == null) throw new ArgumentNullException(nameof(uipErrorCallback));
            if (uipActionsModelFactory == null) throw new ArgumentNullException(nameof(uipActionsModelFactory));
            if (uipErrorCodeMessageService == null) throw new ArgumentNullException(nameof(uipErrorCodeMessageService));
            // An empty label is rejected as well, with the same ArgumentNullException type as a
            // null one.
            if (string.IsNullOrEmpty(label)) throw new ArgumentNullException(nameof(label));
            if (internalLockManager == null) throw new ArgumentNullException(nameof(internalLockManager));

            this._uipInstanceId = uipInstanceId;
            this._localUipId = this._uipInstanceId.UipId;
            this._uipInformationProvider = uipInformationProvider;
            this._localSystemId = systemId;
            this._context = context;
            this._uipFrameFactory = uipFrameFactory;
            this._uipProgressViewModelFactory = uipProgressViewModelFactory;
            this._uipRendererViewModelFactory = uipRendererViewModelFactory;
            this._uipActionsModelFactory = uipActionsModelFactory;
            this._callContext = callContext;
            this._uipAuditTrailFactory = uipAuditTrailFactory;
            this._uipLauncher = uipLauncher;
            this._uipDirectAccessFactory = uipDirectAccessFactory;
            this._subscriptionManagerFactory = subscriptionManagerFactory;
            this._uipClosingCallback = uipClosingCallback;
            this._uipErrorCallback = uipErrorCallback;
            // The message box service is created here rather than injected, from the system id and
            // the original UIP id.
            this._uipMessageBoxService = new UipMessageBoxService(this._localSystemId, this._localUipId, this.Logger);
            this._uipErrorCodeMessageService = uipErrorCodeMessageService;
            this.ErrorList = new UipFastThreadSafeCollection<UipErrorInformation>();
            this._lockManager = internalLockManager;
            this._launchSource = launchSource;

            this.WindowTitle = label;
            this.ShellState = UipWindowShellState.Ready; // Initial state is a default Ready state

            // The lock is taken so this first write follows the same rule as every other _state
            // write.
            lock (_windowClosingSync)
                this._state = State.Opened; // Our UIP window is now considered opened
        }

        /// <summary>
        /// Handles the window Closing event in three cases. If any handler refuses, the close is
        /// cancelled. If the shell is already ShellClosed, the window is allowed to close.
        /// Otherwise the asynchronous close sequence starts and this event is cancelled, so the
        /// window stays open until a later Closing event finds ShellClosed.
        /// </summary>
        public void OnWindowClosing(object sender, CancelEventArgs e)
        {
            var logEntry = new UipWindowShellLogEntry("OnWindowClosing....", TraceEventType.Information);
            this.Logger.Log(logEntry);

            // Handler consent is checked first, so a refusing child UIP blocks closing even after
            // the shell has reached ShellClosed.
            if (!this.HandlersCanClose())
            {
                e.Cancel = true; // Cancel the Close Event
                logEntry = new UipWindowShellLogEntry("CanClose returned false... cancelling Close event.", TraceEventType.Information);
                this.Logger.Log(logEntry);
                return;
            }

            // Once NotifyOnCloseCompletedAsync has set ShellClosed, the close sequence is finished
            // and the event is let through.
            if (_state == State.ShellClosed)
            {
                e.Cancel = false;
                return;
            }

            // OnCloseCommand is async void, so this call returns at its first await. Further
            // Closing events that arrive while it runs stop at its CloseCommandTriggered check.
            OnCloseCommand();
            e.Cancel = true; // Just wait for the CloseCompleted notification
        }

        /// <summary>
        /// This method gets invoked when the UipRendererViewModel Close operation completed...
        /// </summary>
        public async Task NotifyOnCloseCompletedAsync(bool isClosed)
        {
            var logEntry = new UipWindowShellLogEntry("UipRendererViewModel was closed...", new List<string> { _localSystemId.ToString(), _localUipId.ToString() }, TraceEventType.Information);
            Logger.Log(logEntry);

            // ShellClosed is set before the branch, so a Closing event that arrives during the
            // awaits below passes through once the handlers agree. When isClosed is false, the
            // else branch puts the state back to Opened.
            lock (_windowClosingSync)
                this._state = State.ShellClosed;

            if (isClosed)
            {
                // -> Let us notify the WindowsService that Uip was closed...
                await Task.Run(async () =>
                {
                    logEntry = new UipWindowShellLogEntry("Notifying the Host that we are also Closing now.", new List<string> { _localSystemId.ToString(), _localUipId.ToString() }, TraceEventType.Information);
                    Logger.Log(logEntry);
                    // The id is read from the renderer rather than from _uipInstanceId, so the
                    // host is told the id the renderer actually uses.
                    var uipInstanceId = this.UipRendererViewModel.GetUipInstanceId();
                    // The host callback is awaited inside Task.Run on the thread pool. The outer
                    // ConfigureAwait(true) then resumes on the captured context before the
                    // renderer is disposed.
                    await this._uipClosingCallback.OnUipClosingAsync(_localSystemId, uipInstanceId).ConfigureAwait(true);
                    logEntry = new UipWindowShellLogEntry("Notify Done.", new List<string> { _localSystemId.ToString(), _localUipId.ToString() }, TraceEventType.Information);
                    Logger.Log(logEntry);
                }).ConfigureAwait(true);

                // -> Let us clean some stuff...
                this._uipRendererViewModel.Dispose();
                // Nulling the field rather than the property clears the renderer without raising
                // PropertyChanged. The null checks in OnCloseCommand and InitializeAsync then see
                // no renderer.
                this._uipRendererViewModel = null;

                // We also need to "dispose" the DeviceAccessUip
                var disposeResult = await this._deviceAccess.DisposeAsync().ConfigureAwait(true);

                lock (_windowClosingSync)
                    this._state = State.ShellClosed;

                // The dispose result is only logged; a failed dispose does not change the state.
                logEntry = new UipWindowShellLogEntry("deviceAccess.DisposeAsync " + disposeResult, new List<string> { _localSystemId.ToString(), _localUipId.ToString() }, TraceEventType.Information);
                Logger.Log(logEntry);
            }
            else
            {
                // A close that did not go through returns the shell to Opened, so the next Closing
                // event starts the sequence again.
                lock (_windowClosingSync)
                    this._state = State.Opened;
            }
        }

        /// <summary>
        /// After InitializeAsync this is the renderer's id, not the constructor argument.
        /// </summary>
        public IUipInstanceId GetUipInstanceId()
        {
            return this._uipInstanceId;
        }

        /// <summary>
        /// Loads the UIP. Failures are logged and never rethrown, so callers see them only through
        /// ErrorList or the renderer's LoadingError state.
        /// </summary>
        public async Task InitializeAsync()
        {
            try
            {
                IUipInformation uipInfo = null;
                // Reset so that a failed lookup leaves no device access from an earlier call.
                this._deviceAccess = null;

                // A lookup exception is logged and swallowed here, leaving uipInfo null. It then
                // takes the same CannotGetUipMetadata path as a lookup that returns null.
                try
                {
                    uipInfo = this._uipInformationProvider.GetUipInformation(this._localSystemId, this._localUipId);
                }
                catch (Exception exception)
                {
                    var logEntry = new UipWindowShellLogEntry($"An exception occurred retrieving the UipInformation for SystemId: {this._localSystemId} UipId: {this._localUipId} ", TraceEventType.Error);
                    logEntry.ExtendedProperties.Add("Exception", exception);
                    this.Logger.Log(logEntry);
                }

                if (uipInfo != null)
                {
                    // For example, a metadata style of DIALOG gives IsModal true, while WINDOW
                    // gives false.
                    this.IsModal = uipInfo.Style == UipStyle.DIALOG;
                    this.UipControlLabel = uipInfo.Name;

                    // The subscription manager and device access are built before the renderer
                    // because the renderer factory takes the device access.
                    var subscriptionManager = this._subscriptionManagerFactory.Create(this._localSystemId, this._context, this._callContext);
                    this._deviceAccess = this._uipDirectAccessFactory.Create(this._localSystemId, this._context, this._callContext, subscriptionManager, this._lockManager, this.Logger, this._launchSource, null);

                    this.ErrorList.Clear(); // -> We need to get a fresh start...

                    // -> Create this non-native UipWindow's ViewModel
                    this.UipRendererViewModel = this._uipRendererViewModelFactory.Create(this._localSystemId, this._uipInstanceId, uipInfo.Name, uipInfo, this._uipMessageBoxService, this, this, this._context, this._callContext,
                        this._deviceAccess, this, this);

                    // We need to update our _uipInstanceId because the UipRendererViewModel constructor may have generated a different InstanceId
                    // -> We need to make sure that we have the same _uipInstanceId for Close.
                    this._uipInstanceId = this.UipRendererViewModel.GetUipInstanceId();

                    // -> Create the boot AuditTrail
                    var auditTrail = this._uipAuditTrailFactory.Create(this._localSystemId, this._localUipId.ToString(), this._callContext, this);

                    // -> Create the Frame2
                    this._frame2 = this._uipFrameFactory.Create(auditTrail, (IFrameUi)this.UipRendererViewModel, uipInfo.Version, this._callContext, this._localUipId);

                    // -> Initialize our now-visible Uip Renderer ViewModel
                    await this.UipRendererViewModel.InitializeAsync(this._frame2).ConfigureAwait(true);

                    // Let us initialize the ActionPanel...
                    var uipActionsModel = this._uipActionsModelFactory.Create(this.UipRendererViewModel.DtmUiFunction, this._localSystemId, this._uipInstanceId);
                    // The panel is built only after the renderer's InitializeAsync has run,
                    // because its actions model comes from the renderer's DtmUiFunction and the
                    // refreshed instance id. The panel gets the error callback, not the shell
                    // itself.
                    this.UipActionPanelViewModel = new UipActionPanelViewModel(uipActionsModel, this._localSystemId, this._uipInstanceId, this._uipErrorCallback, this.Dispatcher, this.Logger, this._uipErrorCodeMessageService);
                    // As elsewhere in this class, ConfigureAwait(true) resumes on the captured
                    // synchronization context, so the state assignment below runs back on the
                    // caller's context.
                    await this.UipActionPanelViewModel.InitializeAsync().ConfigureAwait(true);

                    // Ready is set last, after the frame, renderer and action panel have all
                    // initialized. If any earlier step throws, including the cast of the renderer
                    // to IFrameUi, this line is skipped and control goes to the outer catch.
                    this.UipRendererViewModel.State = UipRendererState.Ready;
                }
                else
                {
                    // This path only logs and records the error; no device access, renderer, frame
                    // or action panel is created.
                    var message = $"Unable to retrieve the information for SystemId: {this._localSystemId}  UipId: {this._localUipId}. ";
                    var shellLogEntry = new UipWindowShellLogEntry(message, TraceEventType.Error);
                    this.Logger.Log(shellLogEntry);

                    // The entry uses _uipInstanceId, which on this path is still the id passed to
                    // the constructor.
                    this.ErrorList.AddItem(new UipErrorInformation(this._localSystemId,
                                                                   this._uipInstanceId,
                                                                   UipErrorCodes.CannotGetUipMetadata,
                                                                   this._uipErrorCodeMessageService));
                    // On this path the renderer view model has not been created by this method, so
                    // the State is only set when one already exists.
                    if (this.UipRendererViewModel != null)
                        this.UipRendererViewModel.State = UipRendererState.LoadingError;
                }
            }
            catch (Exception exception)
            {
                // This catch covers failures in the factories, the frame cast and both
                // InitializeAsync calls.
                var logEntry = new UipWindowShellLogEntry("An exception occurred while processing the InitializeAsync(...) method. ", TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", exception);
                this.Logger.Log(logEntry);

                // Any failure during set-up marks the renderer as a loading error, when the
                // renderer exists.
                if (this.UipRendererViewModel != null)
                    this.UipRendererViewModel.State = UipRendererState.LoadingError;
            }
        }

        /// <summary>
        /// Returns null until InitializeAsync has found the metadata, and again after a lookup
        /// fails.
        /// </summary>
        public DeviceAccessUip GetDeviceAccessInstance()
        {
            return this._deviceAccess;
        }

        /// <summary>
        /// Asks every registered Uip handler whether it can close; returns true only when all of them agree.
        /// </summary>
        /// <returns></returns>
        private bool HandlersCanClose()
        {
            // The close checks start for a snapshot taken under the lock, so handlers added or
            // removed meanwhile do not affect this pass.
            var canCloseTasks = new ConcurrentBag<Task<bool>>();
            lock (_uipHandlers_Sync)
                foreach (var uipHandlerPair in this._uipHandlers.ToList())
                    canCloseTasks.Add(uipHandlerPair.Value.CanCloseUipAsync());

            Task.WhenAll(canCloseTasks);
            // Reading Result waits for each task in turn, and the first false ends the check. With
            // no handlers registered, the method returns true.
            foreach (var task in canCloseTasks)
                if (task.Result == false)
                    return false;

            return true;
        }

        /// <summary>
        /// Handles a close request either for this shell's own UIP or for a child UIP, told apart
        /// by comparing the id with the renderer's instance id. It returns a finished task: Success
        /// once the request is dispatched, or UnknownError when anything throws, such as a null
        /// renderer.
        /// </summary>
        public Task<Status> OnUipClosingAsync(SystemId systemId, IUipInstanceId uipInstanceId)
        {
            Status status = null;
            try
            {
                // -> Notify Uip that we are now trying to close the Uip Windowor this Uip.
                this.UipRendererViewModel.State = UipRendererState.Closing;

                Logger.Log(new UipWindowShellLogEntry("OnUipClose callback invoked for UipWindowSHellViewModel...", new List<string> { _localSystemId.ToString(), _localUipId.ToString() }, TraceEventType.Information));

                // The cast expects the concrete UipInstanceId type; any other implementation
                // throws and ends in the UnknownError status.
                if (((UipInstanceId)uipInstanceId).Equals(this.UipRendererViewModel.GetUipInstanceId()))
                {
                    lock (_windowClosingSync)
                    {
                        // While the shell's own close command is running, the host is not called
                        // here; NotifyOnCloseCompletedAsync notifies the host itself after the
                        // renderer closes.
                        if (_state != State.CloseCommandTriggered)
                        {
                            // The host call runs on the thread pool and is not awaited, so this
                            // method returns Success without waiting for the host.
                            Task.Run(() => { this._uipClosingCallback.OnUipClosingAsync(_localSystemId, uipInstanceId); });
                        }
                    }
                }
                else
                {
                    // A child handler is removed before it is closed, so a second close request
                    // for the same id finds nothing and only logs.
                    IUipHandler uipHandler = null;
                    lock (_uipHandlers_Sync)
                        this._uipHandlers.TryRemove(uipInstanceId, out uipHandler);

                    if (uipHandler != null)
                        uipHandler.CloseUipAsync();
                    else
                        Logger.Log(new UipWindowShellLogEntry("OnUipClose callback invoked for UipWindowShellViewModel...", new List<string> { _localSystemId.ToString(), _localUipId.ToString() }, TraceEventType.Information));
                }

                status = new Status(UipErrorCodes.Success, StatusType.UipService, true);
            }
            catch (Exception exception)
            {
                Logger.Log(new UipWindowShellLogEntry("An exception occurred while processing the OnUipClosingAsync callback.", new List<string> { _localSystemId.ToString(), _localUipId.ToString() }, TraceEventType.Error) { ExtendedProperties = { { "Exception", exception } } });
                status = new Status(UipErrorCodes.UnknownError, StatusType.UipService, false);
            }
            return Task.FromResult(status);
        }

        /// <summary>
        /// Logs the notification and forwards it to the error callback without awaiting it. Any
        /// exception, including one from a null notification while building the log text, is
        /// logged, and the method still completes.
        /// </summary>
        public Task OnUipErrorAsync(IUipErrorInformation uipErrorNotification)
        {
            try
            {
                Logger.Log(new UipWindowShellLogEntry($"OnUipErrorAsync callback: UipErrorInformation [ErrorCode: {uipErrorNotification.ErrorCode}, UipId: {uipErrorNotification.UipInstanceId.UipId.ToString()}, InstanceId: {uipErrorNotification.UipInstanceId.InstanceId.ToString()}]", new List<string> { this._localSystemId.ToString(), _localUipId.ToString() }, TraceEventType.Information));
                this._uipErrorCallback.OnUipErrorAsync(uipErrorNotification);
            }
            catch (Exception exception)
            {
                Logger.Log(new UipWindowShellLogEntry("An exception occurred while processing the OnUipErrorAsync callback.", new List<string> { _localSystemId.ToString(), _localUipId.ToString() }, TraceEventType.Error) { ExtendedProperties = { { "Exception", exception } } });
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Runs the shell's close sequence: guard against re-entry, close every child handler and
        /// wait for all of them, clear the handler table, then ask the renderer to close with this
        /// shell passed in. Because it is async void, callers cannot await it, so every error is
        /// caught and logged here.
        /// </summary>
        private async void OnCloseCommand()
        {
            try
            {
                lock (_windowClosingSync)
                {
                    // A second trigger while a close is running is ignored; this is what stops
                    // repeated window Closing events.
                    if (_state == State.CloseCommandTriggered)
                    {
                        Logger.Log(new UipWindowShellLogEntry("_isCloseCommandTriggered is already triggered. Just do nothing and return...", new List<string> { _localSystemId.ToString(), _localUipId.ToString() }, TraceEventType.Information));
                        return;
                    }

                    // When the state is already ShellClosed it is left as is, so the sequence
                    // still runs while Closing events keep passing through.
                    if (_state != State.ShellClosed)
                        _state = State.CloseCommandTriggered;
                }

                Logger.Log(new UipWindowShellLogEntry($"OnCloseCommand invoked for UipWindowShellViewModel...", new List<string> { _localSystemId.ToString(), _localUipId.ToString() }, TraceEventType.Information));

                // Every handler is asked to close at once. The bag keeps the tasks so each result
                // can be read after WhenAll.
                var uipCloseResults = new ConcurrentBag<Task<CloseUipResult>>();
                lock (_uipHandlers_Sync)
                    foreach (var uipHandlerPair in this._uipHandlers.ToList())
                        uipCloseResults.Add(uipHandlerPair.Value.CloseUipAsync());

                // Let us wait for the UipHandlers CloseAsync to complete...
                await Task.WhenAll(uipCloseResults).ConfigureAwait(true);

                // Results are only logged; a failed child close does not stop the renderer from
                // being closed.
                foreach (var closeResult in uipCloseResults)
                {
                    if (closeResult.Result.Status.IsSuccessful == false)
                        Logger.Log(new UipWindowShellLogEntry("Closed UIP result: Failed", new List<string> { _localSystemId.ToString(), _localUipId.ToString() }, TraceEventType.Information));
                    else
                        Logger.Log(new UipWindowShellLogEntry("Closed UIP result: Succeeded", new List<string> { _localSystemId.ToString(), _localUipId.ToString() }, TraceEventType.Information));
                }

                // Handlers are dropped even when their close failed.
                lock (_uipHandlers_Sync)
                    this._uipHandlers.Clear();

                this.Logger.Log(new UipWindowShellLogEntry("Closing the UipRendererViewModel", new List<string> { _localSystemId.ToString(), _localUipId.ToString() }, TraceEventType.Information));

                if (this.UipRendererViewModel != null)
                {
                    // A renderer that is already Deactivated is not closed again.
                    if (this.UipRendererViewModel.State != UipRendererState.Deactivated)
                    {
                        // -> Notify Uip that we are now trying to close the Uip Windowor this Uip.
                        this.UipRendererViewModel.State = UipRendererState.Closing;

                        // Step1: Let us close the dialog...
                        await this.UipRendererViewModel.CloseAsync(this).ConfigureAwait(true);
                    }
                }

                uipCloseResults = null; // Clear uipCloseResults
            }
            catch (Exception exception)
            {
                Logger.Log(new UipWindowShellLogEntry("An exception occurred while processing the OnCloseCommand callback!", new List<string> { _localSystemId.ToString(), _localUipId.ToString() }, TraceEventType.Error) { ExtendedProperties = { { "Exception", exception } } });

                // The close sequence did not finish, so a later close may start it again.
                lock (_windowClosingSync)
                    if (_state == State.CloseCommandTriggered)
                        _state = State.Opened;
            }
        }

        /// <summary>
        /// Only a concrete UipProgressModel is accepted; any other progress UI, including null,
        /// gets InvalidArgument and leaves ShellState unchanged. The tuple carries whatever
        /// UipProgressViewModel holds afterwards, so a rejected request returns the previous view
        /// model or null.
        /// </summary>
        public Task<Tuple<IUipProgressViewModel, Status>> ShowProgressAsync(IProgressUi uipProgressModel)
        {
            Status status = null;
            try
            {
                if (uipProgressModel is UipProgressModel concreteProgressModel)
                {
                    Logger.Log(new UipWindowShellLogEntry("Showing Progress Bar... [Message: " + concreteProgressModel?.Message + "]", this._localSystemId, this._localUipId, TraceEventType.Information));
                    // The shell is passed to the factory; its OnProgressClosingAsync resets
                    // ShellState and clears this property.
                    this.UipProgressViewModel = (UipProgressViewModel)this._uipProgressViewModelFactory.Create(concreteProgressModel, this);
                    this.ShellState = UipWindowShellState.ShowingProgressBar;

                    status = new Status(UipErrorCodes.Success, StatusType.UipService, true);
                }
                else
                {
                    status = new Status(UipErrorCodes.InvalidArgument, StatusType.UipService, false);
                }
            }
            catch (Exception exception)
            {
                // An exception sets the shell back to Ready so it does not stay in the progress
                // state. The error is logged at Information level with the exception attached.
                this.ShellState = UipWindowShellState.Ready;
                Logger.Log(new UipWindowShellLogEntry("An exception occurred while showing the Progress Bar... [Message: " + (uipProgressModel as UipProgressModel)?.Message + "]", this._localSystemId, this._localUipId, TraceEventType.Information) { ExtendedProperties = { { "Exception", exception } } });
                status = new Status(UipErrorCodes.InvalidArgument, StatusType.UipService, false);
            }

            return Task.FromResult(Tuple.Create((IUipProgressViewModel)this.UipProgressViewModel, status));
        }

        /// <summary>
        /// Ignores which progress view model is closing and resets the shell to Ready with no
        /// progress view model, whichever one was shown.
        /// </summary>
        public Task OnProgressClosingAsync(IUipProgressViewModel uipProgressViewModel)
        {
            this.ShellState = UipWindowShellState.Ready;
            this.UipProgressViewModel = null;
            return Task.CompletedTask;
        }

        /// <summary>
        /// Opens a DTM UI as a normal window by delegating to the two-argument overload with
        /// UipStyle.WINDOW. A result that is not an InvokeId, including null, yields null.
        /// </summary>
        public async Task<InvokeId> OpenDtmUiAsync(Guid functionId)
        {
            try
            {
                var result = await OpenDtmUiAsync(functionId, UipStyle.WINDOW).ConfigureAwait(true);
                switch (result)
                {
                    case InvokeId invokeId:
                        return invokeId;

                    default:
                        return null;
                }
            }
            catch (FdiException)
            {
                // FdiException passes through without logging; any other exception is logged with
                // the function id and then rethrown as well.
                throw;
            }
            catch (Exception exception)
            {
                var logEntry = new UipWindowShellLogEntry("An exception occurred while calling the OpenDtmUi... functionId: " + functionId.ToString() + " from uipId: " + this._localUipId.ToString(), TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", exception);
                Logger.Log(logEntry);
                throw;
            }
        }

        /// <summary>
        /// Works like OpenDtmUiAsync(Guid) but with UipStyle.DIALOG, and its log entry also carries
        /// the system and UIP ids.
        /// </summary>
        public async Task<InvokeId> OpenDtmUiModalAsync(Guid functionId)
        {
            try
            {
                var result = await OpenDtmUiAsync(functionId, UipStyle.DIALOG).ConfigureAwait(true);

                switch (result)
                {
                    case InvokeId invokeId:
                        return invokeId;

                    default:
                        return null;
                }
            }
            catch (FdiException)
            {
                throw;
            }
            catch (Exception exception)
            {
                var logEntry = new UipWindowShellLogEntry($"An exception occurred while calling the OpenDtmUiModalAsync... functionId: " + functionId.ToString() + " from uipId: " + this._localUipId.ToString(), _localSystemId, _localUipId, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", exception);
                Logger.Log(logEntry);
                throw;
            }
        }

        /// <summary>
        /// Closes one child UIP by its invoke id, which must be a UipInstanceId. Otherwise an
        /// ArgumentException is thrown before the try block and reaches the caller; every later
        /// failure is logged and swallowed.
        /// </summary>
        public async Task CloseDtmUiAsync(InvokeId invokeId)
        {
            var uipInstanceId = invokeId as UipInstanceId;
            if (uipInstanceId == null)
                throw new ArgumentException("'invokeId' is not of Type: UipInstanceId");

            try
            {
                IUipHandler uipHandler = null;
                // The handler is removed from the table before it is closed, so it is gone even
                // when its close fails.
                lock (_uipHandlers_Sync)
                    if (_uipHandlers.TryRemove(uipInstanceId, out uipHandler) == false)
                    {
                        var logEntry = new UipWindowShellLogEntry("Unable to find the uipHandler...", _localSystemId, _localUipId, TraceEventType.Error);
                        logEntry.ExtendedProperties.Add("UipInstanceId", uipInstanceId);
                        Logger.Log(logEntry);
                    }

                // A missing handler is logged twice: once inside the lock with the id attached,
                // and again here with a formatted message.
                if (uipHandler == null)
                {
                    string message = string.Format("Unable to close the Uip for InvokeId: {0}. UipHandler is not found.", uipInstanceId);
                    var logEntry = new UipWindowShellLogEntry(message, _localSystemId, _localUipId, TraceEventType.Error);
                    Logger.Log(logEntry);
                }
                else
                {
                    this.Logger.Log(new UipWindowShellLogEntry($"Closing Uip... [SystemId: {uipHandler.SystemId.ToString()}, UipId: {uipHandler.UipInstanceId.UipId.ToString()}, InstanceId: {uipHandler.UipInstanceId.InstanceId.ToString()}]", _localSystemId, _localUipId, TraceEventType.Information));
                    CloseUipResult result = await uipHandler.CloseUipAsync().ConfigureAwait(true);
                    // The close result is only logged; nothing is retried and the handler is not
                    // put back.
                    if (result.Status.IsSuccessful)
                    {
                        this.Logger.Log(new UipWindowShellLogEntry("Successfully Closed Uip...", _localSystemId, _localUipId, TraceEventType.Information));
                    }
                    else
                    {
                        this.Logger.Log(new UipWindowShellLogEntry("Failed to Close Uip...", _localSystemId, _localUipId, TraceEventType.Error));
                    }
                }
            }
            catch (Exception exception)
            {
                var logEntry = new UipWindowShellLogEntry(string.Format("An exception occurred while calling the OpenDtmUi... InvokeId: {0}", uipInstanceId), _localSystemId, _localUipId, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", exception);
                Logger.Log(logEntry);
            }
        }
    }
}
