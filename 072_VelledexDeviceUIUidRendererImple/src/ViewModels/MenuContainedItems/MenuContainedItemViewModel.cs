using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Windows.Input;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;
using Velledex.Utilities.Common.Command;
using Velledex.Utilities.Common.ViewModels;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.MenuContainedItems
{
    /// <summary>
    /// Derived menu items supply InitializeDataAsync. This base wires the submenu toggle and the
    /// background load command. LaunchCommand is left null for a subclass to set.
    /// </summary>
    public abstract class MenuContainedItemViewModel : BaseViewModel, IItemViewModelDataInitialization, IMenuItem, IDisposable, IItemBehavior
    {
        #region Members

        /// <summary>
        /// Object to use for thread locking
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2119:SealMethodsThatSatisfyPrivateInterfaces")]
        private readonly object thisLock = new object();

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the underlying UidNode for this UidViewModel
        /// </summary>
        protected IUidBase UidNode
        {
            get { return this.uidNode; }
            set { this.uidNode = value; }
        }

        /// <summary>
        /// Gets or sets the current view item state
        /// </summary>
        public ItemState State
        {
            get { return this.state; }
            set { RaiseAndSetIfChanged("State", ref this.state, value); }
        }

        /// <summary>
        /// Gets or sets the current view data source
        /// </summary>
        public ViewDataSource View
        {
            get { return this.view; }
            set { RaiseAndSetIfChanged("View", ref this.view, value); }
        }

        /// <summary>
        /// Gets or sets the launch command to launch UID type
        /// </summary>
        public ICommand LaunchCommand
        {
            get { return this.launchCommand; }
            set { RaiseAndSetIfChanged("LaunchCommand", ref this.launchCommand, value); }
        }

        /// <summary>
        /// Gets or sets the command that loads the items
        /// </summary>
        public ICommand LoadItemsCommand
        {
            get
            {
                return this.loadItemsCommand;
            }
            set
            {
                RaiseAndSetIfChanged("LoadItemsCommand", ref this.loadItemsCommand, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the is submenu open or not
        /// </summary>
        public bool IsSubMenuOpen
        {
            get
            {
                return this.isSubmenuOpen;
            }
            set
            {
                this.isSubmenuOpen = value;
                this.OnPropertyChanged("IsSubMenuOpen");
            }
        }

        /// <summary>
        /// Gets or sets the command to open or close submenu
        /// </summary>
        public ICommand OpenCloseSubMenuCommand
        {
            get
            {
                return this.openCloseSubMenuCommand;
            }
            set
            {
                RaiseAndSetIfChanged("OpenCloseSubMenuCommand", ref this.openCloseSubMenuCommand, value);
            }
        }

        /// <summary>
        /// Gets or sets the tool tip help for the menu item
        /// </summary>
        public string TooltipHelp
        {
            get
            {
                return this.tooltipHelp;
            }
            set
            {
                RaiseAndSetIfChanged("TooltipHelp", ref this.tooltipHelp, value);
            }
        }

        /// <summary>
        /// Gets or sets the label for the menu view model
        /// </summary>
        public string Label
        {
            get
            {
                return this.label;
            }
            set
            {
                RaiseAndSetIfChanged("Label", ref this.label, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the given menu item is visible or not
        /// </summary>
        public bool Visibility
        {
            get
            {
                return this.visibility;
            }
            set
            {
                this.RaiseAndSetIfChanged("Visibility", ref this.visibility, value);
            }
        }

        #endregion

        #region Private Members

        /// <summary>
        /// The Ccs node holding additional information
        /// </summary>
        private IUidBase uidNode;

        /// <summary>
        /// The current state of the item
        /// </summary>
        private ItemState state;

        /// <summary>
        /// The current view data source of the item
        /// </summary>
        private ViewDataSource view;

        /// <summary>
        /// The launch command to launch UID type
        /// </summary>
        private ICommand launchCommand;

        /// <summary>
        /// The command that loads the items
        /// </summary>
        private ICommand loadItemsCommand;

        /// <summary>
        /// Indicates whether the given item is has submenu open or not
        /// </summary>
        private bool isSubmenuOpen;

        /// <summary>
        /// The command to open or close submenu
        /// </summary>
        private ICommand openCloseSubMenuCommand;

        /// <summary>
        /// The tool tip help for the menu item
        /// </summary>
        private string tooltipHelp;

        /// <summary>
        /// The label of the item displayed
        /// </summary>
        private string label;

        /// <summary>
        /// A value indicating whether the given item is visible or not
        /// </summary>
        private bool visibility;

        /// <summary>
        /// A value indicating whether this object has been disposed or not
        /// </summary>
        private bool disposed;

        #endregion

        #region Protected Members

        /// <summary>
        /// Holds the host action notification service for notifying disposal
        /// </summary>
        protected IActionNotificationService HostActionNotificationService;

        /// <summary>
        /// Gets or sets the renderer behavior for managing the state of the viewmodel
        /// </summary>
        protected IRendererBehavior RendererBehavior;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MenuContainedItemViewModel"/> class
        /// </summary>
        /// <param name="uidItem">The native click item</param>
        /// <param name="logger">The logger to record diagnostics</param>
        /// <param name="hostActionNotificationService">Host action notification service for notifying disposal</param>
        /// <param name="view">The view data source</param>
        protected MenuContainedItemViewModel(IUidBase uidItem, ILogger logger, IActionNotificationService hostActionNotificationService, ViewDataSource view)
            : base(logger)
        {
            this.UidNode = uidItem;
            this.HostActionNotificationService = hostActionNotificationService;
            this.View = view;
            // The commands are built from instance methods, so each one keeps this view model
            // reachable until Dispose clears it.
            this.OpenCloseSubMenuCommand = new RelayCommand(new Action<object>(this.OpenCloseCommandHandler));
            // The load command only starts initialization on a worker thread. The derived class's
            // InitializeDataAsync sets its own data and state.
            this.LoadItemsCommand = new CommonAsyncCommand(new Action<object>(this.LoadItemsCommandHandler));
            // IsSubMenuOpen raises change notification on every set, even when the value is
            // unchanged, so this line always notifies. The other properties use
            // RaiseAndSetIfChanged and notify only on a real change.
            this.IsSubMenuOpen = false;
            // A new item starts enabled. Derived classes or the renderer behavior may change State
            // afterwards.
            this.State = ItemState.Enabled;
        }

        #endregion

        /// <summary>
        /// Initialize item asynchronously
        /// </summary>
        /// <returns>The status of initialization</returns>
        public abstract Task<Status> InitializeDataAsync();

        /// <summary>
        /// Command Handler for ContextMenu.OpenCloseCommand
        /// </summary>
        private void OpenCloseCommandHandler()
        {
            // Toggles on each invocation, and the command parameter is ignored. Two quick
            // invocations return the submenu to where it started.
            this.IsSubMenuOpen = !this.IsSubMenuOpen;
        }

        /// <summary>
        /// Extracts Data from result object of a current UidNodeParameter
        /// </summary>
        /// <typeparam name="T">Type of data to extract</typeparam>
        /// <param name="result">Result containing data</param>
        /// <param name="defaultValue">Default value to return if data not found</param>
        /// <returns>Returns the extracted data</returns>
        protected T ExtractData<T>(SingleResult<T> result, object defaultValue)
        {
            T returnValue = default(T);
            try
            {
                // A successful status takes the result's own data, even when that data is null or
                // default. Any other status falls back to the caller's default value.
                switch (result.Status.IsSuccessful)
                {
                    case true:
                        returnValue = result.Data;
                        break;
                    default:
                        // The cast unboxes or converts the object to T. When defaultValue is not a
                        // T (for example an int passed where T is long), it throws
                        // InvalidCastException. A null default for a value type throws
                        // NullReferenceException. The catch below turns both into default(T).
                        returnValue = (T)defaultValue;
                        break;
                }
            }
            catch (Exception ex)
            {
                // A null result, or a null Status, also ends up here. The caller then gets
                // default(T), not defaultValue, so for an int the value is 0 and for a reference
                // type it is null.
                string msg = string.Format("[{0}] Exception ExtractData: {1}", this.GetType().Name, ex);
                // Failures are logged at Information level only, and the exception is swallowed,
                // so callers cannot tell a failure from a real default value.
                Logger.Log(new LogEntry(msg, TraceEventType.Information));
                returnValue = default(T);
            }

            return returnValue;
        }

        /// <summary>
        /// Dispose/clean up this menu item clicked event
        /// </summary>
        /// <param name="disposing">Dispose managed resources if this param is true, otherwise dispose unmanaged resources</param>
        protected virtual void Dispose(bool disposing)
        {
            // Guarded by the disposed flag, so a second Dispose call does nothing. The flag is set
            // even when disposing is false.
            if (!this.disposed)
            {
                if (disposing)
                {
                    // Clearing the commands raises property change notifications. Bindings then
                    // see null commands, and any command already running keeps its own reference.
                    this.HostActionNotificationService = null;
                    this.UidNode = null;
                    this.LaunchCommand = null;
                    // A load task that is already running keeps executing InitializeDataAsync
                    // after this line. It may then see a null UidNode.
                    this.LoadItemsCommand = null;
                    this.OpenCloseSubMenuCommand = null;
                }

                this.disposed = true;
            }
        }

        /// <summary>
        /// Dispose/clean up this menu item clicked event
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            // The base has no finalizer here, but a derived class that adds one will not have it
            // run after an explicit Dispose.
            GC.SuppressFinalize(this);
        }

        #region IItemBehavior

        /// <summary>
        /// This method updates the behavior
        /// </summary>
        /// <param name="rendererBehavior">Renderer behavior object</param>
        public void UpdateBehavior(IRendererBehavior rendererBehavior)
        {
            // The behavior is only stored here. It can be replaced at any time and may be null
            // until set, so derived code reading RendererBehavior should allow for that.
            this.RendererBehavior = rendererBehavior;
        }

        #endregion

        #region Command Handlers

        /// <summary>
        /// Handles the Open close command
        /// </summary>
        /// <param name="obj">Unused object parameter</param>
        private void OpenCloseCommandHandler(object obj)
        {
            this.OpenCloseCommandHandler();
        }

        /// <summary>
        /// Handles the load items command
        /// </summary>
        /// <param name="obj">Unused object parameter</param>
        private void LoadItemsCommandHandler(object obj)
        {
            // Task.Factory.StartNew with a Func<Task<Status>> yields a Task<Task<Status>>, and the
            // result is discarded, so nothing waits for InitializeDataAsync to finish, nor for its
            // returned status. A fault thrown inside it is never observed here, and the command
            // returns as soon as the outer task is queued.
            Task.Factory.StartNew<Task<Status>>(new Func<Task<Status>>(this.InitializeDataAsync));
        }

        #endregion
    }
}
