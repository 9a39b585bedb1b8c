using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using SciChart.Charting.Model.DataSeries;
using SciChart.Data.Model;
using DateTime = System.DateTime;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Chart
{
    using Common.ViewModels;
    using Utilities.Common.Interfaces;
    using Interfaces;
    /// <summary>
    /// This is the View Model for a "sweep" chart. Sweep charts are a modification to a typical trending chart.
    /// Data "sweeps" from beginning to end on the chart, and overwrites data from prior to the previous sweep.
    /// </summary>
    public class SweepTrendingChartViewModel : TrendingChartViewModel
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="hostActionNotificationService">
        /// Reference to the host's action notification service (should be set to the ActionNotificationService instance from the UI container)
        /// </param>
        /// <param name="uid">UID Base about which this view model was created</param>
        /// <param name="logger">Reference to the logger that should be used by this view model</param>
        /// <param name="eventAggregator">EventAggregator instance for marshalling events on the UI thread</param>
        /// <param name="limitsResolver">Reference to the UID Limits Resolver</param>
        /// <param name="uiPropertiesProvider">Reference to the UI Properties Provider</param>
        public SweepTrendingChartViewModel(IActionNotificationService hostActionNotificationService, IUidBase uid, ILogger logger, IEventAggregator eventAggregator, ILimitsResolver limitsResolver, IUiPropertiesProvider uiPropertiesProvider) : base(hostActionNotificationService, uid, logger, eventAggregator, limitsResolver, uiPropertiesProvider)
        {
        }

        /// <summary>
        /// Constructor for user content charts
        /// </summary>
        /// <param name="hostActionNotificationService">
        /// Reference to the host's action notification service (should be set to the ActionNotificationService instance from the UI container)
        /// </param>
        /// <param name="uid">UID Base about which this view model was created</param>
        /// <param name="uidChartContent">UID chart content for an T specific chart</param>
        /// <param name="logger">Reference to the logger that should be used by this view model</param>
        /// <param name="eventAggregator">EventAggregator instance for marshalling events on the UI thread</param>
        /// <param name="limitsResolver">Reference to the UID Limits Resolver</param>
        /// <param name="uiPropertiesProvider">Reference to the UI Properties Provider</param>
        public SweepTrendingChartViewModel(IActionNotificationService hostActionNotificationService, IUidBase uid, IUidChartContent uidChartContent, ILogger logger, IEventAggregator eventAggregator, ILimitsResolver limitsResolver, IUiPropertiesProvider uiPropertiesProvider) : base(hostActionNotificationService, uid, uidChartContent, logger, eventAggregator, limitsResolver, uiPropertiesProvider)
        {
            EnableMouseZoomEvents = false;
            EnablePanEvents = false;
            ZoomXyDirection = false;
        }

        /// <summary>
        /// This method replaces the typical OnTickAddDataPoints method in base classes. Updates the chart data and
        /// handles the "sweep" behavior.
        /// </summary>
        protected override void OnTickAddDataPoints()
        {
            ISeriesViewModel series = default;
            DateTime now;
            double check;
            try
            {
                // Ticks are ignored unless the chart is Ready or Active, or a refresh was
                // requested. The finally block clears IsRefreshAction in every case, so a refresh
                // covers exactly one tick.
                if ((State != ItemState.Ready) && (State != ItemState.Active) && !IsRefreshAction)
                {
                    return;
                }

                // Mouse zoom is turned off in the user content constructor and turned back on here
                // at the first tick that passes the state check.
                EnableMouseZoomEvents = true;
                // If the series collection is empty, this instance stands in and gets appended to.
                // It is never added to the collection.
                series = new SeriesViewModel();
                var sourceListLock = ReadOnlySourceListLock;
                var lockTaken = false;
                try
                {
                    Monitor.Enter(sourceListLock, ref lockTaken);
                    if ((SourceList != null) && (SourceList.Count > 0))
                    {
                        var tickLock = ReadOnlyTickLock;
                        var tickLockTaken = false;
                        try
                        {
                            Monitor.Enter(tickLock, ref tickLockTaken);
                            // Both lists are copied with ToList so changes from other threads
                            // cannot break the enumeration. The source list lock is always taken
                            // before the tick lock, and the locks are released in reverse order.
                            foreach (var source in SourceList.ToList())
                            {
                                if ((((source.Parameters != null) && (source.Parameters.Count > 0)) &&
                                     !source.IsInitAborted) && !source.IsRefreshAborted)
                                {
                                    foreach (var attribute in source.Parameters.ToList())
                                    {
                                        if ((SeriesCollection != null) && (SeriesCollection.Count > 0))
                                        {
                                            // Matching uses GetSeriesName, so a source and
                                            // attribute pair without a series of that name is
                                            // skipped. If no series collection exists, the
                                            // placeholder created above is used.
                                            series = SeriesCollection.FirstOrDefault(s =>
                                                s.SourceName.Equals(GetSeriesName(source, attribute)));
                                        }

                                        if (series == null)
                                        {
                                            continue;
                                        }

                                        now = DateTime.Now;
                                        if (!source.IsData())
                                        {
                                            // When the source has no usable data, only the limit
                                            // series gets a gap. The data and sweep series get no
                                            // point this tick, and the trimming checks below are
                                            // skipped.
                                            series.DataSeriesLimit.Append(now, double.NaN);
                                            continue;
                                        }

                                        if ((attribute.Value != null) && (attribute.Value.Data != null))
                                        {
                                            if (double.TryParse(attribute.Value.Data.ToString(), out check))
                                            {
                                                series.DataSeries.Append(now, check);
                                                series.DataSeriesSweep.Append(now, check);
                                                LatestXTime = now;
                                                LatestXTimeSweep = now;
                                            }
                                            else
                                            {
                                                // An unparsable or missing value is appended as NaN
                                                // so the line shows a gap at this time. The data and
                                                // sweep series stay the same length, which the
                                                // paired RemoveAt calls below rely on.
                                                series.DataSeries.Append(now, double.NaN);
                                                series.DataSeriesSweep.Append(now, double.NaN);
                                            }
                                        }
                                        else
                                        {
                                            series.DataSeries.Append(now, double.NaN);
                                            series.DataSeriesSweep.Append(now, double.NaN);
                                        }

                                        // Only readings that parsed to a number advance
                                        // LatestXTimeSweep, so gaps alone never trigger a sweep.
                                        // This runs once per parameter, but after the first sweep
                                        // the axis maximum has moved one chart length ahead, so
                                        // later series in the same tick do not sweep again unless
                                        // a reading falls past the new maximum.
                                        if (LatestXTimeSweep > HorizontalAxis.Max)
                                        {
                                            StartRemovePoints = true;
                                            // The two X axes take turns: each sweep flips which
                                            // one is shown, and UpdateVisibleRange only refreshes
                                            // the range of the axes that are visible after the
                                            // flip.
                                            XPrimaryVisibility = !XPrimaryVisibility;
                                            XSweepVisibility = !XSweepVisibility;
                                            IsSweepVisible = true;
                                            IsAnnotationVisible = true;
                                            IsSweepAnnotationVisible = true;
                                            SeriesSweep();
                                        }

                                        // Trimming starts at a sweep and continues, one point per
                                        // series per tick, until the oldest point of the primary
                                        // series lies after the new axis minimum. The new sweep
                                        // then overwrites the old one point by point instead of
                                        // clearing the chart at once.
                                        if (((IDataSeries<DateTime, double>)series.DataSeries).XValues[0] > HorizontalAxis.Min)
                                        {
                                            StartRemovePoints = false;
                                        }

                                        if (StartRemovePoints)
                                        {
                                            ((IDataSeries<DateTime, double>)series.DataSeries).RemoveAt(0);
                                            ((IDataSeries<DateTime, double>)series.DataSeriesSweep).RemoveAt(0);
                                        }
                                    }
                                }
                            }
                        }
                        finally
                        {
                            if (tickLockTaken)
                            {
                                Monitor.Exit(tickLock);
                            }
                        }
                    }
                }
                finally
                {
                    if (lockTaken)
                    {
                        Monitor.Exit(sourceListLock);
                    }
                }
            }
            catch (Exception exception)
            {
                // Any failure during the tick is logged and swallowed so the timer keeps running.
                // Locks already taken are released by the inner finally blocks.
                Logger.Log(new LogEntry(string.Format("Error on OnTick = {0}", exception.ToString()),
                    TraceEventType.Error));
            }
            finally
            {
                IsRefreshAction = false;
            }
        }

        #region Sweep method

        /// <summary>
        /// Performs the "sweep" functionality. When the end of the chart is reached, the horizontal axis range is
        /// moved forward by one chart length so drawing starts again at the beginning of the chart.
        /// </summary>
        private void SeriesSweep()
        {
            (HorizontalAxis as DateRange).Min = (HorizontalAxis as DateRange).Max;
            // The new window begins where the old one ended and lasts Length milliseconds. For
            // example, with a maximum of 10:00:00 and a Length of 60000, the new range is 10:00:00
            // to 10:01:00.
            var max = HorizontalAxis.Max;
            HorizontalAxis.Max = max.AddMilliseconds(Length);
            UpdateVisibleRange();
        }

        #endregion

        #region UpdateVisibleRange

        /// <summary>
        /// This method sets the minimum and maximum values of the chart axes.
        /// This needs to be set whenever axes are set initially, and whenever we "sweep" from the end to the beginning
        /// of the chart.
        /// </summary>
        protected override void UpdateVisibleRange()
        {
            // Each range is replaced with a new DateRange instead of being edited in place, so the
            // bound axis sees a changed value.
            if (XPrimaryVisibility)
            {
                XVisibleRange = new DateRange((HorizontalAxis as DateRange).Min, (HorizontalAxis as DateRange).Max);
            }

            if (XSweepVisibility)
            {
                XSweepVisibleRange = new DateRange((HorizontalAxis as DateRange).Min, (HorizontalAxis as DateRange).Max);
            }
        }

        #endregion
    }
}
