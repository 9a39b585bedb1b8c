/*
 * Routes messages from the device window to handler methods and carries the dependencies those
 * handlers use. The constructor validates and stores its services, then fills a table that maps
 * each MessageType to one handler that takes an untyped payload. Most handlers first check the
 * payload's runtime type and return quietly if it does not match. UI work is run on the WPF
 * application dispatcher. The save/cancel and copy-all enable requests go to a full-hosted
 * callback, a partially hosted callback or the main view model, depending on the screen mode and
 * on whether that callback is set.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.UipHosting.Interfaces;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Async;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.Messages;
using Velledex.DeviceScreens.Factory;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.View;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
using Velledex.Utilities.Common;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceScreens
{
    public partial class DeviceScreen : ScreenLauncher, IDeviceScreenCallback, IUipClosingCallback, IUipErrorCallback
    {
        #region private member variables

        //Contains the sub windows that have been created under the main window.
        private readonly List<ISubWindowContent> _subWindows = new List<ISubWindowContent>();
        /// <summary>
        /// Only FullHosted and PartiallyHosted are tested for. Any other mode, or a matching mode
        /// whose callback is null, sends button enable requests to the main view model instead.
        /// </summary>
        private readonly DeviceScreenMode _deviceScreenMode;
        /// <summary>
        /// Receives button enable requests when the mode is PartiallyHosted and this reference is
        /// not null.
        /// </summary>
        private readonly IDeviceScreenPartialCallBack _deviceScreenCallback;
        /// <summary>
        /// Receives button enable requests when the mode is FullHosted and this reference is not
        /// null.
        /// </summary>
        private readonly IDeviceScreenFullCallBack _deviceScreenFullCallBack;
        private readonly SubWindowContentFactory _subWindowContentFactory;

        private IUipHandler _uipHandler;

        private readonly IDeviceScreenAccessServices _deviceScreenAccessServices;
        private Velledex.Utilities.Common.ViewDataSource _viewModel; // ViewModel of the Device screen associated with this window
        private readonly IDeviceScreenViewModelFactory _deviceScreenViewModelFactory;
        /// <summary>
        /// A ConcurrentDictionary lets entries be added and removed from several threads without
        /// taking _lockObject.
        /// </summary>
        private readonly ConcurrentDictionary<ActionId, DeviceScreenMethodView> _pendingActions = new ConcurrentDictionary<ActionId, DeviceScreenMethodView>();
        /// <summary>
        /// Filled once by InitializeDispatcher. Dictionary.Add throws ArgumentException on a
        /// repeated key, so each MessageType can map to at most one handler.
        /// </summary>
        private readonly Dictionary<MessageType, Action<object>> _messageDispatcher = new Dictionary<MessageType, Action<object>>();
        private IDeviceScreenNotifierCallback _deviceScreenErrorCallback;
        private readonly IDeviceScreenHostOptions _deviceScreenHostOptions;
        private readonly IUipLauncher _uipLauncher;
        private readonly IUipInformationProvider _uipInformationProvider;
        private readonly INodeModelHandlerFactory _nodeModelHandlerFactory;
        private readonly INodeSelectionListProvider _nodeSelectionListProvider;
        private IDeviceModelProvider _deviceModelProvider;
        private IDeviceModelProvider _deviceModelProviderLeft;
        private IDeviceModelProvider _deviceModelProviderRight;
        private readonly IDeviceConnectionStatusServiceAdministrator _deviceConnectionStatusServiceAdministrator;
        private readonly IDeviceTypeInfoProvider _deviceTypeInfoProvider;
        private readonly IAsyncOperation _asyncOperation;
        private ISubscriptionsTracker _uidSubscriptionsTracker;
        private SystemId _systemId;
        private IModelContext _modelContext;
        private CallContext _callContext;
        private readonly object _lockObject = new object();
        private readonly object _lockUipHandlerObject = new object();
        private IEventAggregator _eventAggregator;
        /// <summary>
        /// Keeps the same aggregator instance that the constructor also passes to the base
        /// ScreenLauncher.
        /// </summary>
        private readonly IEventAggregator _captiveEventAggregator;
        /// <summary>
        /// UIP handlers keyed by Guid. A plain Dictionary is not thread-safe, so concurrent access
        /// to it needs outside locking.
        /// </summary>
        private readonly Dictionary<Guid, IUipHandler> _uipHandlerList = new Dictionary<Guid, IUipHandler>();
        #endregion

        #region Properties
        /// <summary>
        /// This property used for identifying the messages on ccs global event bus
        /// </summary>
        public override MessengerName MemberName { get; } = MessengerName.DeviceScreenHost;
        #endregion 

        #region Constructor

        /// <summary>
        /// To create an instance of DeviceScreen class
        /// </summary>
        /// <param name="logger">Reference to the Logger object</param>
        /// <param name="messenger">Reference to the MessengerService Object</param>
        /// <param name="errorHandler">Used for error notifications</param>
        /// <param name="nodeSelectionListProvider"></param>
        /// <param name="deviceScreenViewModelFactory"></param>
        /// <param name="nodeHandlerContentFactory">Reference to the NodeHandlerContentFactory object</param>
        /// <param name="subWindowContentFactory">Reference to the SubWindowContentFactory object</param>
        /// <param name="uipLauncherFactory"></param>
        /// <param name="uipInformationProvider"></param>
        /// <param name="deviceScreenAccessServices">Reference to IDeviceScreenAccessServices, used for dialog and environment managers</param>
        /// <param name="deviceConnectionStatusServiceAdministrator"></param>
        /// <param name="deviceTypeInfoProvider"></param>
        /// <param name="electronicSignatureService"></param>
        /// <param name="eventAggregator"></param>
        /// <param name="deviceScreenHostOptions"></param>
        public DeviceScreen(ILogger logger, IDeviceMessenger messenger, IDeviceScreenErrorHandler errorHandler, IDeviceScreenAccessServices deviceScreenAccessServices, INodeSelectionListProvider nodeSelectionListProvider, IDeviceScreenViewModelFactory deviceScreenViewModelFactory,
            INodeModelHandlerFactory nodeHandlerContentFactory, SubWindowContentFactory subWindowContentFactory, IUipLauncherFactory uipLauncherFactory, IUipInformationProvider uipInformationProvider, IDeviceConnectionStatusServiceAdministrator deviceConnectionStatusServiceAdministrator, IDeviceTypeInfoProvider deviceTypeInfoProvider, IElectronicSignatureService electronicSignatureService, IEventAggregator eventAggregator, IDeviceScreenHostOptions deviceScreenHostOptions) : base(logger, messenger, errorHandler, electronicSignatureService, eventAggregator)
        {
            // Only these eight parameters are null-checked. The others, such as
            // nodeSelectionListProvider, deviceTypeInfoProvider and deviceScreenHostOptions, are
            // stored as given. The base constructor has already run with logger and
            // eventAggregator before these checks.
            if (logger == null) throw new ArgumentNullException(nameof(logger));
            if (nodeHandlerContentFactory == null) throw new ArgumentNullException(nameof(nodeHandlerContentFactory));
            if (subWindowContentFactory == null) throw new ArgumentNullException(nameof(subWindowContentFactory));
            if (deviceScreenViewModelFactory == null) throw new ArgumentNullException(nameof(deviceScreenViewModelFactory));
            if (deviceScreenAccessServices == null) throw new ArgumentNullException(nameof(deviceScreenAccessServices));
            if (uipLauncherFactory == null) throw new ArgumentNullException(nameof(uipLauncherFactory));
            if (uipInformationProvider == null) throw new ArgumentNullException(nameof(uipInformationProvider));
            if (deviceConnectionStatusServiceAdministrator == null) throw new ArgumentNullException(nameof(deviceConnectionStatusServiceAdministrator));

            Logger = logger;
            _nodeSelectionListProvider = nodeSelectionListProvider;
            _deviceScreenViewModelFactory = deviceScreenViewModelFactory;
            _nodeModelHandlerFactory = nodeHandlerContentFactory;
            // The factory is called once, so each DeviceScreen owns a single launcher for its
            // whole lifetime.
            _uipLauncher = uipLauncherFactory.Create();
            _uipInformationProvider = uipInformationProvider;
            _deviceConnectionStatusServiceAdministrator = deviceConnectionStatusServiceAdministrator;
            _deviceTypeInfoProvider = deviceTypeInfoProvider;
            // The async helper is built with the same logger this screen uses.
            _asyncOperation = new AsyncOperation(logger);
            _captiveEventAggregator = eventAggregator;
            _deviceScreenHostOptions = deviceScreenHostOptions;
            // Any exception while storing the factories or building the dispatcher table is logged
            // as an error entry and then rethrown, so construction fails rather than producing a
            // screen with a partial message table.
            try
            {
                _subWindowContentFactory = subWindowContentFactory;
                _deviceScreenAccessServices = deviceScreenAccessServices;
                InitializeDispatcher();
            }
            catch (Exception ex)
            {
                if (logger != null)
                {
                    logger.Log(new LogEntry($"Failed to create Device Screen due to {ex.Message}", TraceEventType.Error));
                }
                // A bare throw keeps the original exception and its stack trace for the caller.
                throw;
            }
        }

        /// <summary>
        /// To create message dispatch for each message
        /// </summary>
        private void InitializeDispatcher()
        {
            // Registration only stores delegates. The lambdas below read CurrentMainViewModel when
            // a message is handled, not when it is registered.
            _messageDispatcher.Add(MessageType.LaunchUipWindow, HandleLaunchUipWindow);
            _messageDispatcher.Add(MessageType.PopUpMessage, PopUpMessageToUser);
            _messageDispatcher.Add(MessageType.CreateDiscreetActionView, OnUidActionCompleted);
            // The payload is cast directly to IDeviceScreenError, so a payload of another type
            // throws InvalidCastException instead of being skipped like the type-checked handlers.
            _messageDispatcher.Add(MessageType.HandleError, message => CurrentMainViewModel.HandleDeviceScreenError((IDeviceScreenError)message));
            _messageDispatcher.Add(MessageType.ClearError, message => CurrentMainViewModel.HandleClearDeviceScreenError((IDeviceScreenError)message));
            _messageDispatcher.Add(MessageType.CloseMainWindow, CloseDeviceScreen);
            _messageDispatcher.Add(MessageType.ChangeLowerLevelNodeSelection, HandleChangeLowerLevelNodeSelection);
            _messageDispatcher.Add(MessageType.EnableSaveAndCancel, HandleEnableSaveAndCancel);
            _messageDispatcher.Add(MessageType.OpenUserAction, HandleUserActionLaunch);
            _messageDispatcher.Add(MessageType.UidClearAllActionData, HandleUidClearAllActionData);
            _messageDispatcher.Add(MessageType.LaunchUidScreenShortCut, HandleLaunchUidScreenShortCut);
            _messageDispatcher.Add(MessageType.UidInteractionCompleteResult, HandleActionComplete);
            _messageDispatcher.Add(MessageType.RefreshDeviceScreenError, HandleRefreshDeviceScreenError);
        }
        #endregion

        #region MessageHandlerMethods

        /// <summary>
        /// Hides the action dialog when all action data is cleared
        /// </summary>
        /// <param name="payload"></param>
        private void HandleUidClearAllActionData(object payload)
        {
            // The as operator yields null both for a null payload and for any other type, so
            // either case is ignored without a report.
            DeviceScreenMethodView deviceScreenMethodView = payload as DeviceScreenMethodView;
            if (deviceScreenMethodView == null)
            {
                return;
            }
            // Dispatcher.Invoke runs HideActionDialog synchronously on the UI thread, because WPF
            // objects may only be touched from the thread that owns them. The calling thread
            // blocks until the dialog is hidden.
            Application.Current.Dispatcher.Invoke(deviceScreenMethodView.HideActionDialog);
        }

        /// <summary>
        /// Refresh device screen
        /// </summary>
        private void HandleRefreshDeviceScreenError(object payload = null)
        {
            // The guard means a refresh message that arrives while there is no main view model
            // does nothing.
            if (CurrentMainViewModel == null)
            {
                return;
            }
            CurrentMainViewModel.RefreshDeviceScreenError();
        }

        /// <summary>
        /// To handle the action complete messages from device window
        /// </summary>
        /// <param name="payload">message object</param>
        private void HandleActionComplete(object payload)
        {
            // Handling is the same as for clearing all action data: a matching payload's action
            // dialog is hidden on the UI thread, and anything else is ignored.
            DeviceScreenMethodView currentActiveMethodWindow = payload as DeviceScreenMethodView;
            if (currentActiveMethodWindow == null)
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(currentActiveMethodWindow.HideActionDialog);
        }

        /// <summary>
        /// To handle the screen shortcut launch messages from device window
        /// </summary>
        /// <param name="payload">message object</param>
        private void HandleLaunchUidScreenShortCut(object payload)
        {
            // A shortcut launch only hides the current method window's action dialog here. Opening
            // the shortcut target is not done in this handler.
            DeviceScreenMethodView currentActiveMethodWindow = payload as DeviceScreenMethodView;
            if (currentActiveMethodWindow == null)
            {
                return;
            }
            Application.Current.Dispatcher.Invoke(currentActiveMethodWindow.HideActionDialog);
        }

        /// <summary>
        /// Enables Or Disables CopyAll To Left And Copy All To Right Button
        /// </summary>
        /// <param name="payload"></param>
        private void HandleChangeLowerLevelNodeSelection(object payload = null)
        {
            // The is bool test rejects null and boxed values of other types. For example, the
            // string "true" is ignored rather than parsed.
            if (!(payload is bool))
            {
                return;
            }
            bool isEnable = (bool)payload;
            // The full-hosted check runs first. Example: mode FullHosted with a null full callback
            // skips both branches and falls through to the main view model cast below.
            if (_deviceScreenMode == DeviceScreenMode.FullHosted && _deviceScreenFullCallBack != null)
            {
                _deviceScreenFullCallBack.EnableCopyAllToLeftAndCopyAllToRight(isEnable);
                return;
            }
            if (_deviceScreenMode == DeviceScreenMode.PartiallyHosted && _deviceScreenCallback != null)
            {
                _deviceScreenCallback.EnableCopyAllToLeftAndCopyAllToRight(isEnable);
                return;
            }
            ((IDeviceScreenMainWindowCallback)CurrentMainViewModel).ActivateCopyAllButtons(isEnable);
        }

        /// <summary>
        /// Enables Or Disables Save And Cancel Buttons
        /// </summary>
        /// <param name="payload"></param>
        private void HandleEnableSaveAndCancel(object payload = null)
        {
            if (!(payload is bool))
            {
                return;
            }
            bool isEnable = (bool)payload;
            // In full-hosted mode the early return skips the sub-window refresh at the end of this
            // method.
            if (_deviceScreenMode == DeviceScreenMode.FullHosted && _deviceScreenFullCallBack != null)
            {
                _deviceScreenFullCallBack.EnableSaveAndCancel(isEnable);
                return;
            }
            // The partially hosted callback and the main view model paths both fall through to the
            // sub-window refresh below.
            if (_deviceScreenMode == DeviceScreenMode.PartiallyHosted && _deviceScreenCallback != null)
            {
                _deviceScreenCallback.EnableSaveAndCancel(isEnable);
            }
            else
            {
                ((IDeviceScreenMainWindowCallback)CurrentMainViewModel).ActivateActionButtons(isEnable);
            }
            // ToList takes a snapshot of the matching sub-windows first, so each
            // IUidScreenContentViewModel gets UpdateActionsButton after the host buttons have
            // changed.
            _subWindows.OfType<IUidScreenContentViewModel>().ToList().ForEach(contentViewModel => contentViewModel.UpdateActionsButton());
        }


        /// <summary>
        /// Handles Open Uip windows
        /// </summary>
        /// <param name="payload"></param>
        private void HandleLaunchUipWindow(object payload)
        {
            // Only a LaunchUipMessage reaches ShowUip. A null payload or any other type is
            // reported instead of being ignored.
            LaunchUipMessage message = payload as LaunchUipMessage;
            if (message != null)
            {
                ShowUip(message);
            }
            else
            {
                // GetType().Name gives the runtime type's name, so a derived class reports its own
                // name. The error is shown to the user as a popup with application-exception
                // disposition.
                ErrorHandler.HandleError(GetType().Name, "HandleLaunchUipWindow", "Unrecognized Windows Message", ErrorDisposition.ApplicationException, null, ErrorDisplayType.Popup);
            }
        }


        #endregion
    }
}
