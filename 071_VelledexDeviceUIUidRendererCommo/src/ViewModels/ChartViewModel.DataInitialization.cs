/*
 * Prepares a chart's data in stages: InitializeDataAsync moves the chart state under a lock,
 * builds the initial source list and runs the init actions, then marks the chart ready for
 * subscription. The helpers start work on each source, or on each of a source's parameters, as
 * parallel tasks and await them together.
 */
namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    #region Using

    using System;
    using System.Collections.Concurrent;
    using System.Diagnostics;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;

    using SciChart.Charting.ViewportManagers;
    using SciChart.Data.Model;

    using Interfaces;

    using RendererLogEntry;

    using Velledex.CCS.Client.Interfaces;
    using Velledex.CCS.Common.Actions;
    using Velledex.CCS.Common.Status;
    using Velledex.CCS.Common.Subscription.Interfaces;
    using Velledex.CCS.Common.Async;
    using System.Diagnostics.CodeAnalysis;
    using Velledex.DeviceUI.UidRenderer.Interfaces;

    #endregion Using

    [ExcludeFromCodeCoverage]
    public abstract partial class ChartViewModel : ComplexItemViewModel, IChartViewModel
    {
        public virtual async Task<Status> InitializeDataAsync()
        {
            // Only an uninitialized chart moves to Initializing here, and any other state is left
            // as it is; the later step still sets ReadyForSubscription either way.
            lock (stateLock)
            {
                if (this.State == ItemState.Uninitialized)
                {
                    this.State = ItemState.Initializing;
                }
            }

                Logger.Log(new ChartLogEntry("Chart: InitializeDataAsync -SetInitialSourceList", TraceEventType.Information));
            await SetInitialSourceList();
                Logger.Log(new ChartLogEntry("Chart: InitializeDataAsync -InvokeInitActionsAsync", TraceEventType.Information));
            await InvokeInitActionsAsync();

            lock (stateLock)
            {
                this.State = ItemState.ReadyForSubscription;
            }

            // Success is returned whenever both awaited steps finish without throwing.
            return new Status(null, StatusType.Success, true);
        }

        private static async Task SubscribeSourceAsync(ISourceViewModel source)
        {
            if (source == null)
            {
                return;
            }

            // The source itself subscribes before any of its parameters start.
            await source.InitiateSubscriptionAsync().ConfigureAwait(false);

            //neede to do here, since we are async in here and no where else
            ConcurrentBag<Task> subscribeTasks = new ConcurrentBag<Task>();
            // Task.Run with an async lambda gives a task that completes only when the inner
            // subscription does; the concurrent bag takes adds from several Parallel.ForEach
            // threads at once.
            Parallel.ForEach(source.Parameters.OfType<ISubscribable>().ToList(), subscribe => subscribeTasks.Add(Task.Run(() => subscribe.InitiateSubscriptionAsync())));
            await Task.WhenAll(subscribeTasks).ConfigureAwait(false);
        }

        private async Task CreateInitialSeriesAsync()
        {
            if (InitialSourceList != null &&
                InitialSourceList.Count > 0)
            {
                // Reordering Tick Marks so that they are in order of placement in the IM.
                AssignTickMarks(InitialSourceList);

                // Items that are not IItemViewModelDataInitialization are skipped; the rest
                // initialize concurrently, and the method returns once all of them finish.
                ConcurrentBag<Task> loadDataTasks = new ConcurrentBag<Task>();

                Parallel.ForEach(
                    InitialSourceList.OfType<IItemViewModelDataInitialization>().ToList(), 
                        item => loadDataTasks.Add(Task.Run(() => item.InitializeDataAsync())));

                await Task.WhenAll(loadDataTasks);

            }
        }
    }
}
