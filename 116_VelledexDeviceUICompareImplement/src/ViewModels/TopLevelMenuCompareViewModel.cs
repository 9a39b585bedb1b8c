/*
 * Acts as the top-level view model for a left/right compare view and gathers the equality and
 * error reports of its child compare items into one state for the whole view. Children report
 * through OnNotifyItemEqualityChange, which keeps the list of differing items and sets
 * IsLeftEqualToRight, and through OnErrorNotify, which stores each child's error states under
 * syncLock and hands the merged set to Notify. Notify turns that set into UniqueError messages.
 * InitializeAsync is meant to be awaited after construction, while Refresh, Revert and PreProcess
 * fan out to the IDynamicItem entries of ItemList.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;


using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.Compare.Common;
using Velledex.DeviceUI.Compare.Common.LogEntry;
using Velledex.DeviceUI.Compare.Common.ViewModels;
using Velledex.DeviceUI.Compare.Implementation.Layout;
using Velledex.DeviceUI.Compare.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.Compare.Implementation.ViewModels
{
    public partial class TopLevelMenuCompareViewModel : CompareViewModel, ICompareUidRenderer
    {
        private readonly object obj = new object();
        /// <summary>
        /// Each child view model maps to its latest non-empty error list; a child whose last report
        /// was empty has no entry, so the merged state reflects only items that currently have
        /// errors.
        /// </summary>
        private readonly IDictionary<ICompareViewModel, List<ErrorState>> errorStateCollection = new Dictionary<ICompareViewModel, List<ErrorState>>();
        /// <summary>
        /// Guards errorStateCollection and the merge in OnErrorNotify, so reports arriving from
        /// different threads are applied one at a time.
        /// </summary>
        private readonly object syncLock = new object();
        private ILayoutManager<ILayoutItem> _focusLayoutManager;
        private readonly ICompareContainerCollectionBuilder _containerService;
        private readonly ILayoutManagerFactory _layoutManagerFactory;
        /// <summary>
        /// Distinct merged error states from the last Notify call, including this view model's own
        /// ErrorState when it is not NoError.
        /// </summary>
        private List<ErrorState> currentState = new List<ErrorState>();
        private ISubWindowLaunchNotificationCallback subWindowCallbackHandler;
        private IUipLaunchNotificationCallback uipLaunchCallbackHandler;
        private IContainerItemComparer compareService;
        private CompareSpecifier compareSpecifer;
        private ICompareRendererBehavior compareRendererBehavior;
        /// <summary>
        /// Replaced as a whole by OnNotifyItemEqualityChange rather than edited in place, so each
        /// change goes through the setter and raises a property change.
        /// </summary>
        private ICollection<ICompareViewModel> _itemsWithDifferentValues;
        private ItemCollection<ICompareViewModel> _itemList;
        private bool _isReadOnly;
        private bool _isTabControl;
        private bool isDisposed;

        public UidCompareContentInfo LeftContentInfo { get; private set; }

        public ViewCompareContentInfo RightContentInfo { get; private set; }

        public ICollection<ICompareViewModel> ItemsWithDifferentValues
        {
            get => _itemsWithDifferentValues;
            set
            {
                _itemsWithDifferentValues = value;
                OnPropertyChanged("ItemsWithDifferentValues");
            }
        }

        public ItemCollection<ICompareViewModel> ItemList
        {
            get => _itemList;
            set => RaiseAndSetIfChanged("ItemList", ref _itemList, value);
        }

        public bool IsReadOnly
        {
            get => _isReadOnly;
            set => RaiseAndSetIfChanged("IsReadOnly", ref _isReadOnly, value);
        }

        public bool IsTabControl
        {
            get => _isTabControl;
            set => RaiseAndSetIfChanged("IsTabControl", ref _isTabControl, value);
        }

        private readonly IEventAggregator eventAggregator;

        public TopLevelMenuCompareViewModel(CompareSpecifier compareSpecifier,
                                            ILogger logger,
                                            IHostServices hostServices,
                                            IParameterCompareViewModelFactory parameterCompareViewModelFactory,
                                            IContainerCompareViewModelFactory containerCompareViewModelFactory,
                                            IUidModelWrapperFactory uidModelWrapperFactory,
                                            ILayoutManagerFactory layoutManagerFactory,
                                            ICompareRendererBehavior compareRendererBehavior,
                                            IEventAggregator eventAggregator)
            : base(compareRendererBehavior, logger)
        {
            if (logger == null) throw new ArgumentNullException("logger");
            if (hostServices == null) throw new ArgumentNullException("hostServices");
            if (parameterCompareViewModelFactory == null) throw new ArgumentNullException("parameterCompareViewModelFactory");
            if (containerCompareViewModelFactory == null) throw new ArgumentNullException("containerCompareViewModelFactory");
            if (uidModelWrapperFactory == null) throw new ArgumentNullException("uidModelWrapperFactory");
            if (layoutManagerFactory == null) throw new ArgumentNullException("layoutManagerFactory");
            if (compareRendererBehavior == null) throw new ArgumentException("compareRendererBehavior");

            _layoutManagerFactory = layoutManagerFactory;
            this.compareRendererBehavior = compareRendererBehavior;
            _containerService = new CompareContainerCollectionBuilder(containerCompareViewModelFactory, parameterCompareViewModelFactory, uidModelWrapperFactory, this, logger, uidModelWrapperFactory.ParameterCompareLabelProvider);

            subWindowCallbackHandler = new SubWindowCallbackHandler();
            uipLaunchCallbackHandler = new UipLaunchCallbackHandler();

            compareService = new ContainerItemComparer(logger);
            ItemsWithDifferentValues = new List<ICompareViewModel>();

            compareSpecifer = compareSpecifier;

            // Editing is off when either side is read-only; a writable left side against a
            // read-only right side still gives IsReadOnly true.
            IsReadOnly = compareSpecifier.LeftContentInfo.IsReadOnly || compareSpecifier.RightContentInfo.IsReadOnly;
            IsTabControl = false;

            this.eventAggregator = eventAggregator;
        }

        /// <summary>
        /// An exception while building the grouped items is caught and returned as a Status with
        /// success false rather than thrown. Both outcomes carry StatusType.Information, so callers
        /// must check the success flag, not the type.
        /// </summary>
        public async Task<Status> InitializeAsync()
        {
            Status status;
            try
            {
                await BuildGroupedCompareItemCollectionGroupHeaderAsync(compareSpecifer);
                status = new Status(null, StatusType.Information, true);
            }
            catch (Exception ex)
            {
                status = new Status(ex, StatusType.Information, false);
            }
            return status;
        }

        #region Public methods
        public bool CanClose()
        {
            return true;
        }

        /// <summary>
        /// Refresh and Revert behave the same here: each dynamic item re-reads its own state
        /// through RefreshState, and ItemList itself is not rebuilt.
        /// </summary>
        public void Refresh()
        {
            RefreshState();
        }

        public void Revert()
        {
            RefreshState();
        }

        public void PreProcess()
        {
            ResetFlags();
        }


        /// <summary>
        /// Completes at once with a successful Status, since closing has no pending work.
        /// </summary>
        public IAsyncResult BeginClose(AsyncCallback callback, object state)
        {
            AsyncResult<Status> result = new AsyncResult<Status>(callback, state);
            result.SetAsCompleted(new Status(null, StatusType.Success, true), null, true);
            return result;
        }

        /// <summary>
        /// A failure from the cast or from EndInvoke is turned into a Status with success false
        /// instead of an exception.
        /// </summary>
        public Status EndClose(IAsyncResult ar)
        {
            try
            {
                return ((AsyncResult<Status>)ar).EndInvoke();
            }
            catch (Exception ex)
            {
                return new Status(null, StatusType.Success, false);
            }
        }

        public override void OnErrorNotify<T>(IEnumerable<ErrorState> errorStates, T s)
        {
            ICompareViewModel compareItem = s as ICompareViewModel;
            // Only compare view models can be keys in errorStateCollection, so any other sender is
            // rejected before anything is logged or stored.
            if (compareItem == null) throw new ArgumentException("s is not of type ICompareViewModel!");

            StringBuilder builder = new StringBuilder();
            builder.Append($"\"{Label}\" CompareToplevelContainer was notified with an error. Will bubble up error through callback.\nCompare Item: {compareItem.Label}" +
                $"\nIsLeftEqualToRight: {compareItem.IsLeftEqualToRight}" +
                $"\nIndex: {compareItem.Index}");

            if (errorStates != null)
            {
                builder.Append("\nErrorStates: \n\n");
                foreach (var errorState in errorStates.ToList())
                {
                    builder.Append($"\n{errorState}");
                }
            }

            var errorLogEntry = new CompareLogEntry(builder.ToString(), new List<string> { "OnErrorNotify" }, TraceEventType.Error);
            Logger.Log(errorLogEntry);

            lock (syncLock)
            {
                // Three cases apply. A new item with errors is added, a known item with errors has
                // its list replaced in place, and a known item reporting none is dropped. A new
                // item reporting none changes nothing.
                List<ErrorState> newErrorStates = errorStates.ToList();

                if (!errorStateCollection.ContainsKey(compareItem))
                {
                    if (newErrorStates.Count > 0)
                    {
                        errorStateCollection.Add(compareItem, newErrorStates);
                    }
                }
                else if (newErrorStates.Count >= 1)
                {
                    errorStateCollection[compareItem].Clear();
                    errorStateCollection[compareItem].AddRange(newErrorStates);
                }
                else
                {
                    errorStateCollection.Remove(compareItem);
                }

                // Flattening keeps duplicates. For example, item A with [X] and item B with [X, Y]
                // give [X, X, Y], which Notify reduces to [X, Y].
                List<ErrorState> currentErrorState = new List<ErrorState>();

                foreach (var item in errorStateCollection.Values)
                {
                    currentErrorState.AddRange(item);
                }

                // Runs inside the lock, so currentState and UniqueError are rebuilt by one report
                // at a time.
                Notify(currentErrorState);
            }
        }

        /// <summary>
        /// Stores the combined error states of all items and refreshes the unique error messages from them.
        /// </summary>
        /// <param name="errorStates"></param>
        private void Notify(List<ErrorState> errorStates)
        {
            // The caller's list is changed here, because this view model's own error is appended
            // to the merged child errors before deduplication.
            if (ErrorState != ErrorState.NoError)
            {
                errorStates.Add(ErrorState);
            }

            currentState.Clear();
            currentState = errorStates.Distinct().ToList();

            // Without a UniqueError collection only currentState is updated, and no messages are
            // produced.
            if (UniqueError == null)
            {
                return;
            }

            UniqueError.Clear();

            // Only REQUEST_TOO_LARGE and STANDBY_ERROR produce messages, and an empty message is
            // skipped. Because currentState is distinct, each of these states is looked up at most
            // once.
            foreach (var state in currentState)
            {
                if (state == ErrorState.REQUEST_TOO_LARGE || state == ErrorState.STANDBY_ERROR)
                {
                    string message = GetErrorMessage(state);
                    if (message != string.Empty)
                    {
                        UniqueError.Add(message);
                    }
                }
            }
        }

        /// <summary>
        /// Only the first call with disposing true does work. isDisposed is set in finally, so even
        /// an attempt that throws is not repeated, while a call with disposing false leaves the
        /// object undisposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
                if (disposing)
                {
                    try
                    {
                        // DisposeAsync is started on the thread pool and not awaited, so Dispose
                        // returns and base.Dispose runs without waiting for it. The catch sees
                        // only errors raised while starting the task, not those thrown inside
                        // DisposeAsync.
                        Task.Run(DisposeAsync).ConfigureAwait(false);
                    }
                    catch (Exception exception)
                    {
                        var logEntry = new CompareLogEntry("TopLevelMenuCompareViewModel.Dispose() An exception occurred while disposing.", System.Diagnostics.TraceEventType.Error);
                        logEntry.ExtendedProperties.Add("Exception", exception);
                        Logger.Log(logEntry);
                    }
                    finally
                    {
                        isDisposed = true;
                        base.Dispose(disposing);
                    }
                }
            }
        }
        #endregion

        #region Auxilliary Methods

        public void OnNotifyItemEqualityChange(ICompareViewModel compareItem, bool isEditInProgress)
        {
            // For example, with [A, B] differing, B turning equal leaves [A] and the view stays
            // unequal. A turning equal next leaves an empty list, and IsLeftEqualToRight becomes
            // true.
            List<ICompareViewModel> itemsWithDiffValues = new List<ICompareViewModel>();
            List<ICompareViewModel> items = new List<ICompareViewModel>();

            items.AddRange(ItemsWithDifferentValues);

            //An equal item leaves the list of differing items, an unequal one joins it.
            if (compareItem.IsLeftEqualToRight)
            {
                if (items.Contains(compareItem))
                {
                    items.Remove(compareItem);
                }
            }
            else if (!items.Contains(compareItem))
            {
                items.Add(compareItem);
            }

            // Copying into a new list gives the setter a fresh instance, so listeners of
            // ItemsWithDifferentValues are told of every change.
            foreach (ICompareViewModel item in items)
            {
                itemsWithDiffValues.Add(item);
            }

            //Update ItemsWithDifferentValues
            ItemsWithDifferentValues = itemsWithDiffValues;

            //Update Equlaity Status
            if (ItemsWithDifferentValues.Count == 0)
            {
                // The view counts as equal only when no child is listed as differing.
                IsLeftEqualToRight = true;
            }
            else
            {
                IsLeftEqualToRight = false;
            }
        }

        public void RefreshState()
        {
            if (ItemList != null)
            {
                // ToList takes a snapshot, so changes to ItemList during the loop do not break
                // enumeration. Items that are not IDynamicItem are skipped.
                foreach (var item in ItemList?.ToList())
                {
                    if (item is IDynamicItem dynamicItem)
                    {
                        dynamicItem.RefreshState();
                    }
                }
            }
        }

        public void ResetFlags()
        {
            if (ItemList != null)
            {
                // Uses the same snapshot walk as RefreshState, clearing the flags of each dynamic
                // item.
                foreach (var item in ItemList.ToList())
                {
                    if (item is IDynamicItem dynamicItem)
                    {
                        dynamicItem.ResetFlags();
                    }
                }
            }
        }
        #endregion Auxilliary Methods

        /// <summary>
        /// Refresh and revert reload data the same way, both through InitializeDataAsync.
        /// </summary>
        private async Task RefreshDataAsync()
        {
            await InitializeDataAsync();
        }

        private async Task RevertDataAsync()
        {
            await InitializeDataAsync();
        }
    }
}
