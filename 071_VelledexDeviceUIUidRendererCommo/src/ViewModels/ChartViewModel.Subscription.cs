/*
 * Runs a chart's subscription start-up and its exit-action teardown. InitiateSubscriptionAsync
 * decides under stateLock whether a resubscribe is due. Only when a resubscribe is pending and the
 * view is not Source does it start every source's subscription in parallel, await them all, then
 * mark the chart Ready. InvokeInitialSourceListExitActionAsync runs each initial source's exit
 * actions in turn, disposes the sources that had any, sets the chart's error state from the
 * results and then disposes the list.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;
using SciChart.Charting.Model.DataSeries;
using SciChart.Charting.Visuals;

namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    /// <summary>
    /// Represents the view model for a chart, containing data and display preferences.
    /// </summary>
    public abstract partial class ChartViewModel : ComplexItemViewModel
    {
        /// <summary>
        /// Establish all source subscriptions.
        /// </summary>
        public async Task<Status> InitiateSubscriptionAsync()
        {
            this.Logger.Log(new UidRendererLogEntry(@"Chart Initiate Subscription", TraceEventType.Information));

            bool resubscribing = false;
            lock (this.stateLock)
            {
                // Switching to Subscribing inside the lock means a second concurrent call finds
                // Subscribing rather than Resubscribe and returns early without subscribing twice.
                if (this.State == ItemState.Resubscribe && this.View != ViewDataSource.Source)
                {
                    this.State = ItemState.Subscribing;
                    resubscribing = true;
                }
                else if (this.View == ViewDataSource.Source)
                {
                    this.State = ItemState.Ready;
                }
            }

            // Any other state and view combination leaves State as it was and still reports Good.
            if (!resubscribing)
                return new Status(null, StatusType.Good, true);

            // A null or empty source list marks SourceItemState as Error, yet State still becomes
            // Ready and the status is Good.
            if (this.SourceList?.Any() != true)
            {
                this.SourceItemState = ItemState.Error;
            }
            else
            {
                this.Logger.Log(new UidRendererLogEntry($"Chart \"{this.Label}\" Subscribe Sourcelist: {this.SourceList?.Count()}",
                    TraceEventType.Information));

                // A ConcurrentBag is used because the Parallel.ForEach bodies add tasks from
                // several threads at once.
                var tasks = new ConcurrentBag<Task>();

                // The loop only starts the subscriptions, and the awaiting happens in
                // Task.WhenAll. ToList iterates over a snapshot of SourceList.
                Parallel.ForEach(this.SourceList.ToList(), source =>
                {
                    // The first matching case wins, so a source that implements several of these
                    // interfaces is subscribed through the earliest one. Sources of any other type
                    // fall back to InitiateSubscriptionAsync.
                    switch (source)
                    {
                        case ITraceSource traceSrc:
                            var task = traceSrc.SubscribeAsync();
                            tasks.Add(task);
                            break;

                        case IXAxisSource xAxisSrc:
                            task = xAxisSrc.SubscribeAsync();
                            tasks.Add(task);
                            break;

                        case IAnnotationSource aSrc:
                            task = aSrc.SubscribeAsync();
                            tasks.Add(task);
                            break;

                        default:
                            var taskC = source.InitiateSubscriptionAsync();
                            tasks.Add(taskC);
                            break;
                    }
                });

                // If any subscription faults, WhenAll rethrows, and State stays Subscribing
                // because the code below is skipped.
                await Task.WhenAll(tasks).ConfigureAwait(continueOnCapturedContext: false);

                this.Logger.Log(new UidRendererLogEntry("Chart Sub init done", TraceEventType.Information));
                this.SourceItemState = ItemState.Ready;
            }

            lock (this.stateLock)
            {
                this.State = ItemState.Ready;
            }

            return new Status(null, StatusType.Good, true);
        }

        /// <summary>
        /// Invokes all exit actions for all initial sources defined for the chart.
        /// </summary>
        public async Task InvokeInitialSourceListExitActionAsync()
        {
            // After aborted init actions, no exit actions run, and both the list and the action
            // state are left untouched.
            if (this.ComplexItemActionState == ComplexItemActionState.InitActionAborted)
            {
                var message = string.Format("[{0}] Data: {1} -- Exit Actions will abort from aborted init actions", this.GetType().Name, this.Label);
                this.Logger.Log(new LogEntry(message, TraceEventType.Information));
                return;
            }

            bool exitActionFailed = false;

            // A null or empty list returns before ExitActionRunning is set.
            if (this.InitialSourceList == null || this.InitialSourceList.Count <= 0)
                return;

            this.ComplexItemActionState = ComplexItemActionState.ExitActionRunning;

            foreach (var source in this.InitialSourceList.ToList())
            {
                if (source.ExitActionListData == null || !source.ExitActionListData.Any()) continue;
                // Exit actions are awaited one source at a time, so they run in list order.
                var status = await ((ISourceActionsHandler)source).InvokeExitActionsAsync(this.Label);

                // One failure flags the whole chart, but the loop still runs the remaining
                // sources. For example, with three sources where the second fails, the chart ends
                // in ErrorExitAction.
                if (!status.IsSuccessful) exitActionFailed = true;
                source.Dispose();
            }

            if (exitActionFailed)
                this.SetErrorState(ErrorState.ErrorExitAction, true);
            else
                this.SetErrorState(ErrorState.NoError, true);

            this.InitialSourceList.Dispose();
            this.ComplexItemActionState = ComplexItemActionState.NoActionRunning;
        }
    }
}
