namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using System.Timers;
    using System.Windows.Input;
    using Velledex.CCS.Client.Interfaces;
    using Velledex.CCS.Common.Async;
    using Velledex.CCS.Common.Data;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.CCS.Common.Status;
    using Velledex.CCS.Common.Subscription.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
    using Velledex.DeviceUI.UidRenderer.Interfaces;
    using Velledex.Utilities.Common.Interfaces;
    using SciChart.Data.Model;

    /// <summary>
    /// TrendingChartViewModel class.
    /// </summary>
    /// <seealso cref="Velledex.DeviceUI.UidRenderer.Common.ViewModels.ChartViewModel" />
    public abstract class TrendingChartViewModel : ChartViewModel
    {
        /// <summary>
        /// The clear series command.
        /// </summary>
        private ICommand cleardatacommand;

        /// <summary>
        /// The x visible range.
        /// </summary>
        private DateRange xVisibleRange;

        /// <summary>
        /// The x sweep visible range.
        /// </summary>
        private DateRange xSweepVisibleRange;

        /// <summary>
        /// The enable mouse zoom events.
        /// </summary>
        private bool enableMouseZoomEvents;

        /// <summary>
        /// The enable pan events.
        /// </summary>
        private bool enablePanEvents;

        /// <summary>
        /// The zoom xy direction.
        /// </summary>
        private bool zoomXyDirection;

        /// <summary>
        /// The is series visible.
        /// </summary>
        private bool isSeriesVisible;

        /// <summary>
        /// The is sweep visible.
        /// </summary>
        private bool isSweepVisible;

        /// <summary>
        /// The horizontal axis.
        /// </summary>
        private DateRange horizontalAxis;

        /// <summary>
        /// The series collection.
        /// </summary>
        private ObservableCollection<ISeriesViewModel> seriesCollection;

        /// <summary>
        /// The x primary visibility.
        /// </summary>
        private bool xPrimaryVisibility;

        /// <summary>
        /// The x sweep visibility.
        /// </summary>
        private bool xSweepVisibility;

        /// <summary>
        /// The is annotation visible.
        /// </summary>
        private bool isAnnotationVisible;

        /// <summary>
        /// The is sweep annotation visible.
        /// </summary>
        private bool isSweepAnnotationVisible;

        /// <summary>
        /// The latest x time.
        /// </summary>
        private DateTime latestXTime;

        /// <summary>
        /// The latest x time sweep.
        /// </summary>
        private DateTime latestXTimeSweep;

        /// <summary>
        /// The TrendingTickMarks
        /// </summary>
        private int trendingTickMarks;

        /// <summary>
        /// Gets or sets the TimeLaunched
        /// </summary>
        private DateTime timeLaunched;

        /// <summary>
        /// ReadOnlySourceListLock guards SeriesCollection and SourceList against concurrent
        /// rebuild, clear and disposal. ReadOnlyTickLock serializes stopping the timer against tick
        /// handling.
        /// </summary>
        protected readonly object ReadOnlySourceListLock = new object();
        protected readonly object ReadOnlyTickLock = new object();
        protected bool StartRemovePoints = false;

        /// <summary>
        /// Dispose transient bool
        /// </summary>
        private bool timerDisposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="TrendingChartViewModel"/> class.
        /// </summary>
        /// <param name="hostActionNotificationService">The host action notification service.</param>
        /// <param name="uid">The uid.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="eventAggregator">The event aggregator.</param>
        /// <param name="limitsResolver">The limits resolver.</param>
        /// <param name="uiPropertiesProvider">The ui properties provider.</param>
        protected TrendingChartViewModel(IActionNotificationService hostActionNotificationService, IUidBase uid, ILogger logger, IEventAggregator eventAggregator, ILimitsResolver limitsResolver, IUiPropertiesProvider uiPropertiesProvider)
            : base(hostActionNotificationService, uid, logger, eventAggregator, limitsResolver, uiPropertiesProvider)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TrendingChartViewModel"/> class.
        /// </summary>
        /// <param name="hostActionNotificationService">The host action notification service.</param>
        /// <param name="uid">The uid.</param>
        /// <param name="uidChartContent">Content of the uid chart.</param>
        /// <param name="logger">The logger.</param>
        /// <param name="eventAggregator">The event aggregator.</param>
        /// <param name="limitsResolver">The limits resolver.</param>
        /// <param name="uiPropertiesProvider">The ui properties provider.</param>
        protected TrendingChartViewModel(IActionNotificationService hostActionNotificationService, IUidBase uid, IUidChartContent uidChartContent, Velledex.CCS.Common.Logging.Interfaces.ILogger logger, IEventAggregator eventAggregator, ILimitsResolver limitsResolver, IUiPropertiesProvider uiPropertiesProvider)
            : base(hostActionNotificationService, uid, uidChartContent, logger, eventAggregator, limitsResolver, uiPropertiesProvider)
        {
            // A new chart starts with the primary series and axis shown, and the sweep series,
            // sweep axis and annotations hidden.
            this.SeriesCollection = new ObservableCollection<ISeriesViewModel>();
            this.IsSeriesVisible = true;
            this.IsSweepVisible = false;
            this.XPrimaryVisibility = true;
            this.XSweepVisibility = false;
            this.IsAnnotationVisible = false;
            this.IsSweepAnnotationVisible = false;
            this._isInitActionExecuted = false;
            this.TimerDisposed = false;
        }

        /// <summary>
        /// Gets or sets the clear series command.
        /// </summary>
        /// <value>The clear series command.</value>
        public ICommand ClearSeriesCommand
        {
            get
            {
                return this.cleardatacommand;
            }

            protected set
            {
                this.cleardatacommand = value;
            }
        }

        /// <summary>
        /// Gets or sets the visible range of the chart.
        /// </summary>
        /// <value>The visible range of the chart.</value>
        public DateRange XVisibleRange
        {
            get
            {
                return this.xVisibleRange;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref this.xVisibleRange, value);
            }
        }

        /// <summary>
        /// Gets or sets the x sweep visible range.
        /// </summary>
        /// <value>The x sweep visible range.</value>
        public DateRange XSweepVisibleRange
        {
            get
            {
                return this.xSweepVisibleRange;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref this.xSweepVisibleRange, value);
            }
        }

        /// <summary>
        /// Gets enable mouse zoom events.
        /// </summary>
        /// <value>enable mouse zoom events.</value>
        public bool EnableMouseZoomEvents
        {
            get
            {
                return this.enableMouseZoomEvents;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref this.enableMouseZoomEvents, value);
            }
        }

        /// <summary>
        /// Gets or sets the enable pan events.
        /// </summary>
        /// <value>The enable pan events.</value>
        public bool EnablePanEvents
        {
            get
            {
                return this.enablePanEvents;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref this.enablePanEvents, value);
            }
        }

        /// <summary>
        /// Gets or sets the zoom xy direction.
        /// </summary>
        /// <value>The zoom xy direction.</value>
        public bool ZoomXyDirection
        {
            get
            {
                return this.zoomXyDirection;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref this.zoomXyDirection, value);
            }
        }

        /// <summary>
        /// Gets or sets if the series is being displayed.
        /// </summary>
        /// <value>The is series visible.</value>
        public bool IsSeriesVisible
        {
            get
            {
                return this.isSeriesVisible;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref this.isSeriesVisible, value);
            }
        }

        /// <summary>
        /// Gets or sets if the sweep series is being displayed.
        /// </summary>
        /// <value>The is sweep visible.</value>
        public bool IsSweepVisible
        {
            get
            {
                return this.isSweepVisible;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref this.isSweepVisible, value);
            }
        }

        /// <summary>
        /// Gets or sets the horizontal axis.
        /// </summary>
        /// <value>The horizontal axis.</value>
        public DateRange HorizontalAxis
        {
            get
            {
                return this.horizontalAxis;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref this.horizontalAxis, value);
            }
        }

        /// <summary>
        /// Gets or sets the series collection.
        /// </summary>
        /// <value>The series collection.</value>
        public ObservableCollection<ISeriesViewModel> SeriesCollection
        {
            get
            {
                return this.seriesCollection;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref this.seriesCollection, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [x primary visibility].
        /// </summary>
        /// <value><c>true</c> if [x primary visibility]; otherwise, <c>false</c>.</value>
        public bool XPrimaryVisibility
        {
            get
            {
                return this.xPrimaryVisibility;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref this.xPrimaryVisibility, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [x sweep visibility].
        /// </summary>
        /// <value><c>true</c> if [x sweep visibility]; otherwise, <c>false</c>.</value>
        public bool XSweepVisibility
        {
            get
            {
                return this.xSweepVisibility;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref this.xSweepVisibility, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is annotation visible.
        /// </summary>
        /// <value><c>true</c> if this instance is annotation visible; otherwise, <c>false</c>.</value>
        public bool IsAnnotationVisible
        {
            get
            {
                return this.isAnnotationVisible;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref this.isAnnotationVisible, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is sweep annotation visible.
        /// </summary>
        /// <value><c>true</c> if this instance is sweep annotation visible; otherwise, <c>false</c>.</value>
        public bool IsSweepAnnotationVisible
        {
            get
            {
                return this.isSweepAnnotationVisible;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref this.isSweepAnnotationVisible, value);
            }
        }

        /// <summary>
        /// Gets or sets the latest x time.
        /// </summary>
        /// <value>The latest x time.</value>
        public DateTime LatestXTime
        {
            get
            {
                return this.latestXTime;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref this.latestXTime, value);
            }
        }

        /// <summary>
        /// Gets or sets the latest x time sweep.
        /// </summary>
        /// <value>The latest x time sweep.</value>
        public DateTime LatestXTimeSweep
        {
            get
            {
                return this.latestXTimeSweep;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref this.latestXTimeSweep, value);
            }
        }

        /// <summary>
        /// Gets or sets the TrendingTickMarks
        /// </summary>
        public int TrendingTickMarks
        {
            get
            {
                return this.trendingTickMarks;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref this.trendingTickMarks, value);
            }
        }

        /// <summary>
        /// Gets or sets the TimeLaunched
        /// </summary>
        public DateTime TimeLaunched
        {
            get
            {
                return this.timeLaunched;
            }

            set
            {
                this.timeLaunched = value;
            }
        }

        /// <summary>
        /// The values are the number of major tick marks assigned to TrendingTickMarks by chart
        /// height.
        /// </summary>
        protected enum MajorDeltaByChartSize
        {
            SmallChartTickMark = 2,
            MediumChartTickMark = 4,
            DefaultTickMarks = 10
        }

        /// <summary>
        /// Updates the visible range of the chart.
        /// </summary>
        protected abstract void UpdateVisibleRange();

        /// <summary>
        /// Clears the data of every series and processes the source list again.
        /// </summary>
        private void ClearSeries()
        {
            // This runs on the clear command. The data is wiped, but the series are rebuilt from
            // the original source list rather than left empty.
            Logger.Log(new ChartLogEntry($"ClearSeriesCommand - Clear Data Series Command invoked", TraceEventType.Information));

            try
            {
                // lock discrete event actions on ReadOnlySourceCollection
                // Possible conflict with ProcessSourceListAsync
                lock (this.ReadOnlySourceListLock)
                {
                    if (this.SeriesCollection != null)
                    {
                        // With no series there is nothing to clear, so the timer is left running
                        // and no rebuild happens.
                        if (this.SeriesCollection.Count > 0)
                        {
                            // The timer stops before the data is cleared, so no tick appends
                            // points during the clear. ProcessSourceListAsync restarts it.
                            this.StopTimer();

                            // ToList iterates over a snapshot, because the rebuild below replaces
                            // the collection.
                            foreach (var series in this.SeriesCollection.ToList())
                            {
                                if (series.DataSeries.HasValues)
                                {
                                    series.DataSeries.Clear();
                                }
                            }

                            // This rebuild creates new SeriesViewModel instances and a fresh time
                            // axis, so the cleared series objects are then discarded.
                            this.ProcessSourceListAsync();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(new ChartLogEntry($"Error on ClearSeriesCommand = {ex}", TraceEventType.Error));
            }
        }

        /// <summary>
        /// Rebuilds every series from InitialSourceList, anchored to the current time. The axis
        /// runs from TimeLaunched to TimeLaunched plus Length milliseconds. For example, with a
        /// Length of 60000 the axis spans one minute from launch. The method runs synchronously and
        /// always returns a completed task.
        /// </summary>
        protected override Task ProcessSourceListAsync()
        {
            this.AssignTrendingTickMarks();
            // Builds the range in a local so that HorizontalAxis raises a change only once,
            // after both Min and Max are set.
            var newHorizontalAxis = new DateRange();

            this.TimeLaunched = DateTime.Now;
            newHorizontalAxis.Min = this.TimeLaunched;
            newHorizontalAxis.Max = this.TimeLaunched.AddMilliseconds(this.Length);

            this.HorizontalAxis = newHorizontalAxis;
            // UpdateVisibleRange runs after HorizontalAxis is assigned, so derived classes can
            // read the new range.
            this.UpdateVisibleRange();

            try
            {
                // The collection is built in a local without notification. It is
                // published to the bound property only under the lock further down, so the view
                // never sees a half-built list.
                var newSeriesCollection = new ObservableCollection<ISeriesViewModel>();

                // Add Production data into DataSeries
                foreach (var source in this.InitialSourceList.ToList())
                {
                    // Each source takes one timestamp, so every parameter of that source starts at
                    // the same x value.
                    var latestXTime = DateTime.Now;

                    // Data sources produce the plotted series. Every other source is treated as a
                    // limit and fills DataSeriesLimit instead.
                    if (source.IsData())
                    {
                        UidRendererServiceLocator.Instance.Logger.Log(new ChartLogEntry(
                                $"TrendingChartViewModel: ProcessSourceListAsync {source.Label ?? string.Empty}",
                                TraceEventType.Information));

                        foreach (var parameter in source.Parameters.ToList())
                        {
                            SeriesViewModel series = new SeriesViewModel();
                            series.SourceName = this.GetSeriesName(source, parameter);

                            // The value is assumed to be an IAttributeViewModel whose Data
                            // converts to double. Any other type throws, and the catch below puts
                            // the chart into a communication error state.
                            if (parameter.Value != null)
                            {
                                series.DataSeries.Append(
                                    latestXTime,
                                    Convert.ToDouble(parameter.Value.Data));

                                // Only line charts seed the sweep series with the first point.
                                if (this.ChartType == ChartTypeEnum.Line)
                                {
                                    series.DataSeriesSweep.Append(
                                        latestXTime,
                                        Convert.ToDouble(parameter.Value.Data));
                                }
                            }
                            else
                            {
                                // A NaN first point keeps the series in the collection, so series
                                // positions still line up with the parameters.
                                series.DataSeries.Append(latestXTime, double.NaN);
                            }

                            newSeriesCollection.Add(series);
                        }
                    }
                    else
                    {
                        // A limit parameter with a null value still gets a series, just an empty
                        // one.
                        foreach (var parameter in source.Parameters.ToList())
                        {
                            SeriesViewModel series = new SeriesViewModel();
                            series.SourceName = this.GetSeriesName(source, parameter);

                            if (parameter.Value != null)
                            {
                                series.DataSeriesLimit.Append(
                                    latestXTime,
                                    Convert.ToDouble(parameter.Value.Data));
                            }

                            newSeriesCollection.Add(series);
                        }
                    }
                }

                // The swap and SourceList update happen under the same lock as ClearSeries, so a
                // clear cannot run between publishing the series and recording the sources they
                // came from.
                lock (this.ReadOnlySourceListLock)
                {
                    this.SeriesCollection = newSeriesCollection;
                    this.SourceList = this.PostProcessSourceList(this.InitialSourceList);
                }

                Logger.Log(new ChartLogEntry(
                        $"InvokeRefresh - Start Timer every {this.CycleTime} miliseconds..",
                        new List<string>() { "ChartCycleRefresh" },
                        TraceEventType.Information));

                // The timer starts only after a successful build. If an exception occurs, the
                // timer stays stopped and the error state is set instead.
                this.StartTimer();
            }
            catch (Exception ex)
            {
                Logger.Log(new ChartLogEntry(
                    string.Format(
                        "Error on Trending Chart Series Initialization = {0}",
                        ex.ToString()),
                    TraceEventType.Error));

                // Any initialization failure here is reported as a communication error.
                this.SetErrorState(ErrorState.ErrorReading, true);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Does nothing here. Derived classes override it to append points on each timer cycle.
        /// </summary>
        protected override void OnTick(object sender, ElapsedEventArgs e)
        {
        }

        /// <summary>
        /// Assigns the trending tick marks.
        /// </summary>
        private void AssignTrendingTickMarks()
        {
            try
            {
                // Small charts get fewer major ticks to avoid crowding. Sizes not listed here fall
                // back to 10.
                switch (this.ChartHeightEnum)
                {
                    case HeightAndWidthEnum.XSmall:
                    case HeightAndWidthEnum.Small:
                        this.TrendingTickMarks = (int)MajorDeltaByChartSize.SmallChartTickMark;
                        break;
                    case HeightAndWidthEnum.Medium:
                    case HeightAndWidthEnum.Large:
                    case HeightAndWidthEnum.XLarge:
                        this.TrendingTickMarks = (int)MajorDeltaByChartSize.MediumChartTickMark;
                        break;
                    default:
                        this.TrendingTickMarks = (int)MajorDeltaByChartSize.DefaultTickMarks;
                        break;
                }
            }
            catch (Exception ex)
            {
                ChartLogEntry logEntry = new ChartLogEntry("Error on TrendingChartViewModel AssignTrendingTickMarks(...)", TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", ex);
                this.Logger.Log(logEntry);
            }
        }

        public override async System.Threading.Tasks.Task InvokeExitActionsAsync()
        {
            // The timer stops before the base exit actions run, so no tick fires while the chart
            // is torn down.
            this.StopTimer();

            await base.InvokeExitActionsAsync();
        }

        /// <summary>
        /// The timerDisposed flag makes repeat calls to Dispose no-ops. The managed cleanup is
        /// started on a background task and not awaited, so Dispose returns before unsubscribing
        /// and series disposal finish.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (this.timerDisposed)
            {
                return;
            }

            if (disposing)
            {
                Task.Run(() => this.DisposeTimer()).ConfigureAwait(false);
            }

            // The flag is set right away rather than when the background task ends, so a second
            // Dispose call cannot start a second cleanup.
            this.timerDisposed = true;

            // Call parent class Dispose(disposing) to clean up base class
            base.Dispose(disposing);
        }

        /// <summary>
        /// Unsubscribes, stops the timer and disposes the series.
        /// </summary>
        /// <returns>the task of disposing the timer.</returns>
        private async Task DisposeTimer()
        {
            // Unsubscribing comes first, so no new data arrives while the timer and series are
            // torn down.
            await this.UnsubscribeAsync();

            // The stop happens under the tick lock, so a tick already in progress finishes before
            // TimerDisposed is set.
            lock (this.ReadOnlyTickLock)
            {
                this.StopTimer();
                this.TimerDisposed = true;
            }

            lock (this.ReadOnlySourceListLock)
            {
                // The null check guards against a second cleanup, since SeriesCollection is set to
                // null at the end of this block.
                if (this.SeriesCollection != null)
                {
                    foreach (var series in this.SeriesCollection)
                    {
                        series?.Dispose();
                    }

                    this.SeriesCollection.Clear();
                    // Setting SeriesCollection to null raises a change notification, and later
                    // code must handle a null collection.
                    this.SeriesCollection = null;
                }
            }
        }

        /// <summary>
        /// This writes one log line per data parameter under the ChartCycleRefresh category. Limit
        /// sources and null entries are skipped. Any exception is swallowed, so logging never
        /// interrupts the refresh cycle.
        /// </summary>
        public virtual Task LogCycleRefresh()
        {
            try
            {
                if (this.SourceList != null && this.SourceList.Any())
                {
                    foreach (var source in this.SourceList.Where(sl => sl != null))
                    {
                        if (source.Parameters != null && source.IsData())
                        {
                            foreach (var parameter in
                                source.Parameters.Where(
                                        p => p != null))
                            {
                                // The timestamp uses the sortable "s" format, for example
                                // 2000-01-01T12:00:00.
                                this.Logger.Log(new ChartLogEntry(
                                    $"InvokeRefresh {DateTime.Now.ToString("s")} - Source {parameter.Label}- {parameter.Value.Data}",
                                    new List<string>() { "ChartCycleRefresh" },
                                    TraceEventType.Information));
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// The series name is the source name followed immediately by the parameter reference id,
        /// with no separator. For example, a source "Tank" with reference "P1" gives "TankP1". If
        /// an exception occurs, whatever was appended so far is returned.
        /// </summary>
        public virtual string GetSeriesName(ISourceViewModel source, IParameterViewModel parameter)
        {
            StringBuilder topLeftText = new StringBuilder();
            string parameterReferenceId;

            try
            {
                // A null reference id becomes an empty string, so the name is then just the source
                // name.
                parameterReferenceId = string.IsNullOrEmpty(parameter.ParameterReferenceId)
                                           ? string.Empty
                                           : parameter.ParameterReferenceId;

                topLeftText.Append(source.Name);
                topLeftText.Append(parameterReferenceId);
            }
            catch (Exception ex)
            {
                ChartLogEntry logEntry = new ChartLogEntry("Error on Trending Chart GetSeriesName(...)", TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", ex);
                this.Logger.Log(logEntry);
            }

            return topLeftText.ToString();
        }
    }
}
