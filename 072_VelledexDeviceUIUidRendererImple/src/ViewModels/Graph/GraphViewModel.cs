/*
 * Presents a UID graph. It reads the graph's content into a horizontal axis and waveform view
 * models, gets a common X axis and the Y axes from the axis resolver, and coordinates
 * subscriptions, actions and zoom or pan across the waveforms. InitializeDataAsync must run first
 * and leaves the state at ReadyForSubscription; InitiateSubscriptionAsync then moves it to Ready.
 * The init, refresh and exit actions share ComplexItemActionState: after aborted init actions,
 * refresh and exit do nothing, and CanClose is true only when no action is running.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Graph
{
    /// <summary>
    /// A graph of the UID: its waveforms (XY, YT, vertical and horizontal lines) over a common X
    /// axis and the Y axes of the waveforms, with the waveforms' init, refresh and exit actions
    /// and the zoom and pan of the axes.
    /// </summary>
    public class GraphViewModel : ComplexItemViewModel, IGraphViewModel
    {
        private readonly IUidGraph uidGraph;
        private readonly IGraphAxisResolver axisResolver;
        private readonly IEventAggregator eventAggregator;
        private IAxisViewModel xAxis;
        private ICollection<IAxisViewModel> yAxes = new List<IAxisViewModel>();
        private IAxisViewModel horizontalAxis;
        private bool isPanningOrZoomingEnabled;
        private bool disposed;

        public GraphViewModel(IActionNotificationService hostActionNotificationService, IUidBase uid, ILogger logger, IEventAggregator eventAggregator, IGraphAxisResolver axisResolver)
            : base(hostActionNotificationService, logger)
        {
            // Any UID that is not an IUidGraph makes the constructor throw. The label, help,
            // validity and visibility read here may later be replaced by the content's values.
            uidGraph = uid as IUidGraph ?? throw new ArgumentException("uid is not of type IUidGraph!");
            this.axisResolver = axisResolver;
            this.eventAggregator = eventAggregator;
            Label = ExtractData(uidGraph.GetLabel(), string.Empty);
            Help = ExtractData(uidGraph.GetHelp(), string.Empty);
            Validity = ExtractData(uidGraph.GetValidity(), true);
            Visibility = ExtractData(uidGraph.GetVisibility(), true);
        }

        /// <summary>The refresh period of the waveforms in milliseconds.</summary>
        public uint CycleTime { get; private set; }

        public IAxisViewModel XAxis
        {
            get => xAxis;
            set => RaiseAndSetIfChanged(nameof(XAxis), ref xAxis, value);
        }

        public ICollection<IAxisViewModel> YAxes
        {
            get => yAxes;
            set => RaiseAndSetIfChanged(nameof(YAxes), ref yAxes, value);
        }

        public IAxisViewModel HorizontalAxis
        {
            get => horizontalAxis;
            set => RaiseAndSetIfChanged(nameof(HorizontalAxis), ref horizontalAxis, value);
        }

        /// <summary>
        /// One list instance is kept and refilled, so bindings to WaveformList stay valid across
        /// reloads.
        /// </summary>
        public WaveformListViewModel WaveformList { get; } = new WaveformListViewModel();

        public bool IsPanningOrZoomingEnabled
        {
            get => isPanningOrZoomingEnabled;
            set => RaiseAndSetIfChanged(nameof(IsPanningOrZoomingEnabled), ref isPanningOrZoomingEnabled, value);
        }

        /// <summary>The graph's content (null when it cannot be read).</summary>
        public IUidGraphContent GetLayoutContent()
        {
            var result = uidGraph.GetContent();
            // Returns null both when the read fails and when it succeeds without data.
            return result?.Status?.IsSuccessful == true ? result.Data : null;
        }

        /// <summary>
        /// Reads the content: label, help, cycle time and size, the horizontal axis and a view
        /// model of each waveform (read in turn); then works out the common X axis and the Y axes.
        /// </summary>
        public async Task<Status> InitializeDataAsync()
        {
            State = ItemState.Initializing;
            var content = GetLayoutContent();
            // Without content, the graph goes to the Error state with ErrorLoading set and reports
            // failure.
            if (content == null)
            {
                State = ItemState.Error;
                SetErrorState(ErrorState.ErrorLoading, true);
                return new Status(null, StatusType.Failure, false);
            }

            // The content's label and help replace the graph's only when they can be read;
            // otherwise the current values stay.
            Label = ExtractData(content.GetLabel(), Label);
            Help = ExtractData(content.GetHelp(), Help);
            // An unreadable cycle time defaults to 1000 ms, and an unreadable height or width
            // defaults to Medium.
            CycleTime = ExtractData(content.GetCycleTime(), 1000u);
            ChartHeightEnum = ExtractData(content.GetHeight(), HeightAndWidthEnum.Medium);
            ChartWidthEnum = ExtractData(content.GetWidth(), HeightAndWidthEnum.Medium);

            var factory = UidRendererServiceLocator.Instance.MainItemViewModelFactory;
            var axisResult = content.GetHorizontalAxis();
            if (axisResult?.Status?.IsSuccessful == true && axisResult.Data != null)
            {
                HorizontalAxis = factory.CreateItemViewModel((IUidBase)axisResult.Data) as IAxisViewModel;
                if (HorizontalAxis != null)
                {
                    // The horizontal axis is read before the waveforms, so its data is ready when
                    // the resolver works out the X axis.
                    await HorizontalAxis.InitializeDataAsync();
                }
            }

            // The list is cleared first, so calling this method again does not duplicate
            // waveforms.
            WaveformList.Clear();
            var waveforms = content.GetWaveformList();
            if (waveforms?.Status?.IsSuccessful == true)
            {
                // Failed or empty results are skipped, as are items whose view model is not a
                // waveform view model.
                foreach (var waveform in waveforms.ItemsList.Where(result => result?.Status?.IsSuccessful == true && result.Data != null))
                {
                    if (factory.CreateItemViewModel(waveform.Data) is IWaveformViewModel waveformViewModel)
                    {
                        var item = (IItemViewModel)waveformViewModel;
                        item.IsReadOnly = IsReadOnly;
                        item.View = View;
                        (waveformViewModel as ItemViewModel)?.SetErrorNotificationCallback(this);
                        // Each waveform's data is read before it is added, one waveform at a time,
                        // so the list keeps the content's order and holds only read waveforms.
                        await waveformViewModel.InitializeDataAsync();
                        WaveformList.Add(waveformViewModel);
                    }
                }
            }

            // Without a resolver, the X axis is null and the Y axes are empty.
            XAxis = axisResolver?.GetXAxisFromWaveformList(WaveformList, HorizontalAxis);
            YAxes = axisResolver?.GetYAxes(WaveformList) ?? new List<IAxisViewModel>();
            // Every waveform gets the same X axis, so all of them share one horizontal scale.
            foreach (var waveform in WaveformList.ToList())
            {
                waveform.SetHorizontalAxis(XAxis);
            }

            State = ItemState.ReadyForSubscription;
            return new Status(null, StatusType.Success, true);
        }

        public async Task<Status> InitiateSubscriptionAsync()
        {
            State = ItemState.Subscribing;
            // The subscriptions of all waveforms and the horizontal axis start together. State
            // becomes Ready once all have completed, whatever statuses they return.
            var subscriptions = WaveformList.ToList().Select(waveform => waveform.InitiateSubscriptionAsync()).ToList();
            if (HorizontalAxis != null)
            {
                subscriptions.Add(HorizontalAxis.InitiateSubscriptionAsync());
            }

            await Task.WhenAll(subscriptions);
            State = ItemState.Ready;
            return new Status(null, StatusType.Success, true);
        }

        public async Task<Status> UnsubscribeAsync()
        {
            // Unsubscribing works like subscribing: all start together, and the result is success
            // once all have completed.
            var unsubscriptions = WaveformList.ToList().Select(waveform => waveform.UnsubscribeAsync()).ToList();
            if (HorizontalAxis != null)
            {
                unsubscriptions.Add(HorizontalAxis.UnsubscribeAsync());
            }

            await Task.WhenAll(unsubscriptions);
            return new Status(null, StatusType.Success, true);
        }

        /// <summary>Runs the waveforms' init actions, then their refresh actions.</summary>
        public override async Task InvokeInitActionsAsync()
        {
            ComplexItemActionState = ComplexItemActionState.InitActionRunning;
            bool succeeded = true;
            // Only WaveformViewModel instances run actions. They run one after another with the
            // graph's label, and every one runs even after an earlier one fails.
            foreach (var waveform in WaveformList.OfType<WaveformViewModel>().ToList())
            {
                succeeded &= (await waveform.InvokeInitActionsAsync(Label)).IsSuccessful;
            }

            // A single failure leaves the state at InitActionAborted, which then stops the refresh
            // below and any later exit actions.
            ComplexItemActionState = succeeded ? ComplexItemActionState.NoActionRunning : ComplexItemActionState.InitActionAborted;
            SetErrorState(succeeded ? ErrorState.NoError : ErrorState.ErrorInitAction, true);
            // Refresh is always requested after init and returns at once when init was aborted.
            await InvokeRefreshActionsAsync(true);
        }

        /// <summary>Runs the waveforms' refresh actions and reads their data again.</summary>
        public override async Task InvokeRefreshActionsAsync(bool isCallFromInit)
        {
            if (ComplexItemActionState == ComplexItemActionState.InitActionAborted)
            {
                return;
            }

            // For each waveform, its refresh actions run and then its data is read again, in list
            // order, before the state returns to NoActionRunning.
            ComplexItemActionState = ComplexItemActionState.RefreshActionRunning;
            foreach (var waveform in WaveformList.OfType<WaveformViewModel>().ToList())
            {
                await waveform.InvokeRefreshActionsAsync(Label);
                await waveform.UpdateWaveformDataAsync();
            }

            ComplexItemActionState = ComplexItemActionState.NoActionRunning;
        }

        /// <summary>Runs the waveforms' exit actions (not after aborted init actions).</summary>
        public override async Task InvokeExitActionsAsync()
        {
            if (ComplexItemActionState == ComplexItemActionState.InitActionAborted)
            {
                return;
            }

            ComplexItemActionState = ComplexItemActionState.ExitActionRunning;
            bool succeeded = true;
            // Only waveforms that have exit actions take part.
            foreach (var waveform in WaveformList.OfType<WaveformViewModel>().Where(waveform => waveform.HasExitActions).ToList())
            {
                succeeded &= (await waveform.InvokeExitActionsAsync(Label)).IsSuccessful;
            }

            SetErrorState(succeeded ? ErrorState.NoError : ErrorState.ErrorExitAction, true);
            // The state returns to NoActionRunning whether or not the exit actions succeeded.
            ComplexItemActionState = ComplexItemActionState.NoActionRunning;
        }

        /// <summary>The graph can close when none of its actions runs.</summary>
        public override Task<bool> CanClose()
        {
            // Any running action blocks closing, and so does an aborted init, because
            // InitActionAborted is not NoActionRunning.
            return Task.FromResult(ComplexItemActionState == ComplexItemActionState.NoActionRunning);
        }

        /// <summary>
        /// The user zoomed or panned: each waveform takes the X range and the range of its own Y
        /// axis (by axis id).
        /// </summary>
        public void NotifyZoomPanEvent(IAxisVisibleRange xAxisVisibleRange, IEnumerable<IAxisVisibleRange> yAxisVisibleRanges)
        {
            // Null Y ranges count as an empty list. Each waveform takes the first range whose
            // AxisId matches its vertical axis id, or null if none matches.
            var yRanges = yAxisVisibleRanges?.ToList() ?? new List<IAxisVisibleRange>();
            foreach (var waveform in WaveformList.ToList())
            {
                var yRange = yRanges.FirstOrDefault(range => range.AxisId == waveform.VerticalAxis?.Id);
                // Updates are started without being awaited, so this method returns before the
                // waveforms have applied their new ranges.
                _ = waveform.UpdateAxisVisibleRangeAsync(xAxisVisibleRange, yRange);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Dispose does nothing after the first call.
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                // Unsubscribing is started on a worker thread and is not awaited, so disposal goes
                // on without waiting for it.
                Task.Run(async () => await UnsubscribeAsync()).ConfigureAwait(false);
                foreach (var waveform in WaveformList.ToList())
                {
                    waveform.Dispose();
                }

                WaveformList.Clear();
            }

            // The flag is set before the base class disposes.
            disposed = true;
            base.Dispose(disposing);
        }
    }
}
