using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Containers
{
    /// <summary>
    /// Top Level Menu View
    /// </summary>
    public partial class TopLevelMenuViewModel : ItemViewModel, IUidRenderer, IPublishing<PublishContentResult, SubscribeToModelGoneResult>
    {
        #region Abstract
        #region Override Member

        /// <summary>
        /// Only a container UiItem holds child elements, so anything else has nothing to release.
        /// </summary>
        protected override async Task OnReleaseItemsAsync()
        {
            if (UiItem is IContainerViewModel container)
                await container.ReleaseUiItemsAsync();
        }

        #endregion

        #endregion

        #region Abstract

        /// <summary>
        /// There is nothing to set up, so this returns an already completed task.
        /// </summary>
        public override Task InitializeAsync() => Task.CompletedTask;

        public override async Task ProcessLayoutAsync()
        {
            await base.ProcessLayoutAsync();
            // The base layout runs first, then this menu's own items are laid out.
            await ProcessLayoutAsync(ItemList);
        }

        #endregion

        #region Public Member
        /// <summary>
        /// Build UI In ParallelImplementation of IUidRenderer.
        /// Build UI representation of the item from the current item in a parallel manner
        /// </summary>
        /// <param name="itemList">List of items for which UI elements should be built</param>
        public async Task DoParallelProcessingAsync(ICollection<IItemViewModel> itemList)
        {
            try
            {
                List<Task> taskList = new List<Task>();
                if(UiItem is IContainerViewModel container)
                   await container.ReleaseUiItemsAsync();
                itemList.ForEach(instance =>
                    taskList.Add(Task.Factory.StartNew(async () =>
                    {
                        // Only items that are containers have elements to release.
                        if (instance is IContainerViewModel item) await item.ReleaseUiItemsAsync();
                        await instance.ProcessLayoutAsync();
                    }).Unwrap()));
                await Task.WhenAll(taskList);
            }
            catch (Exception ex)
            {
                // Failures are logged instead of rethrown, the same as in the sequential path.
                _logger?.Error("TopLevelMenuViewModel.DoParallelProcessingAsync", ex);
            }
        }

        /// <summary>
        /// Do the operation without making use of optimized layout engine.
        /// </summary>
        /// <param name="itemList">List of items for which UI elements should be built</param>
        public async Task DoSequentialProcessingAsync(ICollection<IItemViewModel> itemList)
        {
            try
            {
                // The container's earlier elements are released before any item lays out again.
                if (UiItem is IContainerViewModel container)
                    await container.ReleaseUiItemsAsync();
                foreach (IItemViewModel item in itemList)
                {
                    // Each item's layout is blocked on until it finishes, so items lay out
                    // strictly in list order. The first item that throws ends the loop, and later
                    // items are not laid out.
                    item.ProcessLayoutAsync().GetAwaiter().GetResult();
                }
            }
            catch (Exception exception)
            {
                // The failure is logged and not rethrown, so the returned task still completes
                // normally. With no logger, the exception passes silently.
                _logger?.Error("TopLevelMenuViewModel.DoSequentialProcessingAsync", exception);
            }
        }
        #endregion
    }
}
