/*
 * Drives a gauge-style meter chart that refreshes on a timer instead of plotting accumulated
 * points. ProcessSourceListAsync turns a non-empty InitialSourceList into SourceList and starts
 * the timer. Each OnTick then reads axis data and refreshes the cycle model and, when flagged, the
 * tooltip, with TickProcessLock keeping ticks from overlapping. AssignTickMarks sets each linear
 * vertical axis's tick interval from the chart height. Exit actions and Dispose stop the timer,
 * and Dispose also unsubscribes and disposes TickMarks on a background task.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Chart
{
    public partial class GaugeMeterChartViewModel : MeterChartViewModel, IGaugeChartViewModel
    {
        #region Member Fields
        private readonly object _disposeLock = new object();
        
        private uint _gaugeDiameter;
        /// <summary>
        /// Lets a repeated Dispose return at once, so the timer stop, unsubscription and base
        /// disposal happen only on the first call.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// Set from the constructor argument; the TickMarks property reads and writes
        /// _xAxisTickMarks, not this field.
        /// </summary>
        private readonly ITickMarksViewModel _tickMarks;
        /// <summary>
        /// Backing field of TickMarks; Dispose disposes whatever view model this holds at that
        /// moment.
        /// </summary>
        private ITickMarksViewModel _xAxisTickMarks;
        #endregion

        #region Constructors
        public GaugeMeterChartViewModel(
               IActionNotificationService hostActionNotificationService,
               IUidBase uid,
               ILogger logger,
               ITickMarksViewModel tickMarksViewModel,
               IEventAggregator eventAggregator,
               ILimitsResolver limitsResolver,
               IUiPropertiesProvider uiPropertiesProvider)
               : base(hostActionNotificationService, uid, logger, eventAggregator, limitsResolver, uiPropertiesProvider)
        {
            _tickMarks = tickMarksViewModel;
        }


        public GaugeMeterChartViewModel(
                   IActionNotificationService hostActionNotificationService,
                   IUidBase uid,
                   IUidChartContent uidChartContent,
                   ILogger logger,
                   ITickMarksViewModel tickMarksViewModel,
                   IEventAggregator eventAggregator,
                   ILimitsResolver limitsResolver,
                   IUiPropertiesProvider uiPropertiesProvider)
                   : base(hostActionNotificationService, uid, uidChartContent, logger, eventAggregator, limitsResolver, uiPropertiesProvider)
        {
            // TimerDisposed stays false until Dispose stops the timer and sets it to true.
            TimerDisposed = false;
            _tickMarks = tickMarksViewModel;
        }
        #endregion

        #region Methods Event Handler
        protected async override void OnTick(object sender, ElapsedEventArgs e)
        {
            // WaitAsync(0) does not wait: if an earlier tick still holds the lock, this tick is
            // dropped rather than queued behind it.
            if (await TickProcessLock.WaitAsync(0).ConfigureAwait(false))
            {
                if (SourceList == null)
                {
                    // Nothing to refresh yet; the lock is given back so later ticks run.
                    TickProcessLock.Release(1);
                    return;
                }

                try
                {
                    // UpdateAxisData may return null, and only a real task is awaited before the
                    // model is refreshed.
                    var readTask = UpdateAxisData();
                    if (readTask != null)
                    {
                        await Task.WhenAll(readTask).ConfigureAwait(false);
                    }

                    OnTickAddDataPoints();
                    // Runs after the axis read has finished, so the cycle model is refreshed from
                    // the values just read.
                    RefreshCycleModel(TimerInterval);

                    if (_shouldRefreshTooltip)
                    {
                        RefreshTooltip();
                    }
                }
                catch (Exception exc)
                {
                    // async void: an exception escaping here could not be observed and would end the process.
                    Logger.Log(new RendererLogEntry.ChartLogEntry(string.Format("Error on OnTick = {0}", exc), new List<string> { "ChartCycleRefresh" }, TraceEventType.Error));
                }
                finally
                {
                    // Released even when a step above throws (a failed axis read), so later ticks still run.
                    TickProcessLock.Release(1);
                }
            }
        }
        #endregion

        #region Methods Protected

        protected override void OnTickAddDataPoints()
        {
            //nothing to do
        }
        #endregion

        #region Methods Override

        public async override Task InvokeExitActionsAsync()
        {
            // The timer is stopped before the base exit actions run, so no tick can fire while
            // they are in progress.
            StopTimer();

            await base.InvokeExitActionsAsync();
        }

        protected override Task ProcessSourceListAsync()
        {
            // A null or empty InitialSourceList returns without setting SourceList or starting the
            // timer, so no refresh cycle ever begins.
            if (this.InitialSourceList != null)
            {
                if (!InitialSourceList.Any())
                {
                    return Task.CompletedTask;
                }
            }
            else
            {
                return Task.CompletedTask;
            }

            // SourceList has to be assigned before StartTimer, because OnTick returns at once
            // while SourceList is null.
            SourceList = PostProcessSourceList(InitialSourceList);
            Logger.Log(new RendererLogEntry.ChartLogEntry(
                string.Format("InvokeRefresh - Start Timer every {0} miliseconds..", CycleTime),
                new List<string> { "ChartCycleRefresh" },
                TraceEventType.Information));
            StartTimer();

            return Task.CompletedTask;
        }
        #endregion

        #region Properties
        public uint GaugeDiameter
        {
            get
            {
                return _gaugeDiameter;
            }

            set
            {
                RaiseAndSetIfChanged(nameof(GaugeDiameter), ref _gaugeDiameter, value);
            }
        }

        public ITickMarksViewModel TickMarks
        {
            get
            {
                return _xAxisTickMarks;
            }

            set
            {
                RaiseAndSetIfChanged(nameof(TickMarks), ref _xAxisTickMarks, value);
            }
        }
        #endregion

        #region Methods Public
        protected override void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                StopTimer();
                TimerDisposed = true;

                // Unsubscription and tick-mark disposal run on a separate task that Dispose does
                // not wait for, so Dispose can return before they finish and their exceptions
                // never reach the caller.
                Task.Run(async () =>
                {
                    await UnsubscribeAsync();

                    // Reads the property once into a local, so the null check and the Dispose call
                    // act on the same instance.
                    var tickMarks = TickMarks;
                    if (tickMarks != null)
                    {
                        tickMarks.Dispose();
                    }
                }).ConfigureAwait(false);
            }

            // Set whether or not disposing is true, and before base.Dispose, so every later call
            // takes the early return.
            _disposed = true;

            base.Dispose(disposing);
        }

        protected override void AssignTickMarks(SourceListViewModel sourceList)
        {
            // Iterates over a copy of the source list rather than the list itself.
            foreach (var row in sourceList.ToList())
            {
                if (row.IsInitAborted || row.IsRefreshAborted)
                {
                    continue;
                }

                var tickMarkInt = row?.VerticalAxis;

                if (tickMarkInt == null)
                {
                    continue;
                }

                double maxVertValue = DefaultMaxAxisValue;
                double minVertValue = DefaultMinAxisValue;

                if (row.VerticalAxis.MaximumValue.Data != null)
                {
                    // On a failed parse, TryParse writes 0 to the out variable, so an unparsable
                    // Data value gives 0 rather than the default bound.
                    double.TryParse(row.VerticalAxis.MaximumValue.Data.ToString(), out maxVertValue);
                }

                if (row.VerticalAxis.MinimumValue.Data != null)
                {
                    double.TryParse(row.VerticalAxis.MinimumValue.Data.ToString(), out minVertValue);
                }

                // Skips rows whose range is empty or inverted (max 5, min 5) and rows where either
                // bound is NaN, because every comparison with NaN is false.
                if (!(maxVertValue > minVertValue))
                {
                    continue;
                }

                var scaling = ScalingEnum.Linear;

                if (row.VerticalAxis.Scaling.Data != null)
                {
                    // Unboxes Data straight to ScalingEnum; this cast sits before the try block,
                    // so if it throws, the exception leaves the method.
                    scaling = (ScalingEnum)row.VerticalAxis.Scaling.Data;
                }

                // Only linear axes get an interval, because a fixed step of (max - min) / count is
                // spaced evenly only on a linear scale.
                if (scaling != ScalingEnum.Linear)
                {
                    continue;
                }

                try
                {
                    // The tick count follows the chart height: 2 for XxSmall and XSmall, 4 for
                    // Small and 10 for every other size.
                    switch (ChartHeightEnum)
                    {
                        case HeightAndWidthEnum.XxSmall:
                        case HeightAndWidthEnum.XSmall:
                            row.VerticalAxis.TickMarks = 2.0;
                            break;
                        case HeightAndWidthEnum.Small:
                            row.VerticalAxis.TickMarks = 4.0;
                            break;
                        default:
                            row.VerticalAxis.TickMarks = 10.0;
                            break;
                    }

                    // Guards the division below against a tick count of zero or close to zero.
                    if (!(Math.Abs(row.VerticalAxis.TickMarks) > 0.001))
                    {
                        continue;
                    }

                    var tickDifference = row.VerticalAxis.TickMarks;

                    // TickMarkInterval is set through the concrete AxisViewModel, so other axis
                    // implementations keep their interval unchanged.
                    if (!(row.VerticalAxis is AxisViewModel))
                    {
                        continue;
                    }

                    ((AxisViewModel)row.VerticalAxis).TickMarkInterval = (maxVertValue - minVertValue) / tickDifference;
                }
                catch (Exception ex)
                {
                    Logger.Log(new RendererLogEntry.ChartLogEntry(string.Format("Error on AssignTickMarks-Circular = {0}", ex), TraceEventType.Error));
                }
            }
        }


        public override void CalculateSize()
        {
            base.CalculateSize();
            // Replaces the MinWidth set by base.CalculateSize with XSpanCount column spans, each 7
            // less than the layout rule's minimum; for example, XSpanCount 3 with a minimum span
            // of 10 gives 3 * 3 = 9.
            MinWidth = Convert.ToUInt32(XSpanCount) * Convert.ToUInt32(LayoutRule.MinimumGroupWithinGroupColumnWidthSpan - 7);
        }


        #endregion
    }
}
