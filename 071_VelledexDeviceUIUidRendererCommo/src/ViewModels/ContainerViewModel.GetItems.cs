/*
 * Loads a container's content and builds its child view-model tree in two passes. The layout
 * node's content is fetched on a thread-pool thread and stored under the content lock. It is then
 * turned into layout content info, which a cached content processor uses to extract the child
 * items. Child containers among those items load themselves recursively and concurrently. After
 * that, the container's item list is replaced under a separate item-list lock and the previous
 * items are disposed. Content failures set Status, extraction failures are only logged, and
 * exceptions are caught and returned as an Assert result rather than thrown.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
	public abstract partial class ContainerViewModel : ItemViewModel, IContainerViewModel
    {
        /// <summary>
        /// Asynchronously gets the content for this Container.
        /// Then, iterates to construct the Children ItemViewModel tree.
        /// </summary>
        /// <returns>GetItemsResult</returns>
        public async System.Threading.Tasks.Task<GetItemsResult> GetItemsAsync()
        {
            // Stays null unless extraction runs and does not report an unsuccessful status, so
            // callers can get null back when content is null, no processor applies, or extraction
            // fails.
            GetItemsResult getItemsResult = null;

            try
            {
                Logger.Log(new ContainerLogEntry($"{this.GetType().Name}-{this.Label} :", "Start GetItemAsync(...)", TraceEventType.Information));

                IRendererLayoutContentInfo rendererLayoutContentInfo = null;
                IUidLayout<IUidLayoutContent> uidLayoutNode = null;
                bool isLayoutNode = false;

                bool lockTaken = false;
                // The locks guard only synchronous sections and are released before each await,
                // because Monitor ownership belongs to a thread and the code after an await may
                // resume on a different one.
                var containerViewModelLock = _contentLock; //synchronization object to make this method sequential
                try
                {
                    System.Threading.Monitor.Enter(containerViewModelLock, ref lockTaken);
                    uidLayoutNode = this.UidNode as IUidLayout<IUidLayoutContent>;
                    if (uidLayoutNode != null)
                    {
                        isLayoutNode = true;
                    }
                }
                finally
                {
                    //ensure that the lock is released.
                    if (lockTaken)
                        System.Threading.Monitor.Exit(containerViewModelLock);
                }

                IUidContent content = default;
                if (isLayoutNode && uidLayoutNode != null)
                {
                    Logger.Log(new ContainerLogEntry(this.Label, $"Calling GetUidLayoutContentAsync(...)", TraceEventType.Information));

                    // A null result or exception from the node surfaces here; an exception goes
                    // straight to the catch at the end of the method.
                    var result = await this.GetContentAsync(uidLayoutNode);

                    if (result != null
                        && result.Status.IsSuccessful)
                    {
                        this.Status = result.Status;
                        Logger.Log(new ContainerLogEntry(this.Label, "GetUidLayoutContentAsync(...) returned a Successful Status.", TraceEventType.Information));

                        content = result.Data;

                    }
                    else
                    {
                        // If result itself is null, the inner status list holds a single null
                        // entry.
                        this.Status =
                            new Status("Unsuccessful GetContent(...) result.", StatusType.Error, new List<Status>() { result?.Status }, false);
                        Logger.Log(new ContainerLogEntry(this.Label, "GetUidLayoutContentAsync(...) returned a Failed Status.", TraceEventType.Error));
                    }

                }

                // Content is assigned even when it is null, so a failed load replaces whatever
                // content an earlier call stored.
                containerViewModelLock = _contentLock;
                lockTaken = false;
                try
                {
                    System.Threading.Monitor.Enter(containerViewModelLock, ref lockTaken);
                    this.Content = content;
                }
                finally
                {
                    //ensure that the lock is released.
                    if (lockTaken)
                        System.Threading.Monitor.Exit(containerViewModelLock);
                }

                if (content != null)
                {
                    rendererLayoutContentInfo = this.CreateLayoutContentInfo(content); //first pass: create the Renderer Layout Content Info
                }
                else
                {
                    // With null content, rendererLayoutContentInfo stays null and the extraction
                    // block is skipped, so after marking the error state the method returns null.
                    this.Status = new Status("Null Container content.", StatusType.Error);
                    this.State = ItemState.Error;
                    this.SetErrorState(ErrorState.ErrorLoading, true);
                }

                // The two type checks run in order, so content implementing both interfaces ends
                // up with the edit display processor. Content matching neither leaves the field
                // null and skips extraction. Once set, the processor is reused on later calls
                // without checking the content type again.
                if (this._layoutContentProcessor == null)
                {
                    //Processors are time-consuming objects to instantiate. Instantiate once, then re-use.

                    if (content is IUidLayoutContent)
                    {
                        this._layoutContentProcessor = new RendererLayoutContentProcessor(
                            this.Logger,
                            this.EventAggregator,
                            this.IsForBulkEdit); //dedicated class for Layout Content only
                    }

                    if (content is IUidEditDisplayContent)
                    {
                        this._layoutContentProcessor = new EditDisplayContentProcessor(
                            this.Logger,
                            this.IsForBulkEdit); //dedicated class for Edit Display
                    }
                }

                if (this._layoutContentProcessor != null
                    && rendererLayoutContentInfo != null)
                {
                    Logger.Log(
                        new ContainerLogEntry(this.Label,
                        $"Start ExtractItemsAsync() for Container [Label: {this.Label}].",
                        TraceEventType.Information));

                    // Wall-clock timing only for the log below; the int cast truncates, so 152.8
                    // ms is logged as 152.
                    var stopwatch = DateTime.UtcNow;
                    var result = await this._layoutContentProcessor.ExtractItemsAsync(// second pass: create the children
                                                                                              rendererLayoutContentInfo,
                                                                                              this.UidNode);
                    var delta = DateTime.UtcNow - stopwatch;

                    // Only an explicit unsuccessful status counts as failure; in that case
                    // ItemList is left untouched and null is returned. A null result or null
                    // status takes the other branch. For example, with a null result no children
                    // load, ItemList is cleared and its old items disposed without a replacement,
                    // and the "Error getting ItemsList" result is returned.
                    if (result?.Status != null
                        && !result.Status.IsSuccessful)
                    {
                        Logger.Log(
                        new ContainerLogEntry(this.Label,
                        $"ExtractItemsAsync() for Container [Label: {this.Label}] was not successful.",
                        TraceEventType.Error));
                    }
                    else
                    {
                        Logger.Log(
                        new ContainerLogEntry(this.Label,
                        $"ExtractItemsAsync() for Container [Label: {this.Label}] returned {result?.ItemList?.Count} items in the collection. It took {(int)delta.TotalMilliseconds} ms to extract the items.",
                        TraceEventType.Information));

                        //If there are child Containers, create ItemViewModel tree for children Containers
                        if (this.ContainerLayoutHeirarchy != null
                            && result?.ItemList != null)
                        {
                            // Only items that are themselves containers recurse. Every child task
                            // is started before any is awaited, so siblings load concurrently.
                            var containerViewModelChildren = result.ItemList.OfType<IContainerViewModel>().ToList();
                            var childrenContainerTasks = new List<Task>();
                            containerViewModelChildren.ForEach(childContainerViewModel =>
                            {
                                childrenContainerTasks.Add(childContainerViewModel.GetItemsAsync());
                            });

                            // Waits asynchronously until every child container has finished
                            // loading, so the item list below is swapped only after the whole
                            // subtree is built. A failure in any child is rethrown here
                            // and lands in the catch below.
                            await System.Threading.Tasks.Task.WhenAll(childrenContainerTasks);
                        }

                        var itemListLock = _itemListLock;
                        lockTaken = false;
                        try
                        {
                            System.Threading.Monitor.Enter(itemListLock, ref lockTaken);
                            // When ItemList is null nothing is assigned, so the extracted items
                            // are not installed. The old items are copied before Clear so they can
                            // be disposed after the new collection is in place. The cast requires
                            // the processor's list to be an ItemCollection<IItemViewModel>; any
                            // other type throws and goes to the catch.
                            if (this.ItemList != null)
                            {
                                var oldItemViewModelList = this.ItemList.ToList();
                                this.ItemList.Clear();
                                if (result != null)
                                {
                                    this.ItemList = (ItemCollection<IItemViewModel>)result.ItemList;
                                }
                                oldItemViewModelList.ForEach(itemViewModel =>
                                {
                                    itemViewModel.Dispose();
                                });
                            }
                        }
                        finally
                        {
                            //ensure that the lock is released.
                            if (lockTaken)
                                System.Threading.Monitor.Exit(itemListLock);
                        }

                        Logger.Log(new ContainerLogEntry(this.Label, $"ItemList Count: {this.ItemList?.Count}", TraceEventType.Information));

                        if (result != null)
                        {
                            getItemsResult = new GetItemsResult(
                                status: result.Status,
                                itemList: result.ItemList);
                        }
                        else
                        {
                            getItemsResult = new GetItemsResult(
                                new Status("Error getting ItemsList", StatusType.Error));
                        }
                    }
                }

                //cleanup variables
                rendererLayoutContentInfo = null;
                content = null;
            }
            catch (Exception ex)
            {

                // The exception object itself is attached through ExtendedProperties rather than
                // formatted into the message.
                var containerLogEntry = new ContainerLogEntry($"{this.GetType().Name}-{this.Label}",
                    $"An exception occurred while processing the GetItemsAsync() for Container [Label: {this.Label}]",
                    new List<string>(),
                    TraceEventType.Error);
                containerLogEntry.ExtendedProperties.Add("Exception", ex);
                this.Logger.Log(containerLogEntry);

                // An Assert status with no message marks the exception path, as distinct from the
                // Error statuses set elsewhere.
                Status status = new Status(null, StatusType.Assert);
                return new GetItemsResult(status);
            }

            return getItemsResult;
        }

        private async Task<SingleResult<IUidLayoutContent>> GetContentAsync(IUidLayout<IUidLayoutContent> uidLayoutNode)
        {
            // Task.Run moves the synchronous GetContent call onto the thread pool so the caller is
            // not blocked while it runs; its exceptions are rethrown at the await.
            return await Task.Run(() => uidLayoutNode.GetContent());
        }
    }
}
