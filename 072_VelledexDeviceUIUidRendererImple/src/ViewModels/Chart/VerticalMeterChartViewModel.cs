/*
 * Builds the vertical meter chart's axes and starts the base class's timer once the source list
 * has been processed. ProcessSourceListAsync post-processes the initial sources into SourceList
 * and then starts the timer. AssignTickMarks takes each usable linear vertical axis, picks a tick
 * count from the chart height, and divides the axis view range by that count. The per-tick hooks
 * are overridden as empty. Exit actions and Dispose both stop the timer, and Dispose also starts
 * an unsubscribe that it does not wait for.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;
using SciChart.Charting.Model.DataSeries;
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Status = Velledex.CCS.Common.Status.Status;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Chart
{
    public class VerticalMeterChartViewModel : MeterChartViewModel
    {
        /// <summary>
        /// Set once Dispose has run, so later Dispose calls return at once.
        /// </summary>
        private bool _disposed;
        private readonly object _timerLock = new object();
        private readonly object _lineSeriesViewModelLock = new object();
        public VerticalMeterChartViewModel(IActionNotificationService hostActionNotificationService, IUidBase uid, ILogger logger, IEventAggregator eventAggregator, ILimitsResolver limitsResolver, IUiPropertiesProvider uiPropertiesProvider) : base(hostActionNotificationService, uid, logger, eventAggregator, limitsResolver, uiPropertiesProvider)
        {
        }

        public VerticalMeterChartViewModel(IActionNotificationService hostActionNotificationService, IUidBase uid, IUidChartContent uidChartContent, ILogger logger, IEventAggregator eventAggregator, ILimitsResolver limitsResolver, IUiPropertiesProvider uiPropertiesProvider) : base(hostActionNotificationService, uid, uidChartContent, logger, eventAggregator, limitsResolver, uiPropertiesProvider)
        {
            // Marks the timer as not yet disposed; Dispose sets this to true after stopping it.
            TimerDisposed = false;
        }

        protected override Task ProcessSourceListAsync()
        {
            // With a null or empty initial list, SourceList is left as it was and no timer is
            // started.
            if (InitialSourceList is null || !InitialSourceList.Any())
                return Task.CompletedTask;
            SourceList = PostProcessSourceList(InitialSourceList);
            Logger.Log(new ChartLogEntry($"InvokeRefresh - Start Timer every {CycleTime} miliseconds..", new[] { "ChartCycleRefresh" }, TraceEventType.Information));

            StartTimer();

            return Task.CompletedTask;
        }

        protected override void AssignTickMarks(SourceListViewModel sourceList)
        {
            // ToList makes a copy, so the loop walks a fixed snapshot of the sources.
            foreach (var source in sourceList.ToList())
            {
                if (source.IsInitAborted || source.IsRefreshAborted)
                    continue;

                IAxisViewModel lineSeriesVerticalAxis = source?.VerticalAxis;

                if (lineSeriesVerticalAxis is null)
                    continue;
              
                double _viewMax;
                double _viewMin;
                double interval;

                if (lineSeriesVerticalAxis.MaximumValue.Data != null)
                {
                    // If parsing fails, TryParse sets _viewMax to 0 rather than to the default
                    // maximum. The minimum below behaves the same way.
                    double.TryParse(lineSeriesVerticalAxis.MaximumValue.Data.ToString(), out _viewMax);
                }
                else
                {
                    _viewMax = DefaultMaxAxisValue;
                }

                if (lineSeriesVerticalAxis.MinimumValue.Data != null)
                {
                    double.TryParse(lineSeriesVerticalAxis.MinimumValue.Data.ToString(), out _viewMin);
                }
                else
                {
                    _viewMin = DefaultMinAxisValue;
                }

                // Skips axes whose range is empty, inverted or NaN, so the interval below is never
                // zero or negative.
                if (!(_viewMax > _viewMin))
                    continue;

                // A null Scaling counts as linear. Axes with any other scaling keep their existing
                // tick settings.
                if (lineSeriesVerticalAxis is IAxisViewModel scaleVerticalAxis && (ScalingEnum)(lineSeriesVerticalAxis.Scaling.Data ?? ScalingEnum.Linear) == ScalingEnum.Linear)
                {
                    try
                    {
                        // Auto and XSmall get 2 ticks, Small gets 4, and every other height gets
                        // 10. For example, a Small chart with min 0 and max 100 gets 4 ticks, so
                        // the interval is 100 / 4 = 25.
                        switch (ChartHeightEnum)
                        {
                            case HeightAndWidthEnum.Auto:
                            case HeightAndWidthEnum.XSmall:
                                lineSeriesVerticalAxis.TickMarks = 2;
                                break;
                            case HeightAndWidthEnum.Small:
                                lineSeriesVerticalAxis.TickMarks = 4;
                                break;
                            default:
                                lineSeriesVerticalAxis.TickMarks = 10;
                                break;
                        }

                        // The tick count set just above is never zero, so this check always passes
                        // here. It still guards the division that follows.
                        if (Math.Abs(lineSeriesVerticalAxis.TickMarks) > 0.001)
                        {
                            interval = lineSeriesVerticalAxis.TickMarks;

                            if (lineSeriesVerticalAxis is AxisViewModel lineSeriesVerticalAxisViewModel)
                            {
                                // Only the concrete AxisViewModel receives an interval. Other
                                // IAxisViewModel implementations get only the TickMarks count.
                                lineSeriesVerticalAxisViewModel.TickMarkInterval = (_viewMax - _viewMin) / interval;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Log(new ChartLogEntry($"Error on AssignTickMarks-Linear = {ex}", TraceEventType.Error));
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the base tick handler with one that does nothing, so elapsed timer events do no
        /// work in this class.
        /// </summary>
        protected override void OnTick(object sender, ElapsedEventArgs e)
        {
        }
        /// <summary>
        /// This override adds no data points on a tick.
        /// </summary>
        protected override void OnTickAddDataPoints()
        {
        }

        public override async Task InvokeExitActionsAsync()
        {
            // Stops the timer first, and only then runs the base exit actions.
            base.StopTimer();
            await base.InvokeExitActionsAsync();
        }

        protected override void Dispose(bool disposing)
        {
            if (_disposed) return;

            if (disposing)
            {
                // The unsubscribe runs on the thread pool and is not awaited, so Dispose continues
                // before it completes and its Status result is discarded.
                Task.Run<Status>(async () => await UnsubscribeAsync()).ConfigureAwait(false);

                StopTimer();
                TimerDisposed = true;
            }

            // Set before calling base.Dispose, so a repeated call stops at the guard at the top of
            // this method.
            _disposed = true;
            base.Dispose(disposing);
        }
    }
}
