/*
 * Rebuilds a container's layout and consumes published content updates. ProcessLayoutAsync first
 * starts the layout of every inner container concurrently and blocks until all have finished. It
 * then has this container's LayoutManager process the layout items and swaps in the resulting
 * hierarchy. Next it recalculates spans and maximum width and marks the state Loaded. Whatever the
 * outcome, it queues OnLayoutProcessedDoWork. OnPublishLatestContent pops the top publish result,
 * discards the rest, and turns the layout content into items. It then checks under publishLock
 * whether more results arrived and, if so, calls ProcessPublish again.
 */
#region using Directives

using Velledex.CCS.Common.Data.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.Utilities.Common.Components;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using UidContent = Velledex.CCS.Client.Interfaces.IUidContent;
using UidItem = Velledex.DeviceUI.UidRenderer.Common.ViewModels.ItemViewModel;
using UidLayoutContent = Velledex.CCS.Client.Interfaces.IUidLayoutContent;
using System.Diagnostics;

#endregion using Directives

namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    public abstract partial class ContainerViewModel
        : UidItem, IContainerViewModel
    {
        #region Restored from Presenter View Model

        /// <summary>
        /// Failures are not thrown: any exception is logged and returned as an Unexpected,
        /// unsuccessful status. Otherwise the status is successful.
        /// </summary>
        private async Task<ProcessLayoutResult> ProcessLayoutAsync(ICollection<IItemViewModel> newCollection)
        {
            ProcessLayoutResult result;

            try
            {
                DateTime lastProcessOverallTimeStart = DateTime.UtcNow;
                // Only items implementing ILayoutItem reach this container's layout manager. The
                // inner containers are selected separately as IContainerViewModel.
                List<ILayoutItem> newfullCollection = newCollection.OfType<ILayoutItem>().ToList();
                var logEntry = new RendererLogEntry.ContainerLogEntry(Label, $"Start ProcessLayoutAsync() for Container [Label: {Label}].", TraceEventType.Information);
                Logger.Log(logEntry);

                logEntry = new RendererLogEntry.ContainerLogEntry(Label, $"Start ProcessLayoutAsync() for inner Containers [Count: {newCollection.OfType<IContainerViewModel>().Count()}].", TraceEventType.Information);
                Logger.Log(logEntry);
                List<Task> innerContainerTasks = new List<Task>();
                DateTime innerContainerProcessingStart = DateTime.UtcNow;              

                foreach (var innerContainerItemViewModel in newCollection.OfType<IContainerViewModel>().ToList())
                {
                    // StartNew with an async lambda yields a Task<Task>; it is unwrapped so the
                    // wait below covers the end of each inner container's layout.
                    innerContainerTasks.Add(Task.Factory.StartNew(async () => { await innerContainerItemViewModel.LayoutManager.ProcessLayoutAsync(); }).Unwrap());
                }
                // Wait blocks the calling thread until every inner layout ends. A fault in any of
                // them surfaces as an AggregateException, caught below, so this container's own
                // layout is skipped.
                Task.WhenAll(innerContainerTasks).Wait();

                // TimeSpan.Milliseconds is only the millisecond component (0–999), so a run of 1.5
                // s is logged as 500 ms. The same holds for the other timings here.
                var InnerContainerWholeProcessTimespan = DateTime.UtcNow - innerContainerProcessingStart;
                logEntry = new RendererLogEntry.ContainerLogEntry(Label, $"End ProcessLayoutAsync() for inner Containers. It took {InnerContainerWholeProcessTimespan.Milliseconds} ms to finish processing layout for inner containers.", TraceEventType.Information);
                Logger.Log(logEntry);
     

                logEntry = new RendererLogEntry.ContainerLogEntry(Label, $"Start LayoutManager.ProcessItemsAsync() for this Container.", TraceEventType.Information);
                Logger.Log(logEntry);
                var t1 = DateTime.UtcNow;
                // With no LayoutManager, the hierarchy and State stay as they were, yet the method
                // still returns a successful status.
                if (LayoutManager != null)
                {
                    var pSection = await LayoutManager.ProcessItemsAsync(newfullCollection);
                    var t2 = DateTime.UtcNow;
                    var timeSpan = t2 - t1;
                    logEntry = new RendererLogEntry.ContainerLogEntry("Container", $"End  LayoutManager.ProcessItemsAsync() for Container. It took {timeSpan.Milliseconds} ms to finish the call to ProcessItemsAsync().", TraceEventType.Information);
                    Logger.Log(logEntry);

                    var processOverallTimespan = DateTime.UtcNow - lastProcessOverallTimeStart;
                    logEntry = new RendererLogEntry.ContainerLogEntry("Container", $"Total timespan to ProcessLayout for {Label}: {processOverallTimespan.Milliseconds} ms", TraceEventType.Information);
                    Logger.Log(logEntry);

                    var timeStart = DateTime.UtcNow;
                    if (ContainerLayoutHeirarchy != null)
                    {
                        // The new hierarchy is assigned before the old one is disposed, so the
                        // property never refers to a disposed object.
                        var previousLayoutHeirarchy = ContainerLayoutHeirarchy;
                        ContainerLayoutHeirarchy = pSection;
                        previousLayoutHeirarchy.Dispose();
                    }
                    else
                    {
                        ContainerLayoutHeirarchy = pSection;
                    }

                    // Span counts and maximum width are recomputed after the hierarchy swap and
                    // before State changes to Loaded.
                    AssignSpanCount();
                    CalculateMaxWidth();

                    // State is written only while holding _stateLock.
                    lock (this._stateLock)
                    {
                        this.State = ItemState.Loaded;
                    }

                    var timeEnd = DateTime.UtcNow;
                    var timeSpanAssign = timeEnd - timeStart;
                    // This entry is written by the Log call that follows the if block.
                    logEntry = new RendererLogEntry.ContainerLogEntry(Label ?? string.Empty, $"AssignContentLayoutHierarchy TimeSpan {timeSpanAssign.Milliseconds} ms.", TraceEventType.Information);
                }
                Logger.Log(logEntry);

                result = new ProcessLayoutResult(new Status(null));
            }
            catch (Exception ex)
            {
                var logEntry = new RendererLogEntry.ContainerLogEntry($"An exception occurred while processing the GetItemsAsync() for Container [Label: {Label}]",
                                                                       new List<string>(),
                                                                       TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", ex);
                this.Logger.Log(logEntry);
                result = new ProcessLayoutResult(new Status(null, StatusType.Unexpected, false));
            }
            finally
            {
                // Runs on both the success and the failure path, with
                // OnLayoutProcessedWorkCompleted as the completion callback.
                this.QueueWork(null, this.OnLayoutProcessedDoWork, OnLayoutProcessedWorkCompleted);
            }

            return result;
        }

        #endregion Restored from Presenter View Model

        #region Content Publish Receiving Process

        private async Task OnPublishLatestContent() {            
            this.Logger.Log(new ContainerLogEntry($"{GetType().Name}-{Label} - NodeId: {NodeId} :", $"Processing Publish to Content"));
            PublishContentResult result;

            // A null or empty stack skips straight to the "nothing to process" log. After a
            // successful pop, Clear drops any older entries, so one pass handles a single result.
            if (this.publishResultStack != null && this.publishResultStack.TryPop(out result)) {                                    
                this.publishResultStack?.Clear();

                // ContentValue is cast to UidLayoutContent here and to UidContent below, so it
                // must implement both or an InvalidCastException is thrown.
                var contentLayout = this.CreateLayoutContentInfo((UidLayoutContent)result.ContentValue);
                System.Diagnostics.Debug.Assert(result.Status != null);
                RendererLayoutContentProcessor layoutProcessor = new RendererLayoutContentProcessor(this.Logger, this.EventAggregator, this.IsForBulkEdit);                
                // Publish state, status and subscription id are cleared on the popped result. Its
                // ContentValue is kept for ProcessItemsAsync below.
                result.PublishState = null;
                result.Status = null;
                result.SubscriptionId = null;
                var layoutResult = await layoutProcessor.ExtractItemsAsync(contentLayout,UidNode);
                // Items are processed only when extraction returns a non-null, successful status.
                // Otherwise this result is dropped without further logging.
                if ( layoutResult.Status != null && layoutResult.Status.IsSuccessful) {
                    await ProcessItemsAsync(layoutResult.ItemList, (UidContent)result.ContentValue);
                }

                bool hasPendingPublish = false;
                // The flag is recomputed from the stack count under publishLock. A result pushed
                // during processing therefore keeps IsProcessingContentPublish true and triggers
                // another ProcessPublish call. An empty stack sets it false.
                lock (this.publishLock) {
                    this.IsProcessingContentPublish = (this.publishResultStack.Count > 0);
                    hasPendingPublish = this.IsProcessingContentPublish;
                }

                if (hasPendingPublish) {
                    await ProcessPublish();
                }
            }else {
                this.Logger.Log(new ContainerLogEntry($"{GetType().Name}-{Label} - NodeId: {NodeId} :", $"Processing Publish to Content - NOTHING to process"));
            }
        }

        #endregion
    }
}
