/*
 * Builds the point sets of a horizontal waveform from four value lists. Key points pair the X and
 * Y lists index by index, while the data and editable sets each shrink to one point at X = 0 taken
 * from the first entry. PostComposeAsync initializes the data and key lists. The editable list is
 * read from the UID node by InitAndSubscribeEditableDataAsync only after both the init and refresh
 * actions succeeded, and UpdateWaveformParametersAsync re-reads the list it already holds after
 * either one succeeded. In both paths the list is initialized before GetEditableDataPoints links
 * the editable parameter, and the subscription starts only after that, without being awaited.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velledex.CCS.Async;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Graph
{
    /// <summary>
    /// A horizontal waveform: a horizontal line at its (first) Y value, with X/Y key points; the
    /// line is edited through its Y value only (the vertical waveform's counterpart).
    /// </summary>
    public class HorizontalWaveFormViewModel : WaveformViewModel, IHorizontalWaveformViewModel, IActionStateNotification, IDataPointUpdatedNotifcationCallback
    {
        /// <summary>
        /// The two key lists are matched by index, so GetKeyPoints needs them to have equal counts.
        /// </summary>
        private ItemCollection<object> keyPointXValueList = new ItemCollection<object>();
        private ItemCollection<object> keyPointYValueList = new ItemCollection<object>();
        /// <summary>
        /// Only the first entry is plotted; any later entries are ignored by GetDataPoints.
        /// </summary>
        private ItemCollection<object> dataPointYValueList = new ItemCollection<object>();
        /// <summary>
        /// Only the first entry drives editing; it is filled by InitAndSubscribeEditableDataAsync,
        /// not by PostComposeAsync.
        /// </summary>
        private ItemCollection<object> editableDataPointYValueList = new ItemCollection<object>();

        public HorizontalWaveFormViewModel(IUidHorizontalWaveform uid, IParameterDataPointFactory parameterDataPointFactory, IActionNotificationService hostActionNotificationService, ILogger logger)
            : base(uid, parameterDataPointFactory, hostActionNotificationService, logger)
        {
            // The base constructor has already received uid when this check runs, so a null uid
            // reaches the base class first.
            if (uid == null)
            {
                throw new ArgumentNullException(nameof(uid));
            }
        }

        public ItemCollection<object> KeyPointXValueList
        {
            get => keyPointXValueList;
            // A change is raised only when a different collection is assigned; adding to or
            // removing from the current collection raises nothing here.
            set => RaiseAndSetIfChanged(ref keyPointXValueList, value);
        }

        public ItemCollection<object> KeyPointYValueList
        {
            get => keyPointYValueList;
            set => RaiseAndSetIfChanged(ref keyPointYValueList, value);
        }

        public ItemCollection<object> DataPointYValueList
        {
            get => dataPointYValueList;
            set => RaiseAndSetIfChanged(ref dataPointYValueList, value);
        }

        public ItemCollection<object> EditableDataPointYValueList
        {
            get => editableDataPointYValueList;
            set => RaiseAndSetIfChanged(ref editableDataPointYValueList, value);
        }

        public override async Task<Status> InitializeDataAsync()
        {
            // The base status is returned unchanged; UpdateWaveformParametersAsync does nothing
            // until an init or refresh action flag is set.
            var status = await base.InitializeDataAsync();
            await UpdateWaveformParametersAsync();
            return status;
        }

        protected override ICollection<IDataPoint> GetKeyPoints()
        {
            var points = new ItemCollection<IDataPoint>();
            // With 3 X values and 2 Y values the result is an empty collection; no partial pairing
            // is made.
            if (KeyPointXValueList == null || KeyPointYValueList == null || KeyPointXValueList.Count != KeyPointYValueList.Count)
            {
                return points;
            }

            for (var i = 0; i < KeyPointXValueList.Count; i++)
            {
                // For X [0, 10] and Y [5, 7] this gives the points (0, 5) and (10, 7).
                points.Add(new DataPointViewModel(KeyPointXValueList[i], KeyPointYValueList[i], Logger));
            }

            return points;
        }

        /// <summary>One point: the first Y value (0 when there is none) at X = 0.</summary>
        protected override ICollection<IDataPoint> GetDataPoints()
        {
            var yValue = DataPointYValueList != null && DataPointYValueList.Any() ? DataPointYValueList.First() : 0;
            return new ItemCollection<IDataPoint> { new DataPointViewModel(0, yValue, Logger) };
        }

        /// <summary>
        /// One editable point: the first editable Y value, linked to the first data point, which
        /// then tells this waveform of its changes.
        /// </summary>
        protected override ICollection<IDataPoint> GetEditableDataPoints()
        {
            // A null or empty list gives the same default point at Y = 0 as GetDataPoints.
            object yValue = 0;
            if (EditableDataPointYValueList != null && EditableDataPointYValueList.Any())
            {
                yValue = EditableDataPointYValueList.First();
                var dataPoint = DataPointYValueList?.FirstOrDefault();
                // The link is made only when the editable value is a parameter view model and the
                // first data point takes value-change callbacks; otherwise the point holds the raw
                // value. The cast below needs that data point to be an IParameterDataPoint as
                // well.
                if (yValue is IParameterViewModel editable && dataPoint is IDataPointParameterValueChangedCallback changed)
                {
                    editable.DataPointParameterValueChangedCallback = changed;
                    ((IParameterDataPoint)changed).DataPointUpdatedNotificationCallback = this;
                }
            }

            return new ItemCollection<IDataPoint> { new DataPointViewModel(0, yValue, Logger) };
        }

        /// <summary>After the init or refresh actions succeeded, reads the editable Y value again and follows it.</summary>
        public override async Task UpdateWaveformParametersAsync()
        {
            // Either flag is enough here, whereas InitAndSubscribeEditableDataAsync needs both.
            if (_isInitActionSuccess || _isRefreshActionSuccess)
            {
                await InitializeParameterDataPointsAsync(EditableDataPointYValueList);
                // This cast holds because GetEditableDataPoints always returns an ItemCollection.
                EditableDataPoints = (ItemCollection<IDataPoint>)GetEditableDataPoints();
                // The subscription runs unawaited, so the method returns before it completes.
                SubscribeParameterDataPointsAsync(EditableDataPointYValueList).FireAndForget();
            }
        }

        /// <summary>
        /// Once the init and refresh actions succeeded, reads the Y value from the node as an
        /// editable parameter, builds the editable point and follows it.
        /// </summary>
        public override async Task InitAndSubscribeEditableDataAsync()
        {
            if (_isInitActionSuccess && _isRefreshActionSuccess)
            {
                // When extraction yields null, the list held so far is kept.
                EditableDataPointYValueList = await ExtractPointsFromListAsync(((IUidHorizontalWaveform)UidBaseWaveform).GetDataPointYValueList(), true) ?? EditableDataPointYValueList;
                await InitializeParameterDataPointsAsync(EditableDataPointYValueList);
                EditableDataPoints = (ItemCollection<IDataPoint>)GetEditableDataPoints();
                SubscribeParameterDataPointsAsync(EditableDataPointYValueList).FireAndForget();
            }
        }

        protected override async Task PostComposeAsync()
        {
            // The three lists are initialized concurrently; the editable list is left to the
            // action-driven methods.
            await Task.WhenAll(
                InitializeParameterDataPointsAsync(DataPointYValueList),
                InitializeParameterDataPointsAsync(KeyPointXValueList),
                InitializeParameterDataPointsAsync(KeyPointYValueList));
        }
    }
}
