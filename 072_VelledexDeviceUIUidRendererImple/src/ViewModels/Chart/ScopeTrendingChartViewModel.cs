/*
 * Scrolls the chart's time axis like an oscilloscope. Each timer tick appends one time-stamped
 * point to every matching parameter series, and once a series' last point has passed the axis
 * maximum, the window jumps forward by Length milliseconds. OnTick branches on State, and only
 * Running, or Refreshing with IsRefreshAction set, reaches OnTickAddDataPoints. The first such
 * tick also starts an initial data read without waiting for it. Both methods clear IsRefreshAction
 * when they finish, and disposal starts an unsubscribe on a background task before base disposal.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using SciChart.Data.Model;
using Velledex.DeviceUI.UidRenderer.Common.Helpers;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Chart
{
    public partial class ScopeTrendingChartViewModel : TrendingChartViewModel
    {
        /// <summary>
        /// Makes Dispose run the unsubscribe and base disposal only once.
        /// </summary>
        private bool _isDisposed;
        public ScopeTrendingChartViewModel(IActionNotificationService hostActionNotificationService, IUidBase uid, ILogger logger, IEventAggregator eventAggregator,
            ILimitsResolver limitsResolver, IUiPropertiesProvider uiPropertiesProvider)
            : base(hostActionNotificationService, uid, logger, eventAggregator, limitsResolver, uiPropertiesProvider)
        {
        }

        /// <summary>
        /// Zoom and pan start switched off here; the first tick that adds points switches mouse
        /// zoom back on.
        /// </summary>
        public ScopeTrendingChartViewModel(IActionNotificationService hostActionNotificationService, IUidBase uid, Velledex.CCS.Client.Interfaces.IUidChartContent uidChartContent, ILogger logger, IEventAggregator eventAggregator,
            ILimitsResolver limitsResolver, IUiPropertiesProvider uiPropertiesProvider)
            : base(hostActionNotificationService, uid, uidChartContent, logger, eventAggregator, limitsResolver, uiPropertiesProvider)
        {
            EnableMouseZoomEvents = false;
            EnablePanEvents = false;
            ZoomXyDirection = false;
        }

        /// <summary>
        /// This is an async void timer handler, so every exception is caught and logged here
        /// because none could reach the caller.
        /// </summary>
        protected override async void OnTick(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                switch (State)
                {
                    case ItemState.Initializing:
                        break;
                    // A Refreshing tick adds points only when a refresh was requested; otherwise
                    // it does nothing except clear the flag in finally.
                    case ItemState.Refreshing:
                        if (!IsRefreshAction)
                        {
                            break;
                        }

                        goto case ItemState.Running;

                    case ItemState.Ready:
                        break;
                    case ItemState.Error:
                        // Returning still runs finally, so IsRefreshAction is reset even in Error.
                        return;
                    case ItemState.Running:
                        OnTickAddDataPoints();
#pragma warning disable 4014
                        // Start ReadParameterValues on first TimeSpan or with start dateTime
                        // Do not wait for ReadParameterValues to finish
                        if (!IsInitRefreshDone)
                        {
                            // The flag is set before the reads start, so later ticks never start a
                            // second initial read.
                            IsInitRefreshDone = true;
                            // This overrides the true set by OnTickAddDataPoints: mouse zoom stays
                            // on only when TimeSpan equals TimeUnits.TimeSpan.
                            EnableMouseZoomEvents = TimeUnits.TimeSpan.Equals(TimeSpan);
                            if (StartDateTime.HasValue)
                            {
                                // The read covers StartDateTime to StartDateTime plus TimeSpan and
                                // is not awaited; the break skips RefreshData.
                                ReadParameterValuesOverInterval(StartDateTime.Value, StartDateTime.Value.Add(TimeSpan));

                                break;
                            }

                            RefreshData();
                        }

                        break;
                    case ItemState.Terminating:
                        // The unsubscribe is not awaited and runs again on every tick that finds
                        // the state still Terminating.
                        UnsubscribeAsync();
                        break;
                    case ItemState.Inactive:
                        break;
                    case ItemState.Terminated:
                        break;
                    default:
                        // An unknown state throws, and the catch below logs it.
                        throw new ArgumentOutOfRangeException();
                }
#pragma warning restore 4014
            }
            catch (Exception exc)
            {

                Logger.Log(new CCS.Common.Logging.Interfaces.LogEntry(string.Format("Error on OnTick = {0}", exc.ToString()), TraceEventType.Error));
            }
            finally
            {
                IsRefreshAction = false;
            }
        }

        protected override void OnTickAddDataPoints()
        {
            ISeriesViewModel series = null;
            try
            {
                // The method runs in Running or Terminated, or in any state while IsRefreshAction
                // is set.
                if (State != ItemState.Running && State != ItemState.Terminated && !IsRefreshAction)
                {
                    return;
                }

                EnableMouseZoomEvents = true;
                series = new SeriesViewModel();
                // The source list lock is taken first and the tick lock is nested inside it.
                lock (ReadOnlySourceListLock)
                {
                    if (SourceList != null && SourceList.Count > 0)
                    {
                        lock (ReadOnlyTickLock)
                        {
                            // ToList iterates a snapshot, so the source list can change without
                            // breaking this loop.
                            foreach (var sourceViewModel in SourceList.ToList())
                            {
                                if (sourceViewModel.IsInitAborted ||
                                    sourceViewModel.IsRefreshAborted || sourceViewModel.Parameters == null || sourceViewModel.Parameters.Count <= 0)
                                {
                                    continue;
                                }

                                foreach (var parameter in sourceViewModel.Parameters.ToList())
                                {
                                    if (SeriesCollection != null && SeriesCollection.Count > 0)
                                    {
                                        // The series is matched by the name GetSeriesName builds;
                                        // with no match it is null and the parameter is skipped.
                                        series = SeriesCollection.FirstOrDefault(x => x.SourceName.Equals(GetSeriesName(sourceViewModel, parameter)));
                                    }

                                    if (series == null)
                                    {
                                        continue;
                                    }

                                    DateTime currentTime = DateTime.Now;
                                    if (!sourceViewModel.IsData())
                                    {
                                        // A source with no data gets a NaN in DataSeriesLimit, not
                                        // in DataSeries.
                                        series.DataSeriesLimit.Append(currentTime, double.NaN);
                                        continue;
                                    }

                                    // The last X value is read before this tick's append; an empty
                                    // series yields DateTime.MinValue, which never passes Max.
                                    int index = series.DataSeries.XValues.Count > 0 ? series.DataSeries.XValues.Count - 1 : 0;

                                    var dateTime = series.DataSeries.XValues.Count > 0 ? series.DataSeries.XValues[index] : DateTime.MinValue;
                                    if (parameter.Value?.Data != null)
                                    {
                                        // The value is parsed from its string form; anything
                                        // non-numeric is stored as NaN so the line shows a gap.
                                        if (double.TryParse(parameter.Value.Data.ToString(), out var val))
                                        {
                                            series.DataSeries.Append(currentTime, val);
                                        }
                                        else
                                        {
                                            series.DataSeries.Append(currentTime, double.NaN);
                                        }
                                    }
                                    else
                                    {
                                        series.DataSeries.Append(currentTime, double.NaN);
                                    }

                                    // The check uses the previous point. Example: Max is 12:00:10,
                                    // Length is 10000 and the previous point is 12:00:11, so the
                                    // window becomes 12:00:10 to 12:00:20.
                                    if (dateTime <= HorizontalAxis.Max)
                                        continue;
                                    UpdateData();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Logger.Log(new CCS.Common.Logging.Interfaces.LogEntry(string.Format("Error on OnTick = {0}", exc.ToString()), TraceEventType.Error));
            }
            finally
            {
                // This also resets the refresh flag, which OnTick's finally clears again
                // afterwards.
                IsRefreshAction = false;
            }
        }

        private void UpdateData()
        {
            // The window moves a whole page at a time, and the old maximum becomes the new
            // minimum.
            HorizontalAxis.Min = HorizontalAxis.Max;
            HorizontalAxis.Max = HorizontalAxis.Max.AddMilliseconds(Length);
            UpdateVisibleRange();
        }

        protected override void UpdateVisibleRange()
        {
            // The shifted axis bounds are pushed to the chart as its visible X range.
            XVisibleRange = new SciChart.Data.Model.DateRange(HorizontalAxis.Min, HorizontalAxis.Max);
        }

        protected override void Dispose(bool disposing)
        {
            if (_isDisposed)
            {
                return;
            }

            if (disposing)
            {
                // The unsubscribe runs on the thread pool, and Dispose does not wait for it to
                // finish.
                Task.Run(async () => await UnsubscribeAsync()).ConfigureAwait(false);
            }

            _isDisposed = true;

            base.Dispose(disposing);
        }
    }
}
