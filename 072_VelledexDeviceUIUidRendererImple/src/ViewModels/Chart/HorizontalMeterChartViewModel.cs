namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Chart
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Timers;

    using Velledex.CCS.Client.Interfaces;
    using Velledex.CCS.Common.Data;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.Common.Status;
    using Velledex.DeviceUI.UidRenderer.Common;
    using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
    using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
    using Velledex.DeviceUI.UidRenderer.Interfaces;
    using Velledex.Utilities.Common.Interfaces;

    /// <summary>
    ///     View model for horizontal meters.
    /// </summary>
    public class HorizontalMeterChartViewModel : MeterChartViewModel
    {
        /// <summary>
        ///     Is the timer disposed?
        /// </summary>
        private bool isTimerDisposed;

        private readonly object _lockTick = new();
        private readonly object _lockAddData = new();

        /// <summary>
        ///     Initializes a new instance of the <see cref="HorizontalMeterChartViewModel" /> class.
        /// </summary>
        /// <param name="hostActionNotificationService">Host Action Notification Service.</param>
        /// <param name="uid">UID Base.</param>
        /// <param name="logger">Instance holding ILogger.</param>
        /// <param name="eventAggregator">Instance to IEventAggregator.</param>
        /// <param name="limitsResolver">Limits resolver.</param>
        /// <param name="uiPropertiesProvider">UI properties provider.</param>
        public HorizontalMeterChartViewModel(
            IActionNotificationService hostActionNotificationService,
            IUidBase uid,
            ILogger logger,
            IEventAggregator eventAggregator,
            ILimitsResolver limitsResolver,
            IUiPropertiesProvider uiPropertiesProvider)
            : base(hostActionNotificationService, uid, logger, eventAggregator, limitsResolver, uiPropertiesProvider)
        {
        }

        /// <summary>
        ///		Initializes a new instance of the <see cref="HorizontalMeterChartViewModel"/> class.
        ///	</summary>
        ///	<param name="hostActionNotificationService">Host Action Notification Service.</param>
        ///	<param name="uid">UID Base.</param>	
        ///	<param name="uidChartContent">UI Chart Content.</param>
        /// <param name="logger">Instance holding ILogger.</param>
        /// <param name="eventAggregator">Instance to IEventAggregator.</param>
        /// <param name="limitsResolver">Limits resolver.</param>
        /// <param name="uiPropertiesProvider">UI properties provider.</param>
        public HorizontalMeterChartViewModel(
            IActionNotificationService hostActionNotificationService,
            IUidBase uid,
            IUidChartContent uidChartContent,
            ILogger logger,
            IEventAggregator eventAggregator,
            ILimitsResolver limitsResolver,
            IUiPropertiesProvider uiPropertiesProvider)
            : base(hostActionNotificationService, uid, uidChartContent, logger, eventAggregator, limitsResolver, uiPropertiesProvider)
        {
            // Only this constructor resets TimerDisposed. The other constructor leaves it as the
            // base class sets it.
            this.TimerDisposed = false;
        }

        /// <summary>
        /// Update the internal chart data models from user supplied sources.
        /// </summary>
        protected override Task ProcessSourceListAsync()
        {                        
            // The timer starts only when at least one initial source exists. A null or empty list
            // leaves SourceList as it was and starts no refresh.
            if (this.InitialSourceList?.Any() == true)
            {
                // if you have a valid initialized source use it.
                this.SourceList = PostProcessSourceList(this.InitialSourceList);
                this.Logger.Log(new ChartLogEntry($"InvokeRefresh - Start Timer every {CycleTime} miliseconds..", new List<string> { "ChartCycleRefresh" }, TraceEventType.Information));

                // start cycle refresh.
                this.StartTimer();                
            }

            // All work here is synchronous, so the method returns an already completed task.
            return Task.CompletedTask;
        }

        protected override void AssignTickMarks(SourceListViewModel sourceList)
        {
            double max;
            double min;

            IAxisViewModel? possibleVerticalAxis;
            double tickMarkInterval = 0.0;

            ISourceViewModel? source = null;

            // The loop walks a snapshot of the list, so it is not enumerating the live collection
            // while axes are changed.
            foreach (ISourceViewModel sourceViewModel in sourceList.ToList())
            {
                source = sourceViewModel;

                if (source != null)
                {
                    possibleVerticalAxis = source.VerticalAxis;
                }
                else
                {
                    possibleVerticalAxis = null;
                }

                if (source != null && possibleVerticalAxis != null)
                {
                    max = this.DefaultMaxAxisValue;
                    min = this.DefaultMinAxisValue;

                    if (source.VerticalAxis.MaximumValue.Data != null)
                    {
                        // A failed parse sets max to 0, not back to the default. An unparsable
                        // maximum can then leave max at or below min, and the axis is skipped.
                        _ = double.TryParse(source.VerticalAxis.MaximumValue.Data.ToString(), out max);
                    }

                    if (source.VerticalAxis.MinimumValue.Data != null)
                    {
                        // A failed parse sets min to 0, the same way as for max.
                        _ = double.TryParse(source.VerticalAxis.MinimumValue.Data.ToString(), out min);
                    }

                    // Tick marks are assigned only for a linear axis with a usable range; a
                    // missing scaling value counts as linear. If max is not above min, or init or
                    // refresh was aborted, the axis keeps the tick settings it already had.
                    if (max > min && !source.IsInitAborted && !source.IsRefreshAborted &&
                        (ScalingEnum)(source.VerticalAxis.Scaling.Data ?? ScalingEnum.Linear) == ScalingEnum.Linear)
                    {
                        try
                        {
                            // Small, Medium and Large widths get 4 tick marks. Every other width
                            // gets 10.
                            if (this.ChartWidthEnum == HeightAndWidthEnum.Small || this.ChartWidthEnum == HeightAndWidthEnum.Medium || this.ChartWidthEnum == HeightAndWidthEnum.Large)
                            {
                                source.VerticalAxis.TickMarks = 4;
                            }
                            else
                            {
                                source.VerticalAxis.TickMarks = 10;
                            }

                            // TickMarks was set to 4 or 10 just above, so this test always passes
                            // here. The interval is only written when the axis is the concrete
                            // AxisViewModel.
                            if (Math.Abs(source.VerticalAxis.TickMarks) > 0.001)
                            {
                                tickMarkInterval = source.VerticalAxis.TickMarks;

                                if (source.VerticalAxis is AxisViewModel)
                                {
                                    ((AxisViewModel)source.VerticalAxis).TickMarkInterval = (max - min) / tickMarkInterval;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // An error on one source is logged, and the loop carries on with the
                            // remaining sources.
                            this.Logger.Log(new ChartLogEntry($"Error on AssignTickMarks-Linear = {ex}", TraceEventType.Error));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Actions to be performed on a timer event
        /// </summary>
        protected override async void OnTick(object? sender, ElapsedEventArgs e)
        {
           
        }

        /// <summary>
        /// Take action against all sources prior to adding a data point.
        /// </summary>
        protected override void OnTickAddDataPoints()
        {
        }

        /// <summary>
        /// Invoke post exit actions for this implementation.
        /// </summary>
        /// <returns>Task tracking operation.</returns>
        public override async Task InvokeExitActionsAsync()
        {
            // end cycle refresh
            base.StopTimer();

            // The timer is stopped before the base exit actions run, so no refresh tick overlaps
            // with them.
            await base.InvokeExitActionsAsync();
        }

        /// <summary>Dispose of object resources.</summary>
        /// <param name="disposing">Disposable indicator.</param>
        protected override void Dispose(bool disposing)
        {
            // This guard makes repeated Dispose calls do nothing after the first one. The base
            // Dispose is also reached only once.
            if (!this.isTimerDisposed)
            {
                if (disposing)
                {
                    // Unsubscribing runs on the thread pool without being awaited. Disposal can
                    // therefore finish before the unsubscribe does.
                    Task.Run(async () => await this.UnsubscribeAsync()).ConfigureAwait(false);

                    // end cycle refresh
                    base.StopTimer();

                    this.TimerDisposed = true;
                }

                // The flag is set even when disposing is false. A later call with disposing true
                // will then skip the unsubscribe and the timer stop.
                this.isTimerDisposed = true;

                base.Dispose(disposing);
            }
        }
    }
}
