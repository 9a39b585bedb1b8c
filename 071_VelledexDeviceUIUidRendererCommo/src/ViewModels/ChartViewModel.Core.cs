using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    /// <summary>
    /// The state of a chart view model that the other pieces of the class work on: the chart
    /// node and its content, the sources, limits, cycle time and length, the subscriptions and
    /// the polling timer; and the steps that build the sources, run their actions and poll them.
    /// </summary>
    public abstract partial class ChartViewModel
    {
        private readonly object stateLock = new object();
        private readonly object _sourceListLock = new object();
        private readonly object uidLock = new object();
        private readonly object timerLock = new object();
        private readonly IEventAggregator eventAggregator;

        private SourceListViewModel sourceList;
        private ObservableCollection<ILimitViewModel> limits = new ObservableCollection<ILimitViewModel>();
        private ConcurrentBag<Task> _initTasks = new ConcurrentBag<Task>();
        private bool _allSourcesHaveRefreshActions;
        private Timer timer;

        /// <summary>Set once the init actions of a source ran successfully.</summary>
        protected bool _isInitActionExecuted;

        protected ChartViewModel(IActionNotificationService hostActionNotificationService, IUidBase uid, ILogger logger, IEventAggregator eventAggregator, ILimitsResolver limitsResolver, IUiPropertiesProvider uiPropertiesProvider)
            : base(hostActionNotificationService, logger)
        {
            UidNode = uid ?? throw new ArgumentNullException(nameof(uid));
            this.eventAggregator = eventAggregator;
            LimitsResolver = limitsResolver;
            UiPropertiesProvider = uiPropertiesProvider;
            SubscriptionIdList = new List<SubscriptionId>();
            RendererBehavior = new Behaviors.DefaultOnlineRendererBehavior();
            CycleTime = 1000u;
            Length = 600000;
        }

        protected ChartViewModel(IActionNotificationService hostActionNotificationService, IUidBase uid, IUidChartContent uidChartContent, ILogger logger, IEventAggregator eventAggregator, ILimitsResolver limitsResolver, IUiPropertiesProvider uiPropertiesProvider)
            : this(hostActionNotificationService, uid, logger, eventAggregator, limitsResolver, uiPropertiesProvider)
        {
            Content = uidChartContent;
        }

        /// <summary>The chart node.</summary>
        protected IUidBase UidNode { get; }

        /// <summary>The chart content last read or published.</summary>
        protected IUidChartContent Content { get; set; }

        protected ILimitsResolver LimitsResolver { get; }

        protected IUiPropertiesProvider UiPropertiesProvider { get; }

        protected IRendererBehavior RendererBehavior { get; set; }

        /// <summary>The subscriptions to the chart node.</summary>
        protected List<SubscriptionId> SubscriptionIdList { get; }

        public ChartTypeEnum ChartType { get; protected set; }

        /// <summary>The sources shown, after their limits were worked out.</summary>
        public SourceListViewModel SourceList
        {
            get => sourceList;
            protected set => RaiseAndSetIfChanged(nameof(SourceList), ref sourceList, value);
        }

        /// <summary>The sources as created from the chart content, before they are shown.</summary>
        public SourceListViewModel InitialSourceList { get; protected set; }

        /// <summary>The limit lines of the chart.</summary>
        public ObservableCollection<ILimitViewModel> Limits
        {
            get => limits;
            protected set => RaiseAndSetIfChanged(nameof(Limits), ref limits, value);
        }

        /// <summary>Polling period in milliseconds.</summary>
        public uint CycleTime { get; protected set; }

        /// <summary>Time span shown, in milliseconds.</summary>
        public int Length { get; protected set; }

        /// <summary>The state of the sources' subscriptions.</summary>
        public ItemState SourceItemState { get; protected set; }

        /// <summary>True while the values come from a refresh action (they are taken on the next tick).</summary>
        protected bool IsRefreshAction { get; set; }

        /// <summary>True when a source has refresh actions.</summary>
        protected bool HasRefreshActions { get; set; }

        protected bool IsRefreshActionRunning { get; set; }

        protected object RefreshActionLock { get; } = new object();

        /// <summary>Set once the polling timer was disposed; the timer is not started again.</summary>
        protected bool TimerDisposed { get; set; }

        public IUidChartContent GetLayoutContent() => Content;

        public virtual Task<Status> UnsubscribeAsync() => UnsubscribeNodeAsync();

        /// <summary>Runs the init actions of the sources, then builds the chart from them.</summary>
        public override Task InvokeInitActionsAsync() => InitializeSourceAsync();

        /// <summary>Runs the exit actions of the sources.</summary>
        public override Task InvokeExitActionsAsync() => InvokeInitialSourceListExitActionAsync();

        /// <summary>The chart can close when none of its actions runs.</summary>
        public override Task<bool> CanClose()
        {
            return Task.FromResult(ComplexItemActionState == ComplexItemActionState.NoActionRunning
                                   || ComplexItemActionState == ComplexItemActionState.RefreshActionsPending);
        }

        /// <summary>Builds the shown sources from the initial ones and starts polling (derived charts).</summary>
        protected virtual Task ProcessSourceListAsync() => Task.CompletedTask;

        /// <summary>A tick of the polling timer (derived charts read their sources).</summary>
        protected virtual void OnTick(object sender, ElapsedEventArgs e)
        {
        }

        /// <summary>Takes the sources' current values into the chart (derived charts).</summary>
        protected virtual void OnTickAddDataPoints()
        {
        }

        /// <summary>Works out the tick marks of the sources' axes (derived charts).</summary>
        protected virtual void AssignTickMarks(SourceListViewModel sources)
        {
        }

        /// <summary>
        /// Works out the chart's limits and each source's limits on its axis; returns the sources.
        /// </summary>
        protected virtual SourceListViewModel PostProcessSourceList(SourceListViewModel sources)
        {
            if (sources == null || LimitsResolver == null)
            {
                return sources;
            }

            Limits = new ObservableCollection<ILimitViewModel>(LimitsResolver.GetLimits(sources, null));
            foreach (var source in sources.ToList())
            {
                if (source.VerticalAxis != null)
                {
                    source.Limits = new ObservableCollection<ILimitViewModel>(LimitsResolver.GetLimits(sources, source.VerticalAxis));
                }
            }

            return sources;
        }

        /// <summary>Starts polling every <see cref="CycleTime"/> milliseconds.</summary>
        protected void StartTimer()
        {
            lock (timerLock)
            {
                if (TimerDisposed)
                {
                    return;
                }

                if (timer == null)
                {
                    timer = new Timer(CycleTime > 0 ? CycleTime : 1000u) { AutoReset = true };
                    timer.Elapsed += OnTick;
                }

                timer.Start();
            }
        }

        /// <summary>Stops polling.</summary>
        protected void StopTimer()
        {
            lock (timerLock)
            {
                timer?.Stop();
            }
        }

        /// <summary>True when the result is there and successful (a failure is logged).</summary>
        protected bool CheckReturnValue<T>(SingleResult<T> result)
        {
            if (result?.Status?.IsSuccessful == true)
            {
                return true;
            }

            Logger.Log(new ChartLogEntry($"ChartViewModel-{Label}: unsuccessful result {result?.Status?.StatusData}", TraceEventType.Warning));
            return false;
        }

        /// <summary>Reads the content of the chart node.</summary>
        protected Task GetChartContent()
        {
            return Task.Run(() =>
            {
                if (UidNode is IUidChart chart)
                {
                    var result = chart.GetContent();
                    if (CheckReturnValue(result))
                    {
                        Content = result.Data;
                    }
                }
            });
        }

        /// <summary>
        /// Reads the chart content (cycle time, length, type, label, help) and creates a view model
        /// for each valid source of it.
        /// </summary>
        private async Task SetInitialSourceList()
        {
            await GetValues();
            if (Content == null)
            {
                SetErrorState(ErrorState.ErrorLoading, true);
                return;
            }

            ChartType = ExtractData(Content.GetChartType(), ChartType);
            Label = ExtractData(Content.GetLabel(), Label);
            Help = ExtractData(Content.GetHelp(), Help);

            var sources = new SourceListViewModel();
            ResultList<IUidSource> result = Content.GetSourceList();
            if (result?.Status?.IsSuccessful == true && result.ItemsList != null)
            {
                foreach (var sourceResult in result.ItemsList)
                {
                    if (sourceResult?.Status?.IsSuccessful != true || sourceResult.Data == null)
                    {
                        continue;
                    }

                    IItemViewModel item = UidRendererServiceLocator.Instance.MainItemViewModelFactory.CreateItemViewModel(sourceResult.Data);
                    if (item is ISourceViewModel source)
                    {
                        item.IsReadOnly = IsReadOnly;
                        item.View = View;
                        source.SetErrorNotificationCallback(this);
                        sources.Add(source);
                    }
                }
            }

            InitialSourceList = sources;
        }

        /// <summary>
        /// Re-reads the sources' parameters, then builds the chart from the sources.
        /// </summary>
        private async Task UpdateSourceDataAsync()
        {
            if (InitialSourceList == null)
            {
                return;
            }

            foreach (var source in InitialSourceList.ToList())
            {
                await source.UpdateSourceParameters();
            }

            await ProcessSourceListAsync();
        }

        /// <summary>
        /// The sources await their init actions; this records an aborted one.
        /// </summary>
        private Task WaitForInitActionCompletionAsync()
        {
            if (InitialSourceList != null && InitialSourceList.Any(source => source.IsInitAborted))
            {
                ComplexItemActionState = ComplexItemActionState.InitActionAborted;
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// The sources await their refresh actions; an aborted one leaves the values to the next tick.
        /// </summary>
        private Task WaitForRefreshActionCompletionAsync()
        {
            if (InitialSourceList != null && InitialSourceList.Any(source => source.IsRefreshAborted))
            {
                IsRefreshAction = false;
            }

            return Task.CompletedTask;
        }

        private void SubscribeSourceInit(IItemViewModelDataInitialization source)
        {
            _initTasks.Add(source.InitializeDataAsync());
        }

        private void SubscribeSource(ISubscribable source)
        {
            _initTasks.Add(source.InitiateSubscriptionAsync());
        }

        /// <summary>The shown sources were replaced: their tick marks are worked out again.</summary>
        private void OnSourceListReplaced()
        {
            AssignTickMarks(SourceList);
        }
    }
}
