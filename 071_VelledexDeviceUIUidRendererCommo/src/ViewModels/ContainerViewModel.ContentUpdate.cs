/*
 * Merges a freshly published list of item view models into this container: matching items are kept
 * as the existing view models, and unmatched items are adopted, initialized and subscribed. The
 * merge runs only when ItemList exists and differs from the incoming list. It then rebuilds the
 * layout hierarchy through LayoutManager and swaps the new item set into ItemList under
 * _itemListLock. It disposes old items that were not reused and any published items the container
 * did not take over. Content, ItemList and State are each written under their own lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using ItemCollection = Velledex.DeviceUI.UidRenderer.Interfaces.ItemCollection<Velledex.DeviceUI.UidRenderer.Interfaces.IItemViewModel>;

namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    public abstract partial class ContainerViewModel
    {
        /// <summary>
        ///     Merges a newly published item list into this container, reusing the view models that are already present
        /// </summary>
        /// <param name="newPublishedItemList"></param>
        /// <param name="newUidContent"></param>
        /// <returns></returns>
        public async Task UpdateContentAsync(ItemCollection newPublishedItemList, IUidContent newUidContent)
        {
            if (newPublishedItemList == null)
            {
                throw new ArgumentNullException(nameof(newPublishedItemList));
            }

            if (newUidContent == null)
            {
                throw new ArgumentNullException(nameof(newUidContent));
            }

            // Failures after the argument checks are logged in the catch block and not rethrown,
            // so callers awaiting this task never see them.
            try
            {
                List<IItemViewModel> subscribeItems = null;
                List<IItemViewModel> initializationCollection = null;
                ItemCollection containersInLayout = null;

                // containersInLayout stays null when this branch is skipped, which also skips
                // initialization, layout, the ItemList swap and the Ready state below.
                if (ItemList != null && !ItemList.Equals(newPublishedItemList))
                {
                    int index = 0;
                    containersInLayout = new ItemCollection();
                    subscribeItems = new List<IItemViewModel>();
                    initializationCollection = new List<IItemViewModel>();

                    lock (_contentLock)
                    {
                        Content = newUidContent;
                    }

                    // iterate through the new items and reuse the view models that are already in the container
                    while (index < newPublishedItemList.Count)
                    {
                        var newItem = newPublishedItemList.ElementAt(index);

                        // Row and column breaks go straight into the layout and are never matched
                        // against existing items.
                        if (newItem is IColumnBreak || newItem is IRowBreak)
                        {
                            containersInLayout.Add(newItem);
                            index++;
                            continue;
                        }

                        IItemViewModel existingItem = null;

                        // Charts and graphs are never matched, so a new view model is always
                        // adopted for them.
                        if (!(newItem is IChartViewModel) && !(newItem is IGraphViewModel))
                        {
                            for (var i = 0; i < ItemList.Count; i++)
                            {
                                if (ItemList[i].Equals(newItem))
                                {
                                    existingItem = ItemList[i];
                                    break;
                                }
                            }
                        }

                        if (existingItem != null)
                        {
                            var newContainer = newItem as IContainerViewModel;
                            var container = existingItem as IContainerViewModel;

                            if (newContainer != null && container != null)
                            {
                                // A reused child container is updated recursively with the content
                                // of its published counterpart before that counterpart is
                                // discarded.
                                await container.UpdateContentAsync(newContainer.GetUidContent());
                            }

                            // Taking the match out of ItemList means that whatever remains in
                            // ItemList after the loop is the set of old items with no counterpart.
                            ItemList.Remove(existingItem);
                            containersInLayout.Add(existingItem);
                            index++;
                            continue;
                        }

                        containersInLayout.Add(newItem);
                        // Removing the adopted item shifts the next element into the current
                        // index, so index is not incremented here. Example: ItemList [A, C] and
                        // published [A', B] with A equal to A'. A' reuses A and index becomes 1. B
                        // is adopted and removed, leaving [A'], so the loop ends. A' is disposed
                        // at the end, and C is disposed in the swap.
                        newPublishedItemList.Remove(newItem);

                        // Window, dialog and edit-display containers join the layout but are
                        // neither initialized nor subscribed here.
                        if (newItem is IWindowContainerViewModel || newItem is IDialogContainerViewModel || newItem is IEditDisplayContainerViewModel)
                        {
                            continue;
                        }

                        // Images are subscribed but skip data initialization.
                        if (!(newItem is IImageViewModel))
                        {
                            initializationCollection.Add(newItem);
                        }

                        subscribeItems.Add(newItem);
                    }
                }

                if (initializationCollection != null)
                {
                    var tasks = new List<Task>();
                    foreach (var item in initializationCollection.ToList())
                    {
                        if (item is IItemViewModelDataInitialization initializableViewModel)
                        {
                            Trace.WriteLine($"Initializing {initializableViewModel.GetType()}");
                            tasks.Add(initializableViewModel.InitializeDataAsync());
                        }
                    }

                    // All initializations run in parallel, and the method waits until they finish
                    // so that layout sees initialized data.
                    await Task.WhenAll(tasks);
                }

                if (containersInLayout != null)
                {
                    Logger.Log(new LogEntry(string.Format("[{0}] Container : {1} - NodeId: {2} -- Start processing ContainerLayoutHeirarchy", GetType().Name, Label, NodeId), TraceEventType.Information));

                    if (LayoutManager != null)
                    {
                        var layoutHeirarchy = await LayoutManager.ProcessItemsAsync(containersInLayout.OfType<ILayoutItem>().ToList());

                        // On the first layout pass the hierarchy is just stored. On later passes
                        // the steps below refresh the state before the swap.
                        if (ContainerLayoutHeirarchy == null)
                        {
                            ContainerLayoutHeirarchy = layoutHeirarchy;
                        }
                        else
                        {
                            // At this point ItemList holds only the unmatched old items, and each
                            // such container is updated with its own current content.
                            if (ItemList != null)
                            {
                                var tasks = new List<Task>();
                                ItemList.OfType<IContainerViewModel>().ToList().ForEach(ci => tasks.Add(ci.UpdateContentAsync(ci.GetUidContent())));
                                await Task.WhenAll(tasks);
                            }

                            // Clears the error state and the value-change callbacks before the new
                            // hierarchy takes effect.
                            ErrorState = ErrorState.NoError;
                            _valueChangeCallbackDictionary?.Clear();
                            ErrorCallback?.SetErrorState(ErrorState.NoError, true);

                            // The new hierarchy is assigned before the old one is disposed, so the
                            // property never refers to a disposed object.
                            var currentContainerLayoutHeirarchy = ContainerLayoutHeirarchy;
                            ContainerLayoutHeirarchy = layoutHeirarchy;
                            currentContainerLayoutHeirarchy.Dispose();
                        }

                        // The horizontal span is read after ProcessItemsAsync has run.
                        XSpanCount = LayoutManager.ContainerXSpan;
                    }

                    Logger.Log(new RendererLogEntry.ContainerLogEntry(string.Format("{0}-{1} - NodeId: {2}:", GetType().Name, Label, NodeId), "Ended processing ContainerLayoutHeirarchy", TraceEventType.Information));

                    // Old items are captured before Clear so they can be cleaned up after ItemList
                    // already holds the new set.
                    lock (_itemListLock)
                    {
                        var removeOldItems = ItemList.ToList();
                        ItemList.Clear();

                        foreach (var item in containersInLayout)
                        {
                            ItemList.Add(item);
                        }

                        removeOldItems.ForEach(i =>
                        {
                            i.Cleanup();
                            i.Dispose();
                        });
                    }

                    Logger.Log(new RendererLogEntry.ContainerLogEntry(string.Format("{0}-{1} - NodeId: {2} :", GetType().Name, Label, NodeId), "Start Subscribing Published ItemList", TraceEventType.Information));
                    // Subscription happens only after ItemList holds the new set.
                    await SubscribeItemsAsync(subscribeItems);
                    // With ConfigureAwait(false), the code after this await may run off the
                    // original synchronization context.
                    await ProcessLayoutAsync(ItemList).ConfigureAwait(false);

                    // Ready is set only after subscription and layout processing complete.
                    lock (_stateLock)
                    {
                        State = ItemState.Ready;
                    }
                }

                // dispose the published items that were not taken over by this container
                while (newPublishedItemList.ToList().Count > 0)
                {
                    // Each pass takes a fresh snapshot, so removal during iteration does not
                    // disturb the enumeration. The items left are the published duplicates of
                    // reused view models, plus all published items when the merge did not run.
                    var vm = newPublishedItemList.ToList().First();
                    newPublishedItemList.Remove(vm);
                    vm.Dispose();
                }

                // Leaves the caller's collection empty after its items have been disposed.
                newPublishedItemList.Clear();
            }
            catch (Exception ex)
            {
                // The exception is logged with the container type, label and node id.
                Logger.Log(new RendererLogEntry.ContainerLogEntry(string.Format("{0}-{1} - NodeId: {2} :", GetType().Name, Label, NodeId), $"OnPublishProcessContentCompleted Exception: {ex}", TraceEventType.Error));
            }
        }
    }
}
