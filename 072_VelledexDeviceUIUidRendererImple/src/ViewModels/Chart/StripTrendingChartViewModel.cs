/*
 * A strip-style trending chart. Each timer tick appends one timestamped point for every source
 * parameter to the series of the same name, and scrolls the time axis forward when the newest
 * point passes the axis maximum. OnTick moves the work onto a thread-pool task.
 * OnTickAddDataPoints holds the source-list lock and then the tick lock while it walks snapshots
 * of the sources and their parameters. Update shifts both axis bounds by a tenth of Length and
 * pushes the new bounds into XVisibleRange. The _firstTick flag is shared by all series across
 * ticks.
 */
using System;
using System.Linq;
using System.Timers;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;
using SciChart.Charting.Model.DataSeries;
using SciChart.Data.Model;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Chart
{
    /// <summary>
    /// Implements the StripTrending Chart view model
    /// </summary>
    public class StripTrendingChartViewModel : TrendingChartViewModel
    {
        #region Data Members
        /// <summary>
        /// This flag belongs to the whole chart, not to each series. Only the first series that
        /// gets non-null data has its DataSeries cleared, and after that no series is cleared on
        /// later ticks.
        /// </summary>
        private bool _firstTick = true;
        #endregion

        public StripTrendingChartViewModel(IActionNotificationService hostActionNotificationService, IUidBase uid, ILogger logger,
            IEventAggregator eventAggregator, ILimitsResolver limitsResolver, IUiPropertiesProvider uiPropertiesProvider)
            : base(hostActionNotificationService, uid, logger, eventAggregator, limitsResolver, uiPropertiesProvider)
        {
        }

        /// <summary>
        /// This overload turns off mouse zoom and pan until the first accepted tick turns them back
        /// on. The other overload leaves the base-class settings unchanged.
        /// </summary>
        public StripTrendingChartViewModel(IActionNotificationService hostActionNotificationService, IUidBase uid, IUidChartContent uidChartContent, ILogger logger,
            IEventAggregator eventAggregator, ILimitsResolver limitsResolver, IUiPropertiesProvider uiPropertiesProvider)
            : base(hostActionNotificationService, uid, uidChartContent, logger, eventAggregator, limitsResolver, uiPropertiesProvider)
        {
            EnableMouseZoomEvents = false;
            EnablePanEvents = false;
            ZoomXyDirection = true;
        }

        /// <summary>
        /// Action which is performed during timer tick.
        /// </summary>
        protected override async void OnTick(object sender, ElapsedEventArgs e)
        {
            // The timer callback returns at this await while points are added on a thread-pool
            // task. OnTickAddDataPoints catches and logs its own exceptions.
            await System.Threading.Tasks.Task.Run(() =>
            {
                OnTickAddDataPoints();
            });
        }

        /// <summary>
        /// Add data points for the value which was read from the source
        /// </summary>
        protected override void OnTickAddDataPoints()
        {
            try
            {
                // Points are only added once the chart is initialized (ready for subscription) or
                // refreshed, or for an explicit refresh request; in every other state the tick is ignored.
                if (State == ItemState.ReadyForSubscription || State == ItemState.Refreshed || IsRefreshAction)
                {
                    EnableMouseZoomEvents = true;
                    EnablePanEvents = true;
                    // If SeriesCollection is null or empty, this new instance is never replaced,
                    // so the points go into it rather than into any series in the collection.
                    ISeriesViewModel seriesViewModel = new SeriesViewModel();
                    // ReadOnlySourceListLock is always taken before ReadOnlyTickLock here, so code
                    // that takes both locks in the opposite order could deadlock with this method.
                    lock (ReadOnlySourceListLock)
                    {
                        if (SourceList != null && SourceList.Count > 0)
                        {
                            lock (ReadOnlyTickLock)
                            {
                                // Looping over a copy means changes to SourceList or Parameters
                                // during the loop do not disturb it.
                                var sourceList = SourceList.ToList();
                                foreach (var uidSource in sourceList)
                                {
                                    // Sources whose init or refresh was aborted, or that have no
                                    // parameters, add no points at all.
                                    if (uidSource.IsInitAborted)
                                    {
                                        continue;
                                    }

                                    if (uidSource.IsRefreshAborted)
                                    {
                                        continue;
                                    }

                                    if (uidSource.Parameters == null)
                                    {
                                        continue;
                                    }

                                    if (uidSource.Parameters.Count <= 0)
                                    {
                                        continue;
                                    }

                                    var parameters = uidSource.Parameters.ToList();
                                    foreach (var param in parameters)
                                    {
                                        if (SeriesCollection != null && SeriesCollection.Count > 0)
                                        {
                                            // The match uses the name from GetSeriesName. If no
                                            // series has that name the result is null, and this
                                            // parameter is skipped.
                                            seriesViewModel = SeriesCollection.FirstOrDefault(series => series.SourceName.Equals(GetSeriesName(uidSource, param)));
                                        }

                                        if (seriesViewModel != null)
                                        {
                                            var dateTimeNow = DateTime.Now;
                                            int index;

                                            // When the source has no data, a NaN goes into the
                                            // limit series instead of the value series, and the
                                            // axis-scroll check is skipped.
                                            if (!uidSource.IsData())
                                            {
                                                seriesViewModel.DataSeriesLimit.Append(dateTimeNow, double.NaN);
                                                continue;
                                            }

                                            // A NaN point leaves a gap in the line at this time
                                            // instead of dropping the time.
                                            if (param.Value == null || param.Value.Data == null)
                                            {
                                                seriesViewModel.DataSeries.Append(dateTimeNow, double.NaN);
                                            }
                                            else
                                            {
                                                var data = param.Value.Data;
                                                // The value is parsed from its text with the current
                                                // culture. For example, "12.5" is plotted as 12.5,
                                                // but "abc" fails to parse and is plotted as a NaN
                                                // gap.
                                                var isParsable = double.TryParse(data.ToString(), out double paramVal);

                                                if (_firstTick)
                                                {
                                                    seriesViewModel.DataSeries.Clear();
                                                    _firstTick = false;
                                                }

                                                if (!isParsable)
                                                {
                                                    seriesViewModel.DataSeries.Append(dateTimeNow, double.NaN);
                                                }
                                                else
                                                {
                                                    seriesViewModel.DataSeries.Append(dateTimeNow, paramVal);
                                                }
                                            }

                                            // A point was just appended, so Count is at least 1
                                            // and this picks the newest point.
                                            index = seriesViewModel.DataSeries.XValues.Count > 0 ? seriesViewModel.DataSeries.XValues.Count - 1 : 0;

                                            // The axis moves only when the newest timestamp is
                                            // beyond Max. Each call moves it one step, so a point
                                            // far past Max takes several ticks to come into view.
                                            if (seriesViewModel.DataSeries.XValues[index] > HorizontalAxis.Max)
                                            {
                                                Update();
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and swallowed, so one bad tick does not stop later
                // ticks.
                Logger.Log(new LogEntry(string.Format("Error on OnTick = {0}", ex.ToString()), System.Diagnostics.TraceEventType.Error));
            }
            finally
            {
                // IsRefreshAction is reset whether the tick succeeds or fails, so one refresh
                // request lets only one tick through outside the normal states.
                IsRefreshAction = false;
            }
        }

        /// <summary>
        /// Update the data points with the new time
        /// </summary>
        private void Update()
        {
            // The step is a tenth of Length, added as milliseconds. For example, with Length 60000
            // the step is 6000, so an axis from 10:00:00 to 10:01:00 becomes 10:00:06 to 10:01:06
            // and the window width stays the same.
            var diff = Length / 10;
            HorizontalAxis.Min = HorizontalAxis.Min.AddMilliseconds(diff);
            HorizontalAxis.Max = HorizontalAxis.Max.AddMilliseconds(diff);
            UpdateVisibleRange();
        }

        /// <summary>
        /// Update the visible range
        /// </summary>
        protected override void UpdateVisibleRange()
        {
            // This copies the axis bounds into the bound visible range so the view scrolls
            // together with HorizontalAxis.
            XVisibleRange = new DateRange(HorizontalAxis.Min, HorizontalAxis.Max);
        }
    }
}
