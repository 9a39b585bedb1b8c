using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.UidRenderer.Common.Behaviors;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.DeviceUI.UidRenderer.Resources;
using Velledex.Utilities.Common;

namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    /// <summary>
    /// This is an extended base view model for bar and trend graphs.
    /// </summary>
    public abstract partial class WaveformViewModel : ItemViewModel, IWaveformViewModel, IEquatable<WaveformViewModel>
    {
        private string _name;
        private string _label;
        private string _help;
        private string _legendLabel;
        private string _legendHelp;
        private bool _emphasis;
        private bool _validity;
        private AttributeHandlingEnum _handling;
        private bool _visibility;
        private LineTypeEnum _lineType;
        private uint _lineColor;
        private IAxisViewModel _horizontalAxis;
        private IAxisViewModel _verticalAxis; 
        private ItemCollection<IDataPoint> _dataPoints = new ItemCollection<IDataPoint>();
        private ItemCollection<IDataPoint> _editableDataPoints = new ItemCollection<IDataPoint>();
        private ItemCollection<IDataPoint> _keyPoints = new ItemCollection<IDataPoint>();
        private IEnumerable<IUidAction> _initActionsList;
        private IEnumerable<IUidAction> _refreshActionsList;
        private IEnumerable<IUidAction> _exitActionsList;
        protected IUidBaseWaveform UidBaseWaveform;
        protected readonly IParameterDataPointFactory ParameterDataPointFactory;
        protected IActionNotificationService HostActionNotificationService;
        protected IRendererBehavior RendererBehavior;
        protected bool _isRefreshActionSuccess = true;
        protected bool _isInitActionSuccess = true;
        private readonly object _exitActionsLock = new object();
        private bool disposed;

        /// <summary>
        /// The uid is required and is checked first. The data point factory and the notification
        /// service are stored as given, without null checks.
        /// </summary>
        protected WaveformViewModel(IUidBaseWaveform uid, IParameterDataPointFactory parameterDataPointFactory, IActionNotificationService hostActionNotificationService, ILogger logger) : base(logger)
        {
            if (uid == null)
            {
                throw new ArgumentNullException(nameof(uid));
            }

            Visibility = true;
            UidBaseWaveform = uid;
            ParameterDataPointFactory = parameterDataPointFactory;
            this.HostActionNotificationService = hostActionNotificationService;
            RendererBehavior = new RendererBehavior(false, false, false);
            // Init only sets properties and returns a completed task, so blocking on it here
            // cannot deadlock. Every attribute and action list is read before the constructor
            // returns.
            Init().GetAwaiter().GetResult();
        }

        /// <summary>
        /// Name attribute of Bar graphs / Trend graphs
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                _name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        /// <summary>
        /// Label attribute of Bar graphs and Trend graphs
        /// </summary>
        public string Label
        {
            get
            {
                return _label;
            }

            set
            {
                _label = value;
                OnPropertyChanged(nameof(Label));
            }
        }

        /// <summary>
        /// Help attribute of Bar graphs and Trend graphs
        /// </summary>
        public string Help
        {
            get
            {
                return _help;
            }

            set
            {
                _help = value;
                OnPropertyChanged(nameof(Help));
            }
        }

        /// <summary>
        /// Legend label attribute of Bar graphs and Trend graphs
        /// </summary>
        public string LegendLabel
        {
            get
            {
                return _legendLabel;
            }

            set
            {
                _legendLabel = value;
                OnPropertyChanged(nameof(LegendLabel));
            }
        }

        /// <summary>
        /// Legend help attribute of Bar graphs and Trend graphs
        /// </summary>
        public string LegendHelp
        {
            get
            {
                return _legendHelp;
            }

            set
            {
                _legendHelp = value;
                OnPropertyChanged(nameof(LegendHelp));
            }
        }

        /// <summary>
        /// Emphasis attribute of Bar graphs and Trend graphs
        /// </summary>
        public bool Emphasis
        {
            get
            {
                return _emphasis;
            }

            set
            {
                _emphasis = value;
                OnPropertyChanged(nameof(Emphasis));
            }
        }

        /// <summary>
        /// Validity attribute of Bar graphs and Trend graphs
        /// </summary>
        public bool Validity
        {
            get
            {
                return _validity;
            }

            set
            {
                _validity = value;
                OnPropertyChanged(nameof(Validity));
            }
        }

        /// <summary>
        /// <see cref="IDynamicItem.Handling"/>
        /// </summary>
        public AttributeHandlingEnum Handling
        {
            get
            {
                return _handling;
            }

            set
            {
                _handling = value;
                OnPropertyChanged(nameof(Handling));
            }
        }

        /// <summary>
        /// Visibility attribute of Bar graphs and Trend graphs
        /// </summary>
        public bool Visibility
        {
            get
            {
                return _visibility;
            }

            set
            {
                _visibility = value;
                OnPropertyChanged(nameof(Visibility));
            }
        }

        /// <summary>
        /// <see cref="IRendererTrendGraph.LineType"/>
        /// </summary>
        public LineTypeEnum LineType
        {
            get
            {
                return _lineType;
            }

            set
            {
                _lineType = value;
                OnPropertyChanged(nameof(LineType));
            }
        }

        /// <summary>
        /// <see cref="IRendererTrendGraph.LineColor"/> and <see cref="IRendererBarGraph.LineColor"/>
        /// </summary>
        /// <value>
        /// This is an unsigned integer that's interpreted as a color.<br/>
        /// <value><c>#RRGGBB</c></value>
        /// Where RR is red channel, GG is green channel and BB is the blue channel.<br/>
        /// Each channel has a hex color from 00 to FF.<br/>
        /// If lineColor is <c>ffffffff</c>(16777215)  - Use the Default <see langword="Enum"/>.<br/>
        /// Else lineColor is an integer(>0) - Use the color interpreted from the LineColor.
        /// </value>
        public uint LineColor
        {
            get
            {
                return _lineColor;
            }

            set
            {
                _lineColor = value;
                OnPropertyChanged(nameof(LineColor));
            }
        }

        /// <summary>
        /// This containts the <see cref="IAxisViewModel"/>for Horizontal Axis.
        /// </summary>
        public IAxisViewModel HorizontalAxis
        {
            get
            {
                return _horizontalAxis;
            }

            set
            {
                _horizontalAxis = value;
                OnPropertyChanged(nameof(HorizontalAxis));
            }
        }

        /// <summary>
        /// This containts the <see cref="IAxisViewModel"/>for Vertical Axis.
        /// </summary>
        public IAxisViewModel VerticalAxis
        {
            get
            {
                return _verticalAxis;
            }

            set
            {
                _verticalAxis = value;
                OnPropertyChanged(nameof(VerticalAxis));
            }
        }

        /// <summary>
        /// List of <see cref="IDataPoint"/>
        /// </summary>
        public ItemCollection<IDataPoint> DataPoints
        {
            get
            {
                return _dataPoints;
            }

            set
            {
                _dataPoints = value;
                OnPropertyChanged(nameof(DataPoints));
            }
        }

        /// <summary>
        /// List of <see cref="IDataPoint"/>
        /// </summary>
        public ItemCollection<IDataPoint> EditableDataPoints
        {
            get
            {
                return _editableDataPoints;
            }

            set
            {
                _editableDataPoints = value;
                OnPropertyChanged(nameof(EditableDataPoints));
            }
        }

        public ItemCollection<IDataPoint> KeyPoints
        {
            get
            {
                return _keyPoints;
            }

            set
            {
                _keyPoints = value;
                OnPropertyChanged(nameof(KeyPoints));
            }
        }

        public bool HasExitActions
        {
            get
            {
                // This throws if read before Init has assigned the list, but Init runs in the
                // constructor, so the list is always set afterwards.
                return _exitActionsList.Any();
            }
        }

        /// <summary>
        /// Gets the data points.
        /// </summary>
        /// <returns>The collection of the data point instances.</returns>
        protected abstract ICollection<IDataPoint> GetDataPoints();

        /// <summary>
        /// Gets the key points.
        /// </summary>
        /// <returns>The collection of the data point instances.</returns>
        protected abstract ICollection<IDataPoint> GetKeyPoints();

        /// <summary>
        /// Gets the Editable data points.
        /// </summary>
        /// <returns>The collection of editable data point instances.</returns>
        protected abstract ICollection<IDataPoint> GetEditableDataPoints();

        public abstract Task UpdateWaveformParametersAsync();

        public abstract Task InitAndSubscribeEditableDataAsync();

        protected abstract Task PostComposeAsync();

        /// <summary>
        /// Reads the attributes and the action lists from <see cref="UidBaseWaveform"/>.
        /// </summary>
        private Task Init()
        {
            Name = ExtractData(UidBaseWaveform.GetName(), string.Empty);
            Visibility = ExtractData(UidBaseWaveform.GetVisibility(), true);
            Label = ExtractData(UidBaseWaveform.GetLabel(), string.Empty);
            Help = ExtractData(UidBaseWaveform.GetHelp(), string.Empty);
            LegendLabel = ExtractData(UidBaseWaveform.GetLegendLabel(), string.Empty);
            LegendHelp = ExtractData(UidBaseWaveform.GetLegendHelp(), string.Empty);
            Emphasis = ExtractData(UidBaseWaveform.GetEmphasis());
            // uint.MaxValue is the default when no line color is provided, which the LineColor
            // documentation treats as using the default color.
            LineColor = ExtractData(UidBaseWaveform.GetLineColor(), uint.MaxValue);
            LineType = ExtractData(UidBaseWaveform.GetLineType(), LineTypeEnum.Default);
            Validity = ExtractData(UidBaseWaveform.GetValidity());
            Handling = ExtractData(UidBaseWaveform.GetHandling());
            // Reloading through UpdateWaveformDataAsync also replaces the action lists. This
            // restores exit actions that an earlier exit call had emptied.
            _initActionsList = GetActionListData(UidBaseWaveform.GetInitActionList(), "InitActionList");
            _refreshActionsList = GetActionListData(UidBaseWaveform.GetRefreshActionList(), "RefreshActionList");
            _exitActionsList = GetActionListData(UidBaseWaveform.GetExitActionList(), "ExitActionList");
            return Task.CompletedTask;
        }

        /// <summary>
        /// Replaces the old uid with the new <see cref="IUidBaseWaveform"/>.
        /// </summary>
        /// <param name="uid">New <see cref="IUidBaseWaveform"/>.</param>
        public void UpdateUid(IUidBaseWaveform uid)
        {
            if (uid == null)
            {
                throw new ArgumentNullException(nameof(uid));
            }

            // Only the source is replaced here. The attributes keep their old values until
            // UpdateWaveformDataAsync rereads them.
            UidBaseWaveform = uid;
        }

        /// <summary>
        /// This method stores the <paramref name="xAxis"/> in <see cref="HorizontalAxis"/>
        /// </summary>
        /// <param name="xAxis">X-Axis <see cref="IAxisViewModel"/></param>
        public virtual void SetHorizontalAxis(IAxisViewModel xAxis)
        {
            HorizontalAxis = xAxis;
        }

        /// <summary>
        /// This method stores the <paramref name="yAxis"/> in <see cref="VerticalAxis"/>
        /// </summary>
        /// <param name="yAxis">Y-Axis <see cref="IAxisViewModel"/></param>
        public virtual void SetVerticalAxis(IAxisViewModel yAxis)
        {
            VerticalAxis = yAxis;
        }

        /// <summary>
        /// Gets the action List of a Base Waveform.
        /// </summary>
        /// <returns>List of UidActions.</returns>
        protected List<IUidAction> GetActionListData(Velledex.CCS.Client.Interfaces.Results.ResultList<IUidAction> actionList, string typeOfAction)
        {
            List<IUidAction> actionsList = new List<IUidAction>();
            // A failed list fetch gives an empty list, which later counts as having no actions to
            // run.
            if (!actionList.Status.IsSuccessful)
            {
                var logMessage = string.Format($"Unable to fetch list of actions - [{typeOfAction}]");
                Logger.Log(new LogEntry(logMessage, TraceEventType.Information));
                return actionsList;
            }

            foreach (var singleResult in actionList.ItemsList)
            {
                // A single failed action is logged and skipped. The remaining actions in the list
                // are still kept.
                if (!singleResult.Status.IsSuccessful)
                {
                    var logMessage = string.Format($"Unable to fetch action - [{typeOfAction}] for ");
                    Logger.Log(new LogEntry(logMessage, TraceEventType.Information));
                    continue;
                }
                actionsList.Add(singleResult.Data);
            }

            return actionsList;
        }

        /// <summary>
        /// Reloads the attributes and the action lists from <see cref="UidBaseWaveform"/>.
        /// </summary>
        public virtual async Task UpdateWaveformDataAsync()
        {
            await Init();
        }

        /// <summary>
        /// Initializes Parameter Data Points by looping over <paramref name="dataPointList"/>
        /// </summary>
        /// <returns></returns>
        protected async Task InitializeParameterDataPointsAsync(ICollection<object> dataPointList)
        {
            var initDataTasks = new ConcurrentBag<Task>();
            if (dataPointList == null)
            {
                return;
            }

            // OfType filters out nulls and items without the interface. All initializations then
            // run at the same time, and the first failure surfaces from WhenAll after every task
            // has finished.
            List<IItemViewModelDataInitialization> dataPointsList = dataPointList.OfType<IItemViewModelDataInitialization>().ToList();
            foreach (IItemViewModelDataInitialization dataPoint in dataPointsList.ToList())
            {
                if (dataPoint == null)
                {
                    continue;
                }

                initDataTasks.Add(dataPoint.InitializeDataAsync());
            }

            await Task.WhenAll(initDataTasks);
        }

        /// <summary>
        /// Subscribes Parameter Data Points by looping over <paramref name="dataPointList"/>
        /// </summary>
        /// <returns></returns>
        protected async Task SubscribeParameterDataPointsAsync(ICollection<object> dataPointList)
        {
            var subscriptionTasks = new ConcurrentBag<Task>();
            if (dataPointList == null)
            {
                return;
            }

            // Same pattern as initialization. Subscriptions start together, and the method returns
            // only when all of them are done.
            List<ISubscribable> dataPointsList = dataPointList.OfType<ISubscribable>().ToList();
            foreach (ISubscribable dataPoint in dataPointsList.ToList())
            {
                if (dataPoint == null)
                {
                    continue;
                }

                subscriptionTasks.Add(dataPoint.InitiateSubscriptionAsync());
            }

            await Task.WhenAll(subscriptionTasks);
        }

        public void RefreshState()
        {
        }

        public void ResetFlags()
        {
        }

        /// <summary>
        /// Extracts the datapoints from List resultList.
        /// </summary>
        /// <param name="pointResultList">Result <see cref="List"/>.</param>
        /// <param name="numberOfPoints">The count of items to be added in the <see cref="ICollection{object}"/>.</param>
        /// <param name="isEditable">If true, it crates editable data points/else static parameter points.</param>
        /// <returns>The <see cref="ICollection{IParameterViewModel}"/>.</returns>
        protected Task<ItemCollection<object>> ExtractPointsFromListAsync(Velledex.CCS.Client.Interfaces.Results.ResultList<object> pointResultList, bool isEditable, int numberOfPoints = 0)
        {
            ItemCollection<object> dataPoints = null;
            var rawPoints = new List<object>();
            // On an unsuccessful status the returned task holds null, not an empty collection, so
            // callers must check for null.
            if (!pointResultList.Status.IsSuccessful)
            {
                RendererLogEntry.GraphLogEntry logObj = new RendererLogEntry.GraphLogEntry("Unable to create the point collection because the pointResultList return an unsuccessful status! ", TraceEventType.Error);
                logObj.ExtendedProperties.Add("Status", ((Velledex.CCS.Client.Interfaces.Results.StatusResult)pointResultList).Status);
                Logger.Log(logObj);
                return Task.FromResult(dataPoints);
            }

            dataPoints = new ItemCollection<object>();
            rawPoints = new List<object>();
            // A numberOfPoints of zero takes every successful item. A positive count limits the
            // number of indices read, not the number of points returned, so failed or null entries
            // in that range reduce the result. For example, a count of 3 with the second entry
            // failed gives 2 points.
            if (numberOfPoints == 0)
            {
                foreach (var singleResult in pointResultList.ItemsList.ToList())
                {
                    if (singleResult == null || !singleResult.Status.IsSuccessful)
                        continue;
                    rawPoints.Add(singleResult.Data);
                }
            }
            else
            {
                int currentPoint = 0;
                while (currentPoint < numberOfPoints)
                {
                    // Stops early when the result list holds fewer items than requested, so an
                    // index past the end is never read.
                    if (currentPoint >= pointResultList.ItemsList.Count)
                        break;
                    var singlePoint = pointResultList.ItemsList[currentPoint];
                    if (singlePoint != null && singlePoint.Status.IsSuccessful)
                    {
                        rawPoints.Add(singlePoint.Data);
                    }

                    currentPoint++;
                }
            }

            foreach (var item in rawPoints.ToList())
            {
                // Parameters become data point view models. Any other item is kept only if its
                // text parses as a double under the current culture, and items that do not parse
                // are silently dropped.
                if (item is IUidParameter parameter)
                {
                    var dataPoint = CreateParameterDataPoint(isEditable, parameter);
                    // A null data point, for example when no view model could be created, is
                    // skipped rather than added.
                    if (dataPoint != null)
                        dataPoints.Add(dataPoint);
                }
                else if (double.TryParse(item.ToString(), out double numericValue))
                {
                    dataPoints.Add(numericValue);
                }
            }

            return Task.FromResult(dataPoints);

        }

        /// <summary>
        /// Creates the instance of <see cref="IParameterViewModel"/>
        /// </summary>
        /// <param name="isEditable">If true, it crates editable parameter/else static parameter.</param>
        /// <param name="uidParameter"><see cref="IUidParameter"/>The parameter which is used to create the <see cref="IParameterViewModel"/>.</param>
        /// <returns>The parameterPoint instance.</returns>
        protected object CreateParameterDataPoint(bool isEditable, IUidParameter uidParameter)
        {
            IItemViewModel itemViewModel = null;
            bool readWriteRequired = false;
            // Static points come straight from the factory. Only editable points go through the
            // item view model factory and get read-only and error handling set up.
            if (!isEditable)
            {
                return ParameterDataPointFactory.Create(uidParameter);
            }

            itemViewModel = UidRendererServiceLocator.Instance.MainItemViewModelFactory.CreateItemViewModel((IUidBase)uidParameter);
            if (itemViewModel == null)
            {
                return null;
            }

            // A read-only graph forces its editable points to read-only. Otherwise a point is
            // writable only if Handling contains the ReadWriteEnabled bit. For example, a Handling
            // value without that bit gives IsReadOnly true.
            if (IsReadOnly)
            {
                itemViewModel.IsReadOnly = IsReadOnly;
            }
            else
            {
                readWriteRequired = ((uint)Handling & (uint)AttributeHandlingEnum.ReadWrite) != 0;
                itemViewModel.IsReadOnly = !readWriteRequired;
            }

            itemViewModel.View = View;
            ((IItemErrorCallback)itemViewModel).SetErrorNotificationCallback(this);
            // If the created view model does not implement IParameterViewModel, the cast yields
            // null and the caller skips the point.
            return itemViewModel as IParameterViewModel;
        }

        protected override void Dispose(bool disposing)
        {
            // Repeated Dispose calls return here, so the background cleanup is queued at most
            // once.
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                // Unsubscribing and disposing the axes and editable points runs in the background
                // on the thread pool, and nothing awaits it. The disposed flag and the base
                // dispose happen before that cleanup has finished.
                Task.Run(DisposeExitActionsAsync).ConfigureAwait(false);
            }

            disposed = true;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Unsubscribes and disposes the axes, then disposes the values of the editable data points.
        /// </summary>
        /// <returns></returns>
        private async Task DisposeExitActionsAsync()
        {
            // Unsubscribe comes before the axes are disposed, so the subscription is stopped while
            // the axis objects are still usable.
            await UnsubscribeAsync();
            VerticalAxis?.Dispose();
            HorizontalAxis?.Dispose();
            DisposeEditableDataPoints();
        }

        /// <summary>
        /// Disposes the X and Y parameter values of the <see cref="EditableDataPoints"/>.
        /// </summary>
        private void DisposeEditableDataPoints()
        {
            if (EditableDataPoints == null)
            {
                return;
            }

            // ToList takes a snapshot, so if the collection changes while the loop runs, the
            // enumeration does not throw.
            foreach (var dataPoint in EditableDataPoints.ToList())
            {
                if (dataPoint.XValue is IParameterViewModel xValue)
                {
                    xValue.Dispose();
                }

                if (dataPoint.YValue is IParameterViewModel yValue)
                {
                    yValue.Dispose();
                }
            }
        }

        /// <summary>
        /// Creates the <see cref="VerticalAxis"/> from <see cref="UidBaseWaveform"/> and initializes its data.
        /// </summary>
        /// <returns><see cref="Status"/> which is always successful.</returns>
        public virtual async Task<Status> InitializeDataAsync()
        {
            // Only a Composed item moves to Initializing. Any other state goes straight to
            // Initialized when the method ends.
            if (State == ItemState.Composed)
            {
                State = ItemState.Initializing;
            }

            var verticalAxisResult = UidBaseWaveform.GetVerticalAxis();
            if (verticalAxisResult.Status.IsSuccessful)
            {
                // A fresh axis view model is created on every call, replacing the old one without
                // disposing it. It inherits this graph's read-only flag and view.
                IItemViewModel axisViewModel = UidRendererServiceLocator.Instance.MainItemViewModelFactory.CreateItemViewModel((IUidBase)verticalAxisResult.Data);
                axisViewModel.IsReadOnly = IsReadOnly;
                axisViewModel.View = View;
                VerticalAxis = (IAxisViewModel)axisViewModel;
            }

            if (VerticalAxis != null)
            {
                await ((IItemViewModelDataInitialization)VerticalAxis).InitializeDataAsync();
            }

            State = ItemState.ReadyForSubscription;
            // Success is always reported here. An axis that fails to load leaves VerticalAxis at
            // its previous value and still ends in Initialized.
            return new Status(null, Velledex.CCS.Common.Status.StatusType.Uninitialized, true);
        }

        /// <summary>
        /// Initiates the subscription of the <see cref="VerticalAxis"/> once the graph is initialized.
        /// </summary>
        /// <returns><see cref="Status"/> which is always successful.</returns>
        public async Task<Status> InitiateSubscriptionAsync()
        {
            bool shouldSubscribe = false;
            bool lockTaken = false;
            try
            {
                // The lock makes the state check and the move to Subscribing happen as one step.
                // If two calls race, only one of them starts the subscription.
                System.Threading.Monitor.Enter(_exitActionsLock, ref lockTaken);
                // Only an initialized graph in a non-offline view subscribes. An offline view is
                // marked Subscribed at once, with nothing to subscribe to. Any other state returns
                // without changing anything.
                if (State == ItemState.ReadyForSubscription && ViewDataSource.Offline != View)
                {
                    State = ItemState.Subscribing;
                    shouldSubscribe = true;
                }
                else if (ViewDataSource.Offline == View)
                {
                    State = ItemState.Ready;
                }
            }
            finally
            {
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(_exitActionsLock);
                }
            }

            // A call that did not win the state change returns success without subscribing, so
            // repeated calls are harmless.
            if (!shouldSubscribe)
            {
                return new Status(null, Velledex.CCS.Common.Status.StatusType.Uninitialized, true);
            }

            var monitoringTasks = new List<Task>();

            if (VerticalAxis != null)
            {
                monitoringTasks.Add(((ISubscribable)VerticalAxis).InitiateSubscriptionAsync());
            }

            await Task.WhenAll(monitoringTasks);
            
            // State is written after the await and outside the lock. Once subscribing has started,
            // the lock no longer orders later state changes.
            State = ItemState.Ready;
            return new Status(null, Velledex.CCS.Common.Status.StatusType.Uninitialized, true);
        }

        /// <summary>
        /// Unsubscribes the <see cref="VerticalAxis"/>.
        /// </summary>
        /// <returns><see cref="Status"/><br/>
        /// <see cref="Status.IsSuccessful"/>True - If the Unsubscribe is successful.<br/> 
        /// <see cref="Status.IsSuccessful"/>False - If the Unsubscribe is not successful.</returns>
        public async Task<Status> UnsubscribeAsync()
        {
            // The status starts as failed. It becomes successful only after every unsubscribe task
            // has completed, and an exception is logged and not rethrown.
            Status status = new Status(null, Velledex.CCS.Common.Status.StatusType.Information, false);
            try
            {
                var monitoringTasks = new List<Task>();

                if (VerticalAxis != null)
                {
                    monitoringTasks.Add(((ISubscribable)VerticalAxis).UnsubscribeAsync());
                }

                await Task.WhenAll(monitoringTasks);
                status = new Status(null, Velledex.CCS.Common.Status.StatusType.Information, true);
            }
            catch (Exception ex)
            {
                var logEntry = new RendererLogEntry.ContainerLogEntry($"{nameof(WaveformViewModel)}-{Label} :",
                    $"An exception occurred while unsubscibring to {nameof(VerticalAxis)}.. Exception: \n{ex}", TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", ex);
                Logger.Log(logEntry);
            }

            return status;
        }

        public bool Equals(WaveformViewModel other)
        {
            if (other == null)
            {
                return false;
            }

            // Axes, data points and action lists are not part of equality. Strings are compared
            // ordinally and are case sensitive.
            return string.Equals(Name, other.Name) &&
                   string.Equals(Label, other.Label) &&
                   string.Equals(Help, other.Help) &&
                   string.Equals(LegendLabel, other.LegendLabel) &&
                   string.Equals(LegendHelp, other.LegendHelp) &&
                   Validity.Equals(other.Validity) &&
                   Emphasis.Equals(other.Emphasis) &&
                   LineType.Equals(other.LineType) &&
                   LineColor.Equals(other.LineColor) &&
                   Visibility.Equals(other.Visibility) &&
                   Handling.Equals(other.Handling);
        }

        public override int GetHashCode()
        {
            return RuntimeHelpers.GetHashCode(this);
        }

        public void UpdateState(ActionId actionId, ActionStateEnum actionState, ActionTypeEnum actionType, object clientState)
        {
        }

        public override bool Equals(object obj)
        {
            var waveformViewModel = obj as WaveformViewModel;
            if (waveformViewModel != null)
            {
                return Equals(waveformViewModel);
            }

            return false;
        }

        public static bool operator ==(WaveformViewModel waveformVm1, WaveformViewModel waveformVm2)
        {
            if (ReferenceEquals(waveformVm1, waveformVm2))
            {
                return true;
            }

            // Checking for null before calling Equals keeps the operators from throwing when
            // either side is null.
            if (ReferenceEquals(waveformVm1, null) || ReferenceEquals(waveformVm2, null))
            {
                return false;
            }

            return waveformVm1.Equals(waveformVm2);
        }

        public static bool operator !=(WaveformViewModel waveformVm1, WaveformViewModel waveformVm2)
        {
            if (ReferenceEquals(waveformVm1, waveformVm2))
            {
                return false;
            }

            if (ReferenceEquals(waveformVm1, null) || ReferenceEquals(waveformVm2, null))
            {
                return true;
            }

            return !waveformVm1.Equals(waveformVm2);
        }

        /// <summary>
        /// Invokes all the init actions that are part of this graph.
        /// Init actions are present and can be invoked <b>only once</b> after the screen/page is opened.
        /// </summary>
        public async Task<Status> InvokeInitActionsAsync(string graphLabel)
        {
            Status shouldOperationBeContinued = await PerformOperationsAsync(_initActionsList, CommonStrings.InitAction, graphLabel);
            // The outcome of the init actions decides later whether refresh and exit actions run
            // at all.
            _isInitActionSuccess = shouldOperationBeContinued.IsSuccessful;
            return shouldOperationBeContinued;
        }

        /// <summary>
        /// Invokes all the refresh actions that are part of this graph.
        /// Refresh actions can be executed <b>multiple times</b> to get the latest state of the device.
        /// If they fail, the <see cref="DataPoints"/> are cleared.
        /// </summary>
        public async Task<Status> InvokeRefreshActionsAsync(string graphLabel)
        {
            var status = new Status(null, Velledex.CCS.Common.Status.StatusType.Information, true);
            // When the init actions failed, refresh is skipped and success is reported, so a
            // failed init does not also surface as a refresh failure.
            if (!_isInitActionSuccess)
            {
                return status;
            }

            // An empty refresh list counts as a successful refresh, which clears any earlier
            // failure.
            if (!_refreshActionsList.Any())
            {
                _isRefreshActionSuccess = true;
                return status;
            }

            Status shouldOperationBeContinued = await PerformOperationsAsync(_refreshActionsList, CommonStrings.RefreshAction, graphLabel);
            _isRefreshActionSuccess = shouldOperationBeContinued.IsSuccessful;
            if (!_isRefreshActionSuccess)
            {
                // After a failed refresh the collection is replaced rather than cleared. This
                // raises a change for DataPoints, so bindings drop the stale values.
                DataPoints = new ItemCollection<IDataPoint>();
            }

            return shouldOperationBeContinued;
        }

        /// <summary>
        /// Invokes all the exit actions that are part of this graph, if the init actions succeeded.
        /// Exit actions are present and can be invoked <b>only once</b> when the screen/page is closed.
        /// </summary>
        public async Task<Status> InvokeExitActionsAsync(string graphLabel)
        {
            // Exit actions run only if the init actions succeeded. In every case the list is then
            // emptied, so HasExitActions turns false and a second call does nothing.
            if (!_isInitActionSuccess)
            {
                _exitActionsList = Enumerable.Empty<IUidAction>();
                return new Status(null, Velledex.CCS.Common.Status.StatusType.Information, true);
            }

            Status shouldOperationBeContinued = await PerformOperationsAsync(_exitActionsList, CommonStrings.ExitAction, graphLabel);
            // The list is emptied even when an exit action fails, so exit actions are never
            // retried.
            _exitActionsList = Enumerable.Empty<IUidAction>();
            return shouldOperationBeContinued;
        }

        private string Format(IUidAction action, string actionType, string label)
        {
            if (action == null)
            {
                return string.Empty;
            }

            var actionDescription = " - " + actionType;
            // The graph's own Label takes precedence over the label argument. With neither set,
            // only the action type is returned.
            var graphLabel = Label;
            if (!string.IsNullOrEmpty(graphLabel))
            {
                return graphLabel + actionDescription;
            }

            if (string.IsNullOrEmpty(label))
            {
                return actionType;
            }

            return label + actionDescription;
        }

        public virtual void NotifyDataPointUpdated()
        {
            OnPropertyChanged("DataPoints");
        }

        public Task UpdateAxisVisibleRangeAsync(IAxisVisibleRange xAxisVisibleRange, IAxisVisibleRange yAxisVisibleRange)
        {
            // Axes with the primary ids are never updated here. Other axes are updated only when
            // the range's AxisId matches theirs.
            if (HorizontalAxis != null && !HorizontalAxis.Id.Equals("XPrimary") &&
                xAxisVisibleRange != null && xAxisVisibleRange.AxisId.Equals(HorizontalAxis.Id))
            {
                // The returned task is not awaited, so range updates run without being waited for,
                // and their exceptions are not observed here.
                HorizontalAxis.UpdateViewRangeAsync(xAxisVisibleRange.ViewMin, xAxisVisibleRange.ViewMax);
            }

            if (VerticalAxis != null && !VerticalAxis.Id.Equals("YPrimary") &&
                yAxisVisibleRange != null && yAxisVisibleRange.AxisId.Equals(VerticalAxis.Id))
            {
                VerticalAxis.UpdateViewRangeAsync(yAxisVisibleRange.ViewMin, yAxisVisibleRange.ViewMax);
            }

            return Task.CompletedTask;
        }
    }
}
