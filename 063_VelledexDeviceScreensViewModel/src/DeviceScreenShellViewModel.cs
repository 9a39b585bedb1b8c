/*
 * Holds the shell view model that hosts a device screen: its window label, device identity, Copy
 * All / Save / Cancel button state and tooltips, error collections and keyboard modifier state.
 * The constructor checks the required services, sets the loading label and message, disables all
 * four buttons and builds the commands. It then registers with the device messenger and subscribes
 * handlers to event-aggregator events for node selection, compare selection, navigation, failed
 * initialization, completed initialization and pending parameter writes. The four Ctrl/Shift key
 * properties feed one combined Ctrl+Shift state, which is published as a CtrlShiftEvent only when
 * it changes. Two change channels exist: most properties raise the base OnPropertyChanged, while
 * the key properties raise the separate PropertyChanged2 event.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;

using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Common.ViewModels;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.ViewModel.Events;
using Velledex.DeviceUI.Compare.Common;
using Velledex.DeviceUI.Compare.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Events;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;
using Velledex.Utilities.Common.Command;
using Velledex.Utilities.Common.Events;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceScreens.ViewModel
{
    using Status = System.Action<Interfaces.DeviceScreenStatus>;

    public partial class DeviceScreenShellViewModel : DeviceScreenBaseViewModel, IDeviceScreenShellViewModel, IMessengerMember, IDeviceScreenMainWindowCallback, IDisposable
    {
        #region Private Fields

        private readonly object asyncLock = new object();
        private readonly object navigationSelectionChangedLockObject = new object();
        private readonly object statusLock = new object();

        private IDeviceScreenUiViewModel deviceScreenUiViewModel;
        private DeviceMenu deviceScreenMenuViewModel;
        private IDeviceScreenToolBarViewModel deviceScreenToolBarViewModel;
        private ViewDataSource deviceScreenDataSource;

        /// <summary>
        /// Parameter view models keyed by string; ConcurrentDictionary allows concurrent reads and
        /// writes without taking one of the lock objects above.
        /// </summary>
        private ConcurrentDictionary<string, IParameterViewModel> parameterViewModelDictionary = new ConcurrentDictionary<string, IParameterViewModel>();

        private bool enableCopyAllToLeftButton;
        private bool enableCopyAllToRightButton;
        private bool enableSaveButton;
        private bool enableCancelButton;

        private string copyAllToLeftButtonTooltip;
        private string copyAllToRightButtonTooltip;
        private string deviceTag; // devicescreens cspnet ext conf only
        private string deviceType; // devicescreens cspnet ext conf only
        private string deviceRevision; // devicescreens cspnet ext conf only
        private Protocol deviceProtocol; // devicescreens cspnet ext conf only

        string windowLabel;
        string deviceScreenMessage;
        string initializingMessage;
        List<DeviceScreenError> errors;
        bool hasInitializationFailed;
        string viewError;
        /// <summary>
        /// Readonly, so it can only be assigned in the constructor, where it is fixed to
        /// NodeDetail.
        /// </summary>
        readonly DeviceScreenMode mUiMode;
        /// <summary>
        /// The hosting mode of the screen that shows this shell (set by the screen).
        /// </summary>
        public DeviceScreenMode HostingMode { get; set; }
        string hostName;
        DeviceScreenStatus mCurrentStatus;
        IDeviceModelProvider deviceModelProvider;
        INodeDetails lastSelectedNode;
        IDeviceScreenViewModelFactory viewModelFactory;
        
        /// <summary>
        /// Starts false in the constructor; being protected, derived classes can read and change
        /// it.
        /// </summary>
        protected bool DeviceIsConnected;

        private readonly IEventAggregator eventAggregator;

        DelegateCommand<Key?> keyUnpressedCommand;
        DelegateCommand<Key?> keyPressedCommand;
        private bool isRightCtrlPressed;
        private bool isLeftCtrlPressed;
        /// <summary>
        /// Backing field for LeftShiftPressed.
        /// </summary>
        bool _isLeftShipFiftPressed;
        private bool _isRightShiftPressed;
        private bool _isCurrentCtrlShiftKeyPressed;
        /// <summary>
        /// A second change-notification event, separate from the base class's notifications; in
        /// this code only the four Ctrl/Shift properties raise it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged2;

        private bool _isScanProgressDisplayed;

        IDeviceScreenUiViewModel onlineDeviceScreenViewModel;
        IDeviceScreenUiViewModel offlineDeviceScreenViewModel;
        string topLevelMenuSelected;
        bool isInitializingView;
        IDeviceMessenger messenger;
        FastThreadSafeCollection<DeviceScreenError> errorsList;
        string deviceStatus;
        IScanDeviceProgressTracker scanDeviceProgressTracker;
        ICommand copyAllToLeftCommand;
        ICommand copyAllToRightCommand;
        ICommand saveCommand;
        DelegateCommand cancelCommand;
        string windowLabelBase;
        bool disposed;

        public string HostName;

        #endregion

        #region ViewModel Properties

        /// <summary>
        /// Indicates whether the Copy All to Left should be enabled or not
        /// </summary>
        public bool EnableCopyAllToLeftButton
        {
            // The setter is private, so only this class can toggle the button; every assignment
            // raises a notification, even when the value is unchanged.
            get { return enableCopyAllToLeftButton; }
            private set
            {
                enableCopyAllToLeftButton = value;
                OnPropertyChanged("EnableCopyAllToLeftButton");
            }
        }

        /// <summary>
        /// Indicates whether the Copy All to Right should be enabled or not
        /// </summary>
        public bool EnableCopyAllToRightButton
        {
            get { return enableCopyAllToRightButton; }
            private set
            {
                enableCopyAllToRightButton = value;
                OnPropertyChanged("EnableCopyAllToRightButton");
            }
        }

        /// <summary>
        /// Indicates whether the Save should be enabled or not
        /// </summary>
        public bool EnableSaveButton
        {
            get { return enableSaveButton; }
            // Same pattern as the Copy All flags: private setter, and a notification on every
            // assignment.
            private set { enableSaveButton = value;
                OnPropertyChanged("EnableSaveButton");
            }
        }

        /// <summary>
        /// Indicates whether the Cancel should be enabled or not
        /// </summary>
        public bool EnableCancelButton
        {
            get { return enableCancelButton; }
            private set { enableCancelButton = value;
                OnPropertyChanged("EnableCancelButton");
            }
        }
       
        /// <summary>
        /// Bound from the view; the constructor assigns a command that forwards the released key to
        /// KeyUnpressed.
        /// </summary>
        public DelegateCommand<Key?> KeyUnpressedCommand
        {
            get { return keyUnpressedCommand; }
            set { keyUnpressedCommand = value; }
        }
        public DelegateCommand<Key?> KeyPressedCommand
        {
            get { return keyPressedCommand; }
            set { keyPressedCommand = value; }
        }

        /// <summary>
        /// Each of the four modifier setters stores its flag, raises PropertyChanged2 and then
        /// re-evaluates the combined Ctrl+Shift state. Re-evaluating after every key change keeps
        /// CtrlShiftEvent in step with whichever key was pressed or released last.
        /// </summary>
        public bool RightCtrlPressed
        {
            get
            {
                return isRightCtrlPressed;

            }
            set
            {
                isRightCtrlPressed = value;
                OnPropertyChanged2("RightCtrlPressed");
                UpdateControlShiftKeytState();
            }
        }


        public bool LeftCtrlPressed
        {
            get
            {
                return isLeftCtrlPressed;

            }
            set
            {
                isLeftCtrlPressed = value;
                OnPropertyChanged2("LeftCtrlPressed");
                UpdateControlShiftKeytState();
            }
        }

        public bool LeftShiftPressed
        {
            get
            {
                return _isLeftShipFiftPressed;
            }
            set
            {
                _isLeftShipFiftPressed = value; OnPropertyChanged2("LeftShiftPressed");
                UpdateControlShiftKeytState();
            }
        }

        public bool RightShiftPressed
        {
            get { return _isRightShiftPressed; }
            set { _isRightShiftPressed = value; OnPropertyChanged2("RightShiftPressed"); UpdateControlShiftKeytState(); }
        }


        void UpdateControlShiftKeytState()
        {
            // The getter is read only for its side effect: it compares the combined state with the
            // cached one and publishes CtrlShiftEvent when they differ. The discard drops the
            // returned value.
            _ = IsCtrlShiftPressed;
        }


        public bool IsCtrlShiftPressed
        {
            get
            {

                // && binds tighter than ||, so this is true when any Ctrl key is held together
                // with any Shift key. For example, LeftCtrl true and RightShift true matches the
                // fourth pair, while both Ctrl keys without a Shift key give false.
                var isCtrlShiftPressed =
                   RightCtrlPressed && RightShiftPressed
                   || RightCtrlPressed && LeftShiftPressed
                   || LeftCtrlPressed && LeftShiftPressed
                   || LeftCtrlPressed && RightShiftPressed;

                // Publishes only on a transition. Pressing Ctrl gives false, equal to the cached
                // false, so nothing is sent. Adding Shift gives true and publishes true once.
                // Releasing Ctrl gives false and publishes false. The cache is updated after the
                // publish.
                if (isCtrlShiftPressed != _isCurrentCtrlShiftKeyPressed)
                {
                    OnCtrlShiftKeyEventPropertyChanged2(isCtrlShiftPressed);
                    _isCurrentCtrlShiftKeyPressed = isCtrlShiftPressed;
                }
                return _isCurrentCtrlShiftKeyPressed;
            }
        }

        private void OnCtrlShiftKeyEventPropertyChanged2(bool isCtrlShiftPressed)
        {
            // Sends the new combined state as the event payload to every subscriber of
            // CtrlShiftEvent on the shared aggregator.
            eventAggregator.GetEvent<CtrlShiftEvent>().Publish(isCtrlShiftPressed);
        }

        /// <summary>
        /// CallerMemberName fills in the calling member's name when no argument is given; the
        /// callers in this class pass the name explicitly.
        /// </summary>
        protected virtual void OnPropertyChanged2([CallerMemberName] string propertyName = null)
        {
            PropertyChanged2?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger"></param>
        /// <param name="messenger">An instance of an object that implements IDeviceMessenger interface</param>
        /// <param name="errorHandler">An instance of an object that implements IDeviceScreenErrorHandler interface</param>
        /// <param name="deviceTag">See IDeviceScreenShellViewModel for description</param>
        /// <param name="deviceType">See IDeviceScreenShellViewModel for description</param>
        /// <param name="deviceRevision">See IDeviceScreenShellViewModel for description</param>
        /// <param name="deviceProtocol">See IDeviceScreenShellViewModel for description</param>
        /// <param name="deviceScreenToolBarViewModel">An instance of IDevicetScreenToolBarViewModel</param>
        public DeviceScreenShellViewModel(ILogger logger,
                                          IDeviceMessenger messenger,
                                          IDeviceScreenErrorHandler errorHandler,
                                          string deviceTag,
                                          string deviceType,
                                          string deviceRevision,
                                          Protocol deviceProtocol,
                                          IDeviceScreenToolBarViewModel deviceScreenToolBarViewModel,
                                          IScanDeviceProgressTracker scanDeviceProgressTracker,
                                          IEventAggregator eventAggregator) : base(logger, errorHandler)
        {
            // Null checks on four dependencies; they run after the base constructor has already
            // received logger and errorHandler.
            if (messenger == null) throw new ArgumentNullException("messenger");
            if (logger == null) throw new ArgumentNullException("logger");
            if (errorHandler == null) throw new ArgumentNullException("errorHandler");
            if (deviceScreenToolBarViewModel == null) throw new ArgumentNullException("deviceScreenToolBarViewModel");

            this.eventAggregator = eventAggregator;

            this.DeviceIsConnected = false;

            // With a tag "T1", a type "D" and a revision "2", the label reads "T1 [D Rev. 2] - "
            // followed by the resource's Loading text. In the constructor, deviceType and
            // deviceRevision are used only here; the DeviceType and DeviceRevision properties are
            // not assigned.
            WindowLabel = string.Format("{0} [{1} Rev. {2}] - {3}",
                                        deviceTag,
                                        deviceType,
                                        deviceRevision,
                                        DeviceScreenResource.Loading
                                        );

            DeviceTag = deviceTag;
            DeviceProtocol = deviceProtocol;

            // The message and status start in their loading / NotInitialized state before any
            // event subscription exists.
            DeviceScreenMessage = DeviceScreenResource.Loading;
            MainScreenStatusUpdate(DeviceScreenStatus.NotInitialized);

            // Stays true until the DeviceScreenInitializationCompletedEvent handler subscribed
            // below clears it.
            IsInitializingView = true;
            // The only assignment to the readonly mode field.
            mUiMode = DeviceScreenMode.NodeDetail;

            this.deviceScreenToolBarViewModel = deviceScreenToolBarViewModel;
                       
            // Tool tip for Left and Right Arrow Button.
            CopyAllToLeftButtonTooltip = DeviceScreenResource.CopyAllToLeftButtonTooltip;
            CopyAllToRightButtonTooltip = DeviceScreenResource.CopyAllToRightButtonTooltip;

            // initialize the commands
            this.CopyAllToLeftCommand = new CommonAsyncCommand(o => CopyAllToLeft());
            this.CopyAllToRightCommand = new CommonAsyncCommand(o => CopyAllToRight());
            SaveCommand = new CommonAsyncCommand(o => Save());
            // Unlike the other three, Cancel is a DelegateCommand with a CanExecute predicate, so
            // its availability is decided by CanExecuteCancelCommand.
            CancelCommand = new DelegateCommand(ExecuteCancelCommand, CanExecuteCancelCommand);
            
            // disable buttons until we become active
            EnableCopyAllToLeftButton = false;
            EnableCopyAllToRightButton = false;
            EnableCancelButton = false;
            EnableSaveButton = false;

            // Two error stores start empty: a thread-safe collection behind ErrorsList and a plain
            // list in the errors field.
            ErrorsList = new FastThreadSafeCollection<DeviceScreenError>();
            errors = new List<DeviceScreenError>();

            // The shell registers itself with the messenger (it implements IMessengerMember)
            // before the instance is stored in Messenger.
            messenger.Register(this);
            Messenger = messenger;

            // The lambdas forward the nullable key, possibly null, to KeyUnpressed and KeyPressed.
            KeyUnpressedCommand = new DelegateCommand<Key?>(o => { KeyUnpressed(o); });
            KeyPressedCommand = new DelegateCommand<Key?>(o => { KeyPressed(o); });
            ScanDeviceProgressTracker = scanDeviceProgressTracker;

            // The subscriptions come last, so any handler that runs afterwards finds the commands,
            // collections and messenger already set. NavigationSelectionChangedEvent is routed
            // straight to ProcessDeviceMenuSelected.
            this.eventAggregator.GetEvent<NodeSelectionChangedEvent>().Subscribe(OnNodeSelectionChangedAsync);
            this.eventAggregator.GetEvent<CompareNodeSelectionChangedEvent>().Subscribe(OnCompareNodeSelectionChanged);
            this.eventAggregator.GetEvent<NavigationSelectionChangedEvent>().Subscribe(ProcessDeviceMenuSelected);
            this.eventAggregator.GetEvent<UnsuccessfulInitializationEvent>().Subscribe(OnUnsuccessfulInitialization);
            // The busy indicator is cleared when initialization completes.
            this.eventAggregator.GetEvent<DeviceScreenInitializationCompletedEvent>().Subscribe((s) => IsInitializingView = false);
            // The event type name is spelled as declared; pending-write notifications go to
            // ParameterNotificationEvent.
            this.eventAggregator.GetEvent<ParameteWithPendingWriteNotificationEvent>().Subscribe(ParameterNotificationEvent);
        }

        #endregion
        /// <summary>
        /// Raises the base OnPropertyChanged, not PropertyChanged2, like the other non-key
        /// properties.
        /// </summary>
        public bool IsScanProgressDisplayed
        {
            get
            {
                return _isScanProgressDisplayed;
            }
            set
            {
                _isScanProgressDisplayed = value;
                OnPropertyChanged("IsScanProgressDisplayed");
            }
        }

        /// <summary>
        /// Tag for the device
        /// devicescreens cspnet ext conf only
        /// </summary>
        public string DeviceTag
        {
            // Device identity properties have public setters and notify on every assignment. The
            // constructor sets DeviceTag and DeviceProtocol directly.
            get { return deviceTag; }
            set
            {
                deviceTag = value;
                OnPropertyChanged("DeviceTag");
            }
        }

        /// <summary>
        /// Device type for the device
        /// devicescreens cspnet ext conf only
        /// </summary>
        public string DeviceType
        {
            get { return deviceType; }
            set
            {
                deviceType = value;
                OnPropertyChanged("DeviceType");
            }
        }

        /// <summary>
        /// Device Revision for the device
        /// devicescreens cspnet ext conf only
        /// </summary>
        public string DeviceRevision
        {
            get { return deviceRevision; }
            set
            {
                deviceRevision = value;
                OnPropertyChanged("DeviceRevision");
            }
        }

        /// <summary>
        /// Device protocol for the device
        /// devicescreens cspnet ext conf only
        /// </summary>
        public Protocol DeviceProtocol
        {
            get { return deviceProtocol; }
            set
            {
                deviceProtocol = value;
                OnPropertyChanged("DeviceProtocol");
            }
        }

        /// <summary>
        /// The private setter is used once, in the constructor, with the resource tooltip text.
        /// </summary>
        public string CopyAllToLeftButtonTooltip // Tool tip for Left and Right Arrow Button.
        {
            get { return copyAllToLeftButtonTooltip; }
            private set
            {
                copyAllToLeftButtonTooltip = value;
                OnPropertyChanged("CopyAllToLeftButtonTooltip");
            }
        }
    }
}
