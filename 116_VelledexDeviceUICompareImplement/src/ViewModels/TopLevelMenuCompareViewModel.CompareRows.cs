/*
 * Builds the rows of a compare view from the left side's menu content, each row paired with the
 * right side's parameters, and then initializes, compares, subscribes, copies and releases them.
 * The build step fills ItemList and IsTabControl. InitializeDataAsync initializes every row and
 * asks the compare service which rows differ, storing them in ItemsWithDifferentValues and
 * IsLeftEqualToRight. The copy methods work only on those stored rows, so a comparison must run
 * first. InitiateSubscriptionAsync runs that comparison itself, and DisposeAsync unsubscribes the
 * rows before disposing them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velledex.CCS.Common.Status;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceUI.Compare.Implementation.Layout;
using Velledex.DeviceUI.Compare.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;

namespace Velledex.DeviceUI.Compare.Implementation.ViewModels
{
    public partial class TopLevelMenuCompareViewModel : ICompareItemEqualityChangeNotification
    {
        /// <summary>
        /// Builds the compare rows of the left side's menu content, each paired with the right side's view
        /// (its parameters found through a <see cref="ParameterModelProvider"/>: a HART or GPE device's parameters,
        /// a FF resource device's parameters of all blocks, else those of the FF block the label names).
        /// </summary>
        private async Task BuildGroupedCompareItemCollectionGroupHeaderAsync(CompareSpecifier specifier)
        {
            // An existing error state list is kept; a new one is created only when none exists
            // yet.
            currentState = currentState ?? new List<ErrorState>();
            LeftContentInfo = specifier.LeftContentInfo;
            RightContentInfo = specifier.RightContentInfo;

            var layoutRule = new CompareLayoutRule();
            var leftInfo = new UidContentInfo(LeftContentInfo.UidContent, LeftContentInfo.IsReadOnly, false, LeftContentInfo.ViewMode, layoutRule,
                subWindowCallbackHandler, null, this, uipLaunchCallbackHandler, LeftContentInfo.RendererBehavior);
            // The right side gets no UID content, because its rows are matched through the
            // parameter model provider in rightModelInfo. Its renderer behavior falls back to the
            // right content info's own when the compare behavior gives none. Both sides share one
            // layout rule.
            var rightInfo = new UidContentInfo(null, RightContentInfo.IsReadOnly, false, RightContentInfo.ViewMode, layoutRule,
                subWindowCallbackHandler, null, this, uipLaunchCallbackHandler, compareRendererBehavior.RightNodeRendererBehavior ?? RightContentInfo.RendererBehavior);
            var parameterModelProvider = new ParameterModelProvider(RightContentInfo);
            // Exactly one model update runs: protocol is checked first, and the resource-device
            // flag matters only for Foundation Fieldbus.
            if (RightContentInfo.DeviceProtocol != Protocol.FoundationFieldbus)
            {
                parameterModelProvider.UpdateEddlParameterModel();
            }
            else if (RightContentInfo.IsResourceDevice)
            {
                parameterModelProvider.UpdateCrossBlockFfParameterModel();
            }
            else
            {
                parameterModelProvider.UpdateNonCrossBlockFfParameterModel();
            }

            var rightModelInfo = new ViewModelInfo(RightContentInfo.View, parameterModelProvider, rightInfo);

            var result = await _containerService.BuildCollectionAsync(new CollectionBuilderSpecifier(leftInfo, rightModelInfo), compareRendererBehavior).ConfigureAwait(false);

            var items = new ItemCollection<ICompareViewModel>();
            // A null result or null data gives an empty collection, so ItemList is still replaced
            // rather than keeping old rows.
            foreach (var item in result?.Data ?? Enumerable.Empty<ICompareViewModel>())
            {
                if (item is IItemErrorCallback errorCallback)
                {
                    // Rows that report errors send them to this view model.
                    errorCallback.SetErrorNotificationCallback(this);
                }

                items.Add(item);
            }

            ItemList = items;
            // One tab-control row anywhere is enough to make the whole view a tab control.
            IsTabControl = items.Any(item => item is ITabControlViewModel);
        }

        /// <summary>
        /// Initializes both sides of every row and compares them: ItemsWithDifferentValues then holds the rows whose values differ.
        /// </summary>
        public override async Task<Status> InitializeDataAsync()
        {
            var items = ItemList?.ToList() ?? new List<ICompareViewModel>();

            foreach (var item in items)
            {
                // The left side is initialized before the right parameter is looked up, because
                // the right parameter is found from the initialized left one.
                await item.InitializeDataAsync().ConfigureAwait(false);

                if (item is ParameterCompareViewModel parameter)
                {
                    await parameter.InitializeRightParameterAsync().ConfigureAwait(false);
                }
            }

            var result = await compareService.CompareItemsAsync(new ContainerItemComparerSpecifier(items)).ConfigureAwait(false);

            // On a failed or empty comparison, the previous ItemsWithDifferentValues and
            // IsLeftEqualToRight stay as they were.
            if (result?.Status != null && result.Status.IsSuccessful && result.Data != null)
            {
                ItemsWithDifferentValues = result.Data.ItemsWithDifferentValues.ToList();
                IsLeftEqualToRight = result.Data.IsLeftEqualToRight;
            }

            // A missing result is reported as successful.
            return result?.Status ?? new Status(null, StatusType.Successful, false);
        }

        /// <summary>
        /// Initializes and compares the rows, then subscribes them to their values.
        /// </summary>
        public override async Task<Status> InitiateSubscriptionAsync()
        {
            var status = await InitializeDataAsync().ConfigureAwait(false);

            foreach (var item in ItemList?.ToList() ?? new List<ICompareViewModel>())
            {
                var itemStatus = await item.InitiateSubscriptionAsync().ConfigureAwait(false);
                // A null row status counts as success. The last failing row overrides the
                // initialization status: if rows 2 and 5 both fail, row 5's status is returned.
                if (itemStatus != null && !itemStatus.IsSuccessful)
                {
                    status = itemStatus;
                }
            }

            return status;
        }

        public override async Task<Status> UnsubscribeAsync()
        {
            // Starts as success and follows the same last-failure-wins rule as subscription.
            var status = new Status(null, StatusType.Successful, true);

            foreach (var item in ItemList?.ToList() ?? new List<ICompareViewModel>())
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
        /// Takes the right side's values for every differing row (factory-protected parameters are left as they are).
        /// </summary>
        public override Task CopyToLeftAsync() => CopyAsync(item => item.CopyToLeftAsync());

        /// <summary>
        /// Takes the left side's values for every differing row (factory-protected parameters are left as they are).
        /// </summary>
        public override Task CopyToRightAsync() => CopyAsync(item => item.CopyToRightAsync());

        private async Task CopyAsync(System.Func<ICompareViewModel, Task> copy)
        {
            // Reset, so the flag reflects only this copy pass.
            FactoryProtectedItemsFound = false;

            // The loop walks a snapshot of the differing rows.
            foreach (var item in ItemsWithDifferentValues.ToList())
            {
                // Factory-protected parameters are skipped but still flagged, so the caller can
                // tell that some values were not copied.
                if (item is IParameterCompareViewModel parameter && parameter.IsParameterFactoryProtected)
                {
                    FactoryProtectedItemsFound = true;
                    continue;
                }

                await copy(item).ConfigureAwait(false);
                // OR-assignment keeps the flag set once any row, or a protected item inside a
                // nested row, has raised it.
                FactoryProtectedItemsFound |= item.FactoryProtectedItemsFound;
            }
        }

        /// <summary>
        /// Unsubscribes the rows and disposes them.
        /// </summary>
        private async Task DisposeAsync()
        {
            // Unsubscribing comes before disposal, so no row is disposed while still subscribed.
            await UnsubscribeAsync().ConfigureAwait(false);

            foreach (var item in ItemList?.ToList() ?? new List<ICompareViewModel>())
            {
                item.Dispose();
            }
        }
    }
}
