using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.BulkEdit.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.DeviceUI.UidRenderer.Resources;
using Velledex.Utilities.Common.ViewModels;

namespace Velledex.DeviceUI.BulkEdit.Implementation.ViewModels
{
    /// <summary>
    /// Represents an abstract ViewModel for the Top Level Bulk Edit Menu.
    /// </summary>
    public abstract class TopLevelBulkEditMenuViewModel : BaseViewModel, IBulkEditUidRenderer, IUidRenderer, IDisposable, IDynamicItem, IErrorHandling, IErrorNotification, IItemErrorCallback
    {
        #region Fields
        /// <summary>
        /// Represents the object that will be used to synchronize the bulk edit parameter lists.
        /// </summary>
        private readonly object _stateLockObject = new object();

        /// <summary>
        /// Represents the object that will be used to synchronize the error states of the parameters.
        /// </summary>
        private readonly object _errorStatesLockObject = new object();

        /// <summary>
        /// Represents the object that will be used to synchronize the state of the menu item.
        /// </summary>
        protected readonly object StateLockObject = new object();

        /// <summary>
        /// Represents the dictionary of bulk edit parameters used by the BulkEdit Menu Item.
        /// </summary>
        private readonly Dictionary<string, IBulkEditParameterViewModel> _bulkEditParameterItemDictionary = new Dictionary<string, IBulkEditParameterViewModel>();

        /// <summary>
        /// Represents the master list of bulk edit parameters used by the BulkEdit Menu Item.
        /// </summary>
        private readonly Dictionary<string, IBulkEditParameterViewModel> _bulkEditSelectedParameterItemDictionary = new Dictionary<string, IBulkEditParameterViewModel>();

        /// <summary>
        /// Represents the resources used for displaying the error message of the Bulk Edit Menu ViewModel.
        /// </summary>
        private readonly IResources _errorMessage = new ErrorMessage();

        /// <summary>
        /// Represents the bulk edit parameter factory that will be used to create Bulk Edit parameter ViewModel.
        /// </summary>
        private readonly IBulkEditParameterViewModelFactory _bulkEditParameterViewModelFactory;

        /// <summary>
        /// Represents the dictionary that contains the error states of each parameter.
        /// </summary>
        private readonly Dictionary<IParameterViewModel, List<ErrorState>> _errorStates = [];

        /// <summary>
        /// Represents the distinct error states collected from the parameters.
        /// </summary>
        private List<ErrorState> _uniqueErrorStates = new List<ErrorState>();

        /// <summary>
        /// Indicates whether the menu item has been disposed.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Represents the label of the menu item.
        /// </summary>
        private string _label;

        /// <summary>
        /// Represents the state of the menu item.
        /// </summary>
        private ItemState _state;
        /// <summary>
        /// Represents the search text for the menu item.
        /// </summary>
        private string _searchText;

        /// <summary>
        /// Represents the command for searching down in the menu item.
        /// </summary>
        private ICommand _searchDownCommand;

        /// <summary>
        /// The error state.
        /// </summary>
        private ErrorState _errorState;

        /// <summary>
        /// Represents a list of error state that occurred in this view model.
        /// </summary>
        private IList<string> _uniqueError;

        /// <summary>
        /// The parent callback handler
        /// </summary>
        private IItemErrorCallback _parentErrorCallback;
        #endregion

        #region Properties
        /// <summary>
        /// Represents the provider for the list of UI Parameters View Model which the Bulk Edit Component will process.
        /// </summary>
        protected readonly IBulkEditParameterViewModelListProvider BulkEditParameterViewModelListProvider;

        /// <summary>
        /// Represents the interface to handle the callback to the host.
        /// </summary>
        protected readonly IBulkEditHostCallback HostCallback;

        /// <summary>
        /// Gets the parameter browse path of the node.
        /// </summary>
        public string NodeBrowsePath => BulkEditParameterViewModelListProvider?.NodeBrowsePath;

        /// <summary>
        /// Gets the list of Bulk Edit parameter select for Bulk Edit Menu.
        /// </summary>
        public List<IBulkEditParameterViewModel> BulkEditParameterListToView => _bulkEditParameterItemDictionary?.Values?.ToList();

