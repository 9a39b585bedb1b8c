/*
 * Drives one container of the compare tree in a fixed order: PopulateItemsAsync builds the child
 * view models, InitializeDataAsync loads both sides and runs the first comparison, and
 * subscription, copying and disposal then work over the built items. Children report equality
 * changes through OnNotifyItemEqualityChange, which updates the differing-items list and forwards
 * the change to the parent notification, so a change climbs to the root. ItemsWithDifferentValues
 * is the shared state; it is edited under itemsLock and copied before copying values.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.Compare.Common;
using Velledex.DeviceUI.Compare.Common.LogEntry;
using Velledex.DeviceUI.Compare.Common.Models;
using Velledex.DeviceUI.Compare.Common.ViewModels;
using Velledex.DeviceUI.Compare.Implementation.Layout;
using Velledex.DeviceUI.Compare.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.Compare.Implementation.ViewModels
{
    /// <summary>
    /// A container row of the compare screen (a layout, grid or edit display; the base of pages and tab controls):
    /// builds its items from the left side's container, compares them, keeps the items whose sides differ and
    /// passes equality changes of its items on to its parent.
    /// </summary>
    public class ContainerCompareViewModel : CompareViewModel, IContainerCompareViewModel, ICompareItemEqualityChangeNotification, IDynamicItem
    {
        private readonly UidModelInfo leftUidModelInfo;
        private readonly ViewModelInfo rightViewModelInfo;
        private readonly ICompareContainerCollectionBuilder collectionBuilder;
        private readonly ICompareRendererBehavior compareRendererBehavior;
        private readonly IContainerItemComparer comparer;
        /// <summary>
        /// Guards ItemsWithDifferentValues, which both comparison results and child notifications
        /// rewrite.
        /// </summary>
        private readonly object itemsLock = new object();
        /// <summary>
        /// Replaced as a whole by PopulateItemsAsync; loops work on a ToList copy, so a later swap
        /// does not disturb a running loop.
        /// </summary>
        private ItemCollection<ICompareViewModel> itemList = new ItemCollection<ICompareViewModel>();
        private bool isNotificationHidden;
        private bool isLoadingIndicatorDisabled;
        private bool isModified;

        /// <summary>
        /// The collection builder receives this container, and the comparer is created here instead
        /// of being injected.
        /// </summary>
        public ContainerCompareViewModel(UidModelInfo leftUidModelInfo, ViewModelInfo rightUidModelInfo,
            IContainerCompareViewModelFactory compareViewModelFactory, IParameterCompareViewModelFactory parameterCompareViewModelFactory,
            IUidModelWrapperFactory uidModelWrapperFactory, ICompareItemEqualityChangeNotification compareItemEqualityChangeNotification,
            ILogger logger, ICompareRendererBehavior compareRendererBehavior, IParameterCompareLabelProvider parameterLabelProvider)
            : base(compareRendererBehavior, logger)
        {
            this.leftUidModelInfo = leftUidModelInfo;
            this.rightViewModelInfo = rightUidModelInfo;
            this.compareRendererBehavior = compareRendererBehavior;
            CompareItemEqualityChangeNotification = compareItemEqualityChangeNotification;
            collectionBuilder = new CompareContainerCollectionBuilder(compareViewModelFactory, parameterCompareViewModelFactory, uidModelWrapperFactory, this, logger, parameterLabelProvider);
            comparer = new ContainerItemComparer(logger);
            ItemsWithDifferentValues = new ObservableCollection<ICompareViewModel>();

            // The label comes from the browse name only when a left UID exists; a wrapper that is
            // not a UidContainerModel gives an empty label.
            if (leftUidModelInfo?.Uid != null)
            {
                var wrapper = uidModelWrapperFactory.CreateModelWrapper(leftUidModelInfo.Uid) as UidContainerModel;
                Label = wrapper?.GetBrowseName() ?? string.Empty;
            }
        }

        public ItemCollection<ICompareViewModel> ItemList
        {
            get => itemList;
            set => RaiseAndSetIfChanged(nameof(ItemList), ref itemList, value);
        }

        public ObservableCollection<ICompareViewModel> ItemsWithDifferentValues { get; }

        public int NumberOfDifferentItems => ItemsWithDifferentValues.Count;

        public bool IsModified
        {
            get => isModified;
            protected set => RaiseAndSetIfChanged(nameof(IsModified), ref isModified, value);
        }

        public bool IsNotificationHidden
        {
            get => isNotificationHidden;
            set => RaiseAndSetIfChanged(nameof(IsNotificationHidden), ref isNotificationHidden, value);
        }

        public bool IsLoadingIndicatorDisabled
        {
            get => isLoadingIndicatorDisabled;
            set => RaiseAndSetIfChanged(nameof(IsLoadingIndicatorDisabled), ref isLoadingIndicatorDisabled, value);
        }

        public ICompareItemEqualityChangeNotification CompareItemEqualityChangeNotification { get; set; }

        /// <summary>
        /// Builds the items of the left side's container, each paired with the right side's parameter.
        /// A container without a left item (a tab control) gets its items from the collection builder.
        /// </summary>
        public async Task<Status> PopulateItemsAsync()
        {
            // Without a left UID nothing is built and ItemList stays as it was, yet the call
            // reports success.
            if (leftUidModelInfo?.Uid == null)
            {
                return new Status(null, StatusType.Successful, true);
            }

            var result = await collectionBuilder.BuildCollectionAsync(
                new ModelCollectionBuilderSpecifier(leftUidModelInfo.Uid, rightViewModelInfo.NodeView, leftUidModelInfo.UidContentInfo, rightViewModelInfo),
                compareRendererBehavior).ConfigureAwait(false);

            // A result without data leaves ItemList unchanged; the new list is assigned whole, so
            // a single property change is raised.
            if (result?.Data != null)
            {
                var items = new ItemCollection<ICompareViewModel>();
                // Each child gets this container as its error callback, so its errors arrive in
                // OnErrorNotify.
                foreach (var item in result.Data)
                {
                    (item as IItemErrorCallback)?.SetErrorNotificationCallback(this);
                    items.Add(item);
                }

                ItemList = items;
            }

            // A null result gives a Successful-type status with false as its last argument, unlike
            // the early return above.
            return result?.Status ?? new Status(null, StatusType.Successful, false);
        }

        /// <summary>
        /// Initializes the items' data (both sides) and compares them.
        /// </summary>
        public override async Task<Status> InitializeDataAsync()
        {
            State = ItemState.Initializing;

            // Children are initialized one at a time in list order; a parameter also loads its
            // right side after its own data.
            foreach (var item in ItemList.ToList())
            {
                await item.InitializeDataAsync().ConfigureAwait(false);

                if (item is ParameterCompareViewModel parameter)
                {
                    await parameter.InitializeRightParameterAsync().ConfigureAwait(false);
                }
            }

            // Comparison waits until every child is loaded; the parent is then notified with
            // edit-in-progress false so its own counts catch up.
            var result = await CompareValuesAsync(ItemList).ConfigureAwait(false);
            State = ItemState.Ready;
            CompareItemEqualityChangeNotification?.OnNotifyItemEqualityChange(this, false);

            return result?.Status ?? new Status(null, StatusType.Successful, false);
        }

        /// <summary>
        /// Runs ContainerItemComparer over the given items; the differing list and equality flag
        /// change only on a successful result with data.
        /// </summary>
        public override async Task<CompareSingleResult<ICompareEqualityResult>> CompareValuesAsync(IEnumerable<ICompareViewModel> itemCollection)
        {
            var result = await comparer.CompareItemsAsync(new ContainerItemComparerSpecifier(itemCollection)).ConfigureAwait(false);

            if (result?.Status != null && result.Status.IsSuccessful && result.Data != null)
            {
                lock (itemsLock)
                {
                    // Cleared and refilled under the lock, so a child notification cannot
                    // interleave with the refill.
                    ItemsWithDifferentValues.Clear();
                    foreach (var item in result.Data.ItemsWithDifferentValues)
                    {
                        ItemsWithDifferentValues.Add(item);
                    }
                }

                IsLeftEqualToRight = result.Data.IsLeftEqualToRight;
                // NumberOfDifferentItems is computed, so its change notification is raised here by
                // hand.
                OnPropertyChanged(nameof(NumberOfDifferentItems));
            }

            // The raw result is returned, null included, and callers substitute their own status.
            return result;
        }

        public void OnNotifyItemEqualityChange(ICompareViewModel compareItem, bool isEditInProgress)
        {
            lock (itemsLock)
            {
                // Remove does nothing for an item not in the list, and Contains prevents an item
                // from being added twice. Example: with two differing items, one turning equal
                // leaves a count of 1 and the container unequal; the second turning equal empties
                // the list and makes the container equal.
                if (compareItem.IsLeftEqualToRight)
                {
                    ItemsWithDifferentValues.Remove(compareItem);
                }
                else if (!ItemsWithDifferentValues.Contains(compareItem))
                {
                    ItemsWithDifferentValues.Add(compareItem);
                }

                IsLeftEqualToRight = ItemsWithDifferentValues.Count == 0;
            }

            // Set from the latest notifying child, so one child ending its edit clears the flag
            // even while another child is still editing.
            IsModified = isEditInProgress;
            OnPropertyChanged(nameof(NumberOfDifferentItems));
            // Forwarding this container as the item lets the parent apply the same rules one level
            // up.
            CompareItemEqualityChangeNotification?.OnNotifyItemEqualityChange(this, isEditInProgress);
        }

        /// <summary>
        /// Copies the right side's values of the differing items to the left side; factory-protected parameters are skipped.
        /// </summary>
        public override Task CopyToLeftAsync() => CopyAsync(item => item.CopyToLeftAsync());

        /// <summary>
        /// Copies the left side's values of the differing items to the right side; factory-protected parameters are skipped.
        /// </summary>
        public override Task CopyToRightAsync() => CopyAsync(item => item.CopyToRightAsync());

        /// <summary>
        /// The differing items are copied out under the lock, so the loop is unaffected if the list
        /// changes while copies are awaited.
        /// </summary>
        private async Task CopyAsync(Func<ICompareViewModel, Task> copy)
        {
            List<ICompareViewModel> items;
            lock (itemsLock)
            {
                items = ItemsWithDifferentValues.ToList();
            }

            // Reset on each copy run; it ends true if any item was skipped as factory-protected or
            // any copied child reported one. Example: three differing items, one of them a
            // protected parameter, end true even though the other two were copied.
            FactoryProtectedItemsFound = false;
            foreach (var item in items)
            {
                if (item is IParameterCompareViewModel parameter && parameter.IsParameterFactoryProtected)
                {
                    FactoryProtectedItemsFound = true;
                    continue;
                }

                // Copies run one after another, and an exception from one stops the rest.
                await copy(item).ConfigureAwait(false);
                FactoryProtectedItemsFound |= item.FactoryProtectedItemsFound;
            }
        }

        public override async Task<Status> InitiateSubscriptionAsync()
        {
            var status = new Status(null, StatusType.Successful, true);
            // Every child is tried even after a failure; the last failing status is returned, and
            // null statuses count as success.
            foreach (var item in ItemList.ToList())
            {
                var itemStatus = await item.InitiateSubscriptionAsync().ConfigureAwait(false);
                if (itemStatus != null && !itemStatus.IsSuccessful)
                {
                    status = itemStatus;
                }
            }

            return status;
        }

        public override async Task<Status> UnsubscribeAsync()
        {
            var status = new Status(null, StatusType.Successful, true);
            // Same rule as subscribing: every child is unsubscribed and the last failure is
            // returned.
            foreach (var item in ItemList.ToList())
            {
                var itemStatus = await item.UnsubscribeAsync().ConfigureAwait(false);
                if (itemStatus != null && !itemStatus.IsSuccessful)
                {
                    status = itemStatus;
                }
            }

            return status;
        }

        /// <summary>
        /// Logs an item's error states and passes them on to this container's parent.
        /// </summary>
        public override void OnErrorNotify<T>(IEnumerable<ErrorState> errorStates, T source)
        {
            var item = source as ICompareViewModel;
            // Null error states are logged as an empty list, and a source that is not a compare
            // view model is logged with an empty label.
            Logger.Log(new CompareContainerLogEntry($"\"{Label}\" compare container was notified with an error by \"{item?.Label}\": {string.Join(", ", errorStates ?? Enumerable.Empty<ErrorState>())}", new List<string> { "OnErrorNotify" }, TraceEventType.Error));
            // Passed on with this container as the source, so the parent sees the container and
            // not the inner item.
            ErrorCallback?.OnErrorNotify(errorStates, this);
        }

        public virtual void RefreshState()
        {
            // Only IDynamicItem children are refreshed; nested containers pass the call down to
            // their own items.
            foreach (var item in ItemList.ToList())
            {
                (item as IDynamicItem)?.RefreshState();
            }
        }

        public virtual void ResetFlags()
        {
            // Reaches nested containers the same way RefreshState does.
            foreach (var item in ItemList.ToList())
            {
                (item as IDynamicItem)?.ResetFlags();
            }
        }

        /// <summary>
        /// Unsubscribes the items and disposes them.
        /// </summary>
        protected async Task DisposeChildren()
        {
            // Children are unsubscribed before they are disposed; ItemList itself is kept, so the
            // disposed items stay reachable through it.
            await UnsubscribeAsync().ConfigureAwait(false);
            foreach (var item in ItemList.ToList())
            {
                item.Dispose();
            }
        }
    }
}