        /// <summary>
        /// Gets or sets the label of the menu item.
        /// </summary>
        public string Label
        {
            get => _label;
            set
            {
                _label = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the state of the menu item.
        /// </summary>
        public ItemState State
        {
            get => _state;
            set
            {
                _state = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the search text of the menu item.
        /// </summary>
        public string SearchText
        {
            get => _searchText;
            set
            {
                _searchText = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the command for searching down in the menu item.
        /// </summary>
        public ICommand SearchDownCommand
        {
            get => _searchDownCommand;
            set
            {
                _searchDownCommand = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets the last error state of Wagoner UI from UID.
        /// </summary>
        public ErrorState ErrorState
        {
            get => _errorState;
            protected set
            {
                _errorState = value;
                OnPropertyChanged(nameof(ErrorState));
            }
        }

        /// <summary>
        /// List of unique errors from all the parameters present in the UID Menu.
        /// </summary>
        public IList<string> UniqueError
        {
            get => _uniqueError;
            protected set
            {
                _uniqueError = value;
                OnPropertyChanged(nameof(UniqueError));
            }
        }

        /// <summary>
        /// Method to get the error message string from error state.
        /// </summary>
        /// <param name="errorState">Error state returned by the parameter.</param>
        public string GetErrorMessage(ErrorState errorState)
        {
            var errorMessage = string.Empty;
            if (_errorMessage is not null)
            {
                // The resource key is the enum member name, so renaming an ErrorState member
                // breaks its message lookup.
                errorMessage = _errorMessage.GetString(errorState.ToString());
            }

            return errorMessage;
        }

        /// <summary>
        /// Gets or sets the parent callback handler.
        /// </summary>
        public IItemErrorCallback ErrorCallback
        {
            get => _parentErrorCallback;
            protected set
            {
                _parentErrorCallback = value;
                OnPropertyChanged(nameof(ErrorCallback));
            }
        }
        #endregion

        #region Constructor(s)
        /// <summary>
        /// Initializes a new instance of the <see cref="TopLevelBulkEditMenuViewModel" /> class.
        /// </summary>
        /// <param name="bulkEditParameterViewModelFactory">The bulk edit parameter factory that will be used to create Bulk Edit parameter ViewModel.</param>
        /// <param name="bulkEditParameterViewModelListProvider">The provider for the list of <see cref="IParameterViewModel" /> which the Bulk Edit Component will process.</param>
        /// <param name="hostCallback">The interface to handle the callback to the host.</param>
        /// <param name="logger">Represents the logger that will be use to manage the diagnostic logging.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="bulkEditParameterViewModelFactory" /> is null.<br />
        /// - or -<br />
        /// <paramref name="bulkEditParameterViewModelListProvider" /> is null.<br />
        /// - or -<br />
        /// <paramref name="hostCallback" /> is null.
        /// </exception>
        protected TopLevelBulkEditMenuViewModel(
            IBulkEditParameterViewModelFactory bulkEditParameterViewModelFactory,
            IBulkEditParameterViewModelListProvider bulkEditParameterViewModelListProvider,
            IBulkEditHostCallback hostCallback,
            ILogger logger) : base(logger)
        {
            _bulkEditParameterViewModelFactory = bulkEditParameterViewModelFactory ?? throw new ArgumentNullException(nameof(bulkEditParameterViewModelFactory));
            BulkEditParameterViewModelListProvider = bulkEditParameterViewModelListProvider ?? throw new ArgumentNullException(nameof(bulkEditParameterViewModelListProvider));

            this.HostCallback = hostCallback ?? throw new ArgumentNullException(nameof(hostCallback));

            // The state is set under the lock shared with derived classes through UpdateState.
            // This raises PropertyChanged during construction, before any derived constructor has
            // run.
            lock (StateLockObject)
            {
                State = ItemState.Initializing;
            }
        }
        #endregion

        #region Other Method(s)
        /// <summary>
        /// Method to add the bulk edit parameter to the list.
        /// </summary>
        /// <param name="parameter">Represents the bulk edit parameter of type <see cref="IBulkEditParameterViewModel"/>.</param>
        protected virtual Task AddBulkEditParameter(IBulkEditParameterViewModel parameter)
        {
            var logString = new StringBuilder();

            lock (_stateLockObject)
            {
                // The reference id is the unique key. Adding a second parameter with the same id
                // is a no-op that only gets logged, and the first view model is kept.
                if (!_bulkEditParameterItemDictionary.ContainsKey(parameter.ParameterRendererViewModel.ParameterReferenceId))
                {
                    logString.Append("Adding parameter in _bulkEditParameterItemList\n");
                    _bulkEditParameterItemDictionary.Add(parameter.ParameterRendererViewModel.ParameterReferenceId, parameter);

                    //// Common observable collection is accessible to UID shell menu wagoner. 
                    //// Raise this property change event will refresh the list of parameter in UID shell menu wagoner.
                    OnPropertyChanged(nameof(BulkEditParameterListToView));
                }
                else
                {
                    logString.Append("Parameter already in dictionary. Skipped adding parameter in _bulkEditParameterItemList.\n");
                }
            }

            // The log is written outside the lock, so the logger does not hold up other users of
            // the visible list.
            logString.Append($"\nReferenceId: {parameter.ParameterRendererViewModel.ParameterReferenceId}" +
                $"\nLabel: {parameter.ParameterRendererViewModel.Label}" +
                $"\nBrowseName: {parameter.ParameterRendererViewModel.BrowseName}");

            var log = new BulkEditLogEntry.BulkEditMenuLogEntry(logString.ToString(), [nameof(AddBulkEditParameter)], TraceEventType.Information);
            Logger.Log(log);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Method to remove the bulk edit parameter in the list.
        /// </summary>
        /// <param name="parameterReferenceId">Represents the reference id of the bulk edit parameter of type <see cref="IBulkEditParameterViewModel"/>.</param>
        protected virtual Task RemoveBulkEditParameter(string parameterReferenceId)
        {
            var logString = new StringBuilder();

            lock (_stateLockObject)
            {
                // The Count check is redundant with ContainsKey. A missing id only gets logged and
                // does not throw.
                if (_bulkEditParameterItemDictionary.Count > 0 && _bulkEditParameterItemDictionary.ContainsKey(parameterReferenceId))
                {
                    logString.Append("Removing parameter in _bulkEditParameterItemList\n");
                    _bulkEditParameterItemDictionary.Remove(parameterReferenceId);

                    //// Common observable collection is accessible to UID shell menu wagoner. 
                    //// Raise this property change event will refresh the list of parameter in UID shell menu wagoner.
                    OnPropertyChanged(nameof(BulkEditParameterListToView));
                }
                else
                {
                    logString.Append("Parameter NOT found in dictionary. Skipped removing parameter in _bulkEditParameterItemList.\n");
                }
            }

            logString.Append($"\nReferenceId: {parameterReferenceId}");

            var log = new BulkEditLogEntry.BulkEditMenuLogEntry(logString.ToString(), [nameof(RemoveBulkEditParameter)], TraceEventType.Information);
            Logger.Log(log);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Boolean Method to check if <see cref="_bulkEditParameterItemDictionary"/> is NOT EMPTY
        /// </summary>
        /// <returns>Return TRUE if collection has parameters.</returns>
        public bool HasParameters()
        {
            // The do/while(false) runs once. Only the read of Count is guarded by the lock.
            bool hasParameters;
            do
            {
                lock (_stateLockObject)
                {
                    hasParameters = _bulkEditParameterItemDictionary.Count > 0;
                }
            } while (false);

            return hasParameters;
        }

        /// <summary>
        /// Method to clear the collection <see cref="_bulkEditParameterItemDictionary"/>
        /// </summary>
        public void UnloadParameters()
        {
            do
            {
                lock (_stateLockObject)
                {
                    _bulkEditParameterItemDictionary.Clear();
                }
            } while (false);
        }

        /// <summary>
        /// PreProcess method.
        /// </summary>
        public void PreProcess()
        {
            ResetFlags();
        }

        /// <summary>
        /// Creates and assigns <see cref="IBulkEditParameterViewModel" />s to
        /// <see cref="TopLevelBulkEditMenuViewModel.BulkEditParameterListToView" />.
        /// </summary>
        /// <param name="parameters">The collection of <see cref="IParameterBase" /> to create the <see cref="IBulkEditParameterViewModel" />s.</param>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="parameters" /> is null.
        /// </exception>
        protected Task CreateAndAssignParameters(
            List<IParameterBase> parameters)
        {
            if (parameters is null)
            {
                throw new ArgumentNullException(nameof(parameters));
            }

            var step = 0;
            var log = new StringBuilder();
            log.Append($"Creating and assigning parameters:\n\nNodeBrowsePath: {NodeBrowsePath}" +
                $"\nParameters Count: {parameters.Count}\n\n");
            log.Append($"{++step}. Clearing previous list of bulk edit parameters.\n");

            lock (_stateLockObject)
            {
                // The visible list is rebuilt from scratch. The master list is kept, so view
                // models created earlier stay tracked for RefreshState, ResetFlags and disposal.
                _bulkEditParameterItemDictionary.Clear();
            }

            log.Append($"{++step}. Started processing parameters.\n");

            var currentIndex = 0;
            // The input list is iterated through a copy, so the caller may change it while this
            // runs.
            foreach (var parameter in parameters.ToList())
            {
                log.Append($"\n\t===============[{++currentIndex}]===============\n" +
                    "\n\ta. Creating bulk edit parameter.\n");

                //// Create and add param to master list (dictionary)
                //// Get from master list and add to Bulk Edit Parameter List to View (collection)
                var viewModel = _bulkEditParameterViewModelFactory.CreateViewModel(
                    parameter,
                    Logger);
                var referenceId = viewModel.ParameterRendererViewModel.ParameterReferenceId;

                log.Append($"\n\t\tReferenceId: {referenceId}" +
                    $"\n\t\tLabel: {viewModel.ParameterRendererViewModel.Label}" +
                    $"\n\t\tBrowseName: {viewModel.ParameterRendererViewModel.BrowseName}\n");

                // The master list is accessed without _stateLockObject, so it must only be touched
                // from one thread at a time.
                if (_bulkEditSelectedParameterItemDictionary.ContainsKey(referenceId))
                {
                    log.Append($"\n\tb. Parameter already in bulk edit parameter master list.\n");
                    viewModel.ParameterRendererViewModel.Dispose();
                    viewModel = _bulkEditSelectedParameterItemDictionary[referenceId];
                }
                else
                {
                    log.Append($"\n\tb. Adding parameter in bulk edit parameter master list.\n");
                    _bulkEditSelectedParameterItemDictionary.Add(referenceId, viewModel);
                }

                lock (_stateLockObject)
                {
                    if (_bulkEditParameterItemDictionary.ContainsKey(referenceId))
                    {
                        log.Append($"\n\tc. Parameter already in bulk edit parameter list.\n");
                    }
                    else
                    {
                        log.Append($"\n\tc. Adding parameter in bulk edit parameter list.\n");
                        _bulkEditParameterItemDictionary.Add(referenceId, viewModel);

                        //// Common observable collection is accessible to UID shell menu wagoner. 
                        //// Raise this property change event will refresh the list of parameter in UID shell menu wagoner.
                        OnPropertyChanged(nameof(BulkEditParameterListToView));
                    }
                }
            }

            log.Append("\n\t===================================");
            var banner = new BulkEditLogEntry.BulkEditMenuLogEntry(log.ToString(), [nameof(CreateAndAssignParameters)], TraceEventType.Information);
            Logger.Log(banner);

            return Task.CompletedTask;
        }

        /// <summary>
        /// Gets the <see cref="IBulkEditParameterViewModel"/> using <see cref="IParameterViewModel"/>.
        /// </summary>
        /// <param name="parameter">Represents the <see cref="IParameterViewModel"/>.</param>
        /// <returns><see cref="IBulkEditParameterViewModel"/> from the master list, or a newly created one that is added to it.</returns>
        /// <exception cref="ArgumentNullException">
        /// <paramref name="parameter" /> is null.
        /// </exception>
        protected IBulkEditParameterViewModel GetParameterViewModel(IParameterViewModel parameter)
        {
            if (parameter is null)
            {
                throw new ArgumentNullException(nameof(parameter));
            }

            IBulkEditParameterViewModel result;
            var referenceId = parameter.ParameterReferenceId;
            var step = 0;
            var log = new StringBuilder();
            log.Append($"{++step}. Getting bulk edit parameter: \n");
            log.Append($"\nReferenceId: {parameter.ParameterReferenceId}" +
                    $"\nLabel: {parameter.Label}" +
                    $"\nBrowseName: {parameter.BrowseName}\n");
            // Existing view models are reused by reference id. For an unknown id, a view model is
            // created and stored, but it is not added to the visible list.
            _bulkEditSelectedParameterItemDictionary.TryGetValue(referenceId, out result);
            log.Append($"{++step}. Is parameter present in bulk edit parameter master list? {result != null}\n");

            if (result is null)
            {
                log.Append($"{++step}. Create bulkEdit parameter vm and add to bulk edit parameter master list.\n");
                result = _bulkEditParameterViewModelFactory.CreateViewModel(parameter, Logger);
                _bulkEditSelectedParameterItemDictionary.Add(referenceId, result);
            }

            var banner = new BulkEditLogEntry.BulkEditMenuLogEntry(log.ToString(), [nameof(GetParameterViewModel)], TraceEventType.Information);
            Logger.Log(banner);

            return result;
        }

        /// <summary>
        /// Updates the state of the Bulk Edit Menu Item.
        /// </summary>
        /// <param name="state">Represents the state of the Bulk Edit Menu Item.</param>
        protected void UpdateState(ItemState state)
        {
            lock (StateLockObject)
            {
                State = state;
            }
        }

        /// <summary>
        /// Subscribes the parameters.
        /// </summary>
        /// <returns>
        /// <see cref="Status" /> indicating the results of the process.
        /// </returns>
        protected async Task<Status> SubscribeParametersAsync()
        {
            Status status;

            try
            {
                var tasks = new List<Task<Status>>();
                // A snapshot of the visible list is taken, so parameters added while the
                // subscriptions are starting are not subscribed. All subscriptions run
                // concurrently.
                tasks.AddRange(BulkEditParameterListToView.ToList().Select(param => param.InitiateSubscriptionAsync()).ToList());
                // ConfigureAwait(false) lets the rest of the method run on a thread-pool thread.
                // UpdateState and the PropertyChanged events it raises can then fire off the UI
                // thread.
                await Task.WhenAll(tasks).ConfigureAwait(false);

                //// Update the state of the menu item to RUNNING.
                UpdateState(ItemState.Running);

                // The StatusType passed here is Failure, but the final flag is true, which marks
                // the status as successful. The status carries every subscription result. It is
                // replaced below if any parameter failed to subscribe.
                status = new Status(null, StatusType.Failure, tasks.Select(task => task.Result).ToList(), true);
                var failedSubscription = tasks.Where(task => !task.Result.IsSuccessful).ToList();
                if (failedSubscription.Any())
                {
                    // Only the failed results are kept here. The final flag false marks the status
                    // as unsuccessful.
                    status = new Status(null, StatusType.Failure, failedSubscription.Select(task => task.Result).ToList(), false);

                    var errorLog = new BulkEditLogEntry.BulkEditMenuLogEntry($"\"{Label}\" completed subscribing parameters with errors.", [nameof(SubscribeParametersAsync)], TraceEventType.Error);
                    errorLog.ExtendedProperties.Add("SubscriptionStatus", status);
                    Logger.Log(errorLog);
                }
            }
            catch (Exception ex)
            {
                var exceptionLog = new BulkEditLogEntry.BulkEditMenuLogEntry("An exception occurred while subscribing parameters in BulkEdit!"
                    , [nameof(SubscribeParametersAsync)], TraceEventType.Error);

                exceptionLog.ExtendedProperties.Add("Exception", ex);
                Logger.Log(exceptionLog);

                // Any exception from a subscription task, including a faulted task surfaced by
                // WhenAll, turns into a plain failure status, and the state stays unchanged.
                status = new Status(null, StatusType.Failure, false);
            }

            return status;
        }
        /// <summary>
        /// Initializes the data of the listed parameters, then subscribes them (the state goes to Running).
        /// </summary>
        /// <returns>
        /// <see cref="Status" /> of the subscription.
        /// </returns>
        protected async Task<Status> InitializeParametersAsync()
        {
            var results = await Task.WhenAll(BulkEditParameterListToView.Select(param => param.InitializeDataAsync())).ConfigureAwait(false);
            if (results.Any(result => !result.IsSuccessful))
            {
                Logger.Log(new BulkEditLogEntry.BulkEditMenuLogEntry($"\"{Label}\" initialized parameters with errors.", [nameof(InitializeParametersAsync)], TraceEventType.Error));
            }

            return await SubscribeParametersAsync().ConfigureAwait(false);
        }
        #endregion

        #region IUidRenderer Implementation
        /// <summary>
        /// Method that will be executed when the BulkEdit Menu starts.
        /// </summary>
        /// <returns><see cref="Status"/> indicating the results of the process.</returns>
        public abstract Task<Status> InitializeAsync();

        /// <summary>
        /// Determines whether the Bulk Edit Menu Item can close.
        /// </summary>
        /// <returns>True, if the Bulk Edit Menu Item can close; otherwise, false.</returns>
        public bool CanClose()
        {
            return true;
        }

        /// <summary>
        /// Method that will be executed when the Bulk Edit Menu Item refreshes.
        /// </summary>
        public void Refresh()
        {
            var log = new BulkEditLogEntry.BulkEditMenuLogEntry($"\"{Label}\" refresh parameters.", [nameof(Refresh)], TraceEventType.Information);
            Logger.Log(log);

            try
            {
                RefreshState();
            }
            catch (Exception ex)
            {
                var exceptionLog = new BulkEditLogEntry.BulkEditMenuLogEntry(
                    "An exception occurred while refreshing the state of parameters in BulkEdit."
                    , [nameof(Refresh)], TraceEventType.Error);

                exceptionLog.ExtendedProperties.Add("Exception", ex);
                Logger.Log(exceptionLog);
            }
        }

        /// <summary>
        /// Method that will be executed when the Bulk Edit Menu Item reverts.
        /// </summary>
        public void Revert()
        {
            var log = new BulkEditLogEntry.BulkEditMenuLogEntry($"\"{Label}\" revert parameters.", [nameof(Revert)], TraceEventType.Information);
            Logger.Log(log);

            try
            {
                // Revert does the same refresh as Refresh. The error log gives no method name
                // here.
                RefreshState();
            }
            catch (Exception ex)
            {
                var exceptionLog = new BulkEditLogEntry.BulkEditMenuLogEntry(
                    "An exception occurred while reverting the state of parameters in BulkEdit."
                    , [], TraceEventType.Error);

                exceptionLog.ExtendedProperties.Add("Exception", ex);
                Logger.Log(exceptionLog);
            }
        }

        /// <summary>
        /// Method that will execute when the menu item will close.
        /// </summary>
        /// <param name="callback">Represents the callback to notify the menu item is closed.</param>
        /// <param name="state">Represents the object state of this async call.</param>
        /// <returns>An <see cref="IAsyncResult"/> that represents the asynchronous operation.</returns>
        public IAsyncResult BeginClose(AsyncCallback callback, object state)
        {
            var result = new Velledex.CCS.Common.Async.AsyncResult<Status>(callback, state);
            // Close always completes synchronously with a successful status. The menu has nothing
            // pending to cancel.
            result.SetAsCompleted(new Status(null, StatusType.Failure, true), null, true);
            return result;
        }

        /// <summary>
        /// Finish the previously called asynchronous close method.
        /// </summary>
        /// <param name="ar">Async result started from the <see cref="BeginClose" /> method.</param>
        /// <returns>Return the result of the asynchronous close process.</returns>
        public Status EndClose(IAsyncResult ar)
        {
            Status result;

            try
            {
                result = ((Velledex.CCS.Common.Async.AsyncResult<Status>)ar).EndInvoke();
            }
            catch (Exception)
            {
                // An IAsyncResult that did not come from BeginClose, or a failed completion, gives
                // a failure status instead of throwing.
                result = new Status(null, StatusType.Failure, false);
            }

            return result;
        }

        #region IDynamicItem Implementation

        /// <summary>
        /// Method that will update the access state of the items.
        /// </summary>
        public void RefreshState()
        {
            // This goes over the master list, so parameters no longer visible are refreshed too.
            // Entries that are not IDynamicItem are skipped.
            var items = _bulkEditSelectedParameterItemDictionary?.Values?.ToList();

            foreach (var param in items)
            {
                if (param is not IDynamicItem dynamicItem)
                {
                    continue;
                }

                dynamicItem.RefreshState();
            }
        }

        /// <summary>
        /// Method that will reset all the flags.
        /// </summary>
        public void ResetFlags()
        {
            // Flags are reset on every master-list entry, including ones hidden from the current
            // view.
            var items = _bulkEditSelectedParameterItemDictionary?.Values?.ToList();

            foreach (var param in items)
            {
                if (param is not IDynamicItem dynamicItem)
                {
                    continue;
                }

                dynamicItem.ResetFlags();
            }
        }
        #endregion IDynamicItem Implementation

        #region IErrorHandling Implementation
        /// <summary>
        /// Set the error state and notify the callback that an error is set.
        /// </summary>
        /// <param name="errorState">Set the error state</param>
        /// <param name="willNotify">In case where not all child has error, the callback will be notified and post to uid menu for further handling, UID will call BeginClose to nuke the menu.
        /// Error message will also call BeginClose and error state but the wagoner.ItemClose method is call deep inside where the menu item status is still initializing.</param>
        public virtual void SetErrorState(ErrorState errorState, bool willNotify = true)
        {
            // With willNotify false the new state is stored and the call returns without
            // notifying the parent.
            if (!willNotify)
            {
                ErrorState = errorState;
                return;
            }

            // Nothing happens when the state is unchanged. This stops the same error from being
            // reported to the parent more than once.
            if (ErrorState == errorState)
            {
                return;
            }

            ErrorState = errorState;

            if (ErrorCallback == null)
            {
                if (!_disposed)
                {
                    Logger.Log(new BulkEditLogEntry.BulkEditMenuLogEntry($"ErrorCallback is null", [nameof(SetErrorState)], TraceEventType.Warning));
                }

                return;
            }

            // Only the latest state of this menu is forwarded, not the aggregated child states.
            ErrorCallback.OnErrorNotify(new List<ErrorState> { errorState }, this);
        }

        /// <summary>
        /// Set the callback handler for error notification
        /// </summary>
        /// <param name="cb">The new callback handler</param>
        public void SetErrorNotificationCallback(IItemErrorCallback cb)
        {
            // The first callback that is set wins. Later calls are ignored, even with a different
            // handler.
            if (_parentErrorCallback != null)
            {
                return;
            }

            if (cb == null)
            {
                // A null callback is rejected. The parent stays unset, so a later non-null call
                // can still set it.
                Logger.Log(new BulkEditLogEntry.BulkEditMenuLogEntry($"An error is set while parentErrorCallback is null!", [], TraceEventType.Information));
                return;
            }

            _parentErrorCallback = cb;
        }

        /// <summary>
        /// Gets the notification on error
        /// </summary>
        /// <param name="errorStates">The error states</param>
        /// <param name="s">The object that send the notification</param>
        public void OnErrorNotify<T>(IEnumerable<ErrorState> errorStates, T s)
        {
            // Only parameter view models are accepted as senders. Any other type throws an
            // ArgumentException, which goes to the notifier.
            if (s is not IParameterViewModel parameterViewModel)
            {
                throw new ArgumentException("s is not of type ICompareViewModel!");
            }

            // Log the error notification
            var logString = new StringBuilder();
            logString.Append($"\"{Label}\" BulkEditTopLevel was notified with an error. Will bubble up error through callback.\n" + $"Compare Item: {parameterViewModel.Label}");
            var log = new BulkEditLogEntry.BulkEditMenuLogEntry(logString.ToString(), [nameof(OnErrorNotify)], TraceEventType.Error);
            log.ExtendedProperties.Add("SourceStatus", parameterViewModel.Status);
            Logger.Log(log);

            lock (_errorStatesLockObject)
            {
                // The states are kept exactly as the sender gives them. Duplicates within one
                // sender are removed later by Distinct.
                var distinctErrorStates = errorStates.ToList();
                if (_errorStates.ContainsKey(parameterViewModel))
                {
                    // An empty list means the sender has recovered, so its entry is dropped. A
                    // sender with no entry and no errors is never added.
                    if (distinctErrorStates.Count <= 0)
                    {
                        // Remove parameterViewModel from dictionary when there is no error state to record because it is no longer necessary to track this parameterViewModel.
                        _errorStates.Remove(parameterViewModel);
                    }
                    else if (distinctErrorStates.Count >= 1)
                    {
                        // The stored list is replaced in place rather than swapped out. The list
                        // the sender passed first stays as the stored instance.
                        _errorStates[parameterViewModel].Clear();
                        _errorStates[parameterViewModel].AddRange(distinctErrorStates);
                    }
                }
                else if (distinctErrorStates.Count > 0)
                {
                    _errorStates.Add(parameterViewModel, distinctErrorStates);
                }

                // All senders' states are flattened. For example, A:{Commfail}, B:{Commfail,
                // LifeCycleError} gives three entries, which Distinct reduces to two.
                var previousStates = new List<ErrorState>();
                foreach (var item in _errorStates.Values)
                {
                    previousStates.AddRange(item);
                }

                // Calculate the unique errors base on sub-children
                CalculateErrorStates(previousStates);
            }
        }

        /// <summary>
        /// Calculate the unique errors base on the sub-children
        /// </summary>
        /// <param name="previousStates">List of error states recorded for the sub-children</param>
        private void CalculateErrorStates(List<ErrorState> previousStates)
        {
            // The menu's own error is folded into the children's errors, unless it is NoError.
            if (ErrorState != ErrorState.NoError)
            {
                previousStates.Add(ErrorState);
            }

            _uniqueErrorStates.Clear();
            _uniqueErrorStates = previousStates.Distinct().ToList();

            // UniqueError is never assigned in this class. Until a derived class sets it, messages
            // are not produced, though _uniqueErrorStates is still updated.
            if (UniqueError == null)
            {
                return;
            }

            UniqueError.Clear();

            foreach (var state in _uniqueErrorStates)
            {
                // Only LifeCycleError and Commfail become visible messages. Every other state is
                // tracked but not shown.
                if (state != ErrorState.LifeCycleError && state != ErrorState.Commfail)
                {
                    continue;
                }

                // Update the error message
                var errorMessage = GetErrorMessage(state);
                // An empty string means no message exists for the state, so it is skipped.
                if (errorMessage != string.Empty)
                {
                    UniqueError.Add(errorMessage);
                }
            }
        }
        #endregion IErrorHandling Implementation

        #region IDisposable Implementation
        /// <summary>
        /// Disposes the menu.
        /// </summary>
        public void Dispose()
        {
            // The flag is set before the dispose work runs. From then on, SetErrorState no longer
            // logs a missing callback. Repeated calls to Dispose run the cleanup again.
            _disposed = true;
            Dispose(true);
        }

        /// <summary>
        /// Performs the actual dispose the object.
        /// </summary>
        /// <param name="disposing">True, if it is called to dispose,
        /// otherwise, the object is disposed by the GC.</param>
        private void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }

            // Only a local copy of the visible values is emptied here, so the visible dictionary
            // and its parameter view models are not touched by this loop. The visible dictionary
            // itself is cleared by ClearBulkEditParameterItems.
            var items = _bulkEditParameterItemDictionary.Values.ToList();
            var index = items.Count;

            while (index > 0)
            {
                var item = items[index - 1];

                try
                {
                    items.Remove(item);
                }
                catch (Exception)
                {
                    // No action necessary
                }

                index--;
            }

            items.Clear();
            // The visible dictionary is cleared on the WPF dispatcher thread. Invoke blocks until
            // that is done, so disposal never races a binding that is reading
            // BulkEditParameterListToView. Application.Current must not be null at this point.
            Application.Current.Dispatcher.Invoke(new Action(ClearBulkEditParameterItems));

            if (BulkEditParameterViewModelListProvider != null)
            {
                // The list provider is disposed through QueueWork with an empty completion action,
                // so Dispose can return before the provider has finished disposing.
                QueueWork(null, DisposeOnThread, _ => { });
            }

            // Parameter renderer view models are disposed through the master list, not the visible
            // one. The master list holds every view model ever created for this menu, and the
            // visible one holds a subset of them. A null entry or a null renderer is skipped.
            foreach (var pair in _bulkEditSelectedParameterItemDictionary)
            {
                var parameterViewModel = pair.Value?.ParameterRendererViewModel;
                parameterViewModel?.Dispose();
            }

            _bulkEditSelectedParameterItemDictionary.Clear();
        }

        /// <summary>
        /// Method to dispose the valid items from background thread.
        /// </summary>
        /// <param name="arguments">The <see cref="DoWorkEventArgs"/> event arguments.</param>
        private void DisposeOnThread(DoWorkEventArgs arguments)
        {
            BulkEditParameterViewModelListProvider.Dispose();
        }

        /// <summary>
        /// Clears the list of bulk edit parameters.
        /// </summary>
        private void ClearBulkEditParameterItems()
        {
            _bulkEditParameterItemDictionary.Clear();
        }
        #endregion IDisposable Implementation
        #endregion
    }
}
