using System;
using System.Collections.Generic;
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
    /// A Y-T waveform: a series of Y values at evenly spaced X values, the first at
    /// <see cref="XInitial"/> and each next one <see cref="XIncrement"/> further; its key points
    /// are X/Y pairs. The Y values can be edited.
    /// </summary>
    public class YtWaveFormViewModel : WaveformViewModel, IYtWaveformViewModel, IActionStateNotification, IDataPointUpdatedNotifcationCallback
    {
        private double xIncrement;
        private double xInitial;
        private int numberOfPoints;
        private ItemCollection<object> keyPointXValueList = new ItemCollection<object>();
        private ItemCollection<object> keyPointYValueList = new ItemCollection<object>();
        private ItemCollection<object> dataPointYValueList = new ItemCollection<object>();
        private ItemCollection<object> editableDataPointYValueList = new ItemCollection<object>();

        public YtWaveFormViewModel(IUidYtWaveform uid, IParameterDataPointFactory parameterDataPointFactory, IActionNotificationService hostActionNotificationService, ILogger logger)
            : base(uid, parameterDataPointFactory, hostActionNotificationService, logger)
        {
            if (uid == null)
            {
                throw new ArgumentNullException(nameof(uid));
            }
        }

        public double XIncrement
        {
            get => xIncrement;
            set => RaiseAndSetIfChanged(ref xIncrement, value);
        }

        public double XInitial
        {
            get => xInitial;
            set => RaiseAndSetIfChanged(ref xInitial, value);
        }

        public int NumberOfPoints
        {
            get => numberOfPoints;
            set => RaiseAndSetIfChanged(ref numberOfPoints, value);
        }

        public ItemCollection<object> KeyPointXValueList
        {
            get => keyPointXValueList;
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

        /// <summary>
        /// Reads the waveform (base), then the X scale (initial value, increment, number of
        /// points) and the waveform parameters.
        /// </summary>
        public override async Task<Status> InitializeDataAsync()
        {
            var status = await base.InitializeDataAsync();
            var uid = (IUidYtWaveform)UidBaseWaveform;
            XInitial = ToDouble(ExtractData(uid.GetXInitial()));
            XIncrement = ToDouble(ExtractData(uid.GetXIncrement()));
            NumberOfPoints = ExtractData(uid.GetNumberOfPoints(), 0);
            await UpdateWaveformParametersAsync();
            return status;
        }

        protected override ICollection<IDataPoint> GetKeyPoints()
        {
            var points = new ItemCollection<IDataPoint>();
            if (KeyPointXValueList == null || KeyPointYValueList == null || KeyPointXValueList.Count != KeyPointYValueList.Count)
            {
                return points;
            }

            for (var i = 0; i < KeyPointXValueList.Count; i++)
            {
                points.Add(new DataPointViewModel(KeyPointXValueList[i], KeyPointYValueList[i], Logger));
            }

            return points;
        }

        protected override ICollection<IDataPoint> GetDataPoints() => GetDataPoints(DataPointYValueList, null);

        protected override ICollection<IDataPoint> GetEditableDataPoints() => GetDataPoints(EditableDataPointYValueList, DataPointYValueList);

        /// <summary>
        /// The points of the Y values (at most <see cref="NumberOfPoints"/> when it is set), the
        /// i-th at X = XInitial + i * XIncrement. An editable Y value is linked to the data point
        /// at its index, which then tells this waveform of its changes.
        /// </summary>
        private ICollection<IDataPoint> GetDataPoints(ItemCollection<object> yValues, ItemCollection<object> dataPoints)
        {
            var points = new ItemCollection<IDataPoint>();
            if (yValues == null)
            {
                return points;
            }

            for (var i = 0; i < yValues.Count && (NumberOfPoints <= 0 || i < NumberOfPoints); i++)
            {
                if (dataPoints != null && i < dataPoints.Count && yValues[i] is IParameterViewModel editable && dataPoints[i] is IDataPointParameterValueChangedCallback changed)
                {
                    editable.DataPointParameterValueChangedCallback = changed;
                    ((IParameterDataPoint)changed).DataPointUpdatedNotificationCallback = this;
                }

                points.Add(new DataPointViewModel(XInitial + i * XIncrement, yValues[i], Logger));
            }

            return points;
        }

        /// <summary>After the init or refresh actions succeeded, reads the editable Y values again and follows them.</summary>
        public override async Task UpdateWaveformParametersAsync()
        {
            if (_isInitActionSuccess || _isRefreshActionSuccess)
            {
                await InitializeParameterDataPointsAsync(EditableDataPointYValueList);
                EditableDataPoints = (ItemCollection<IDataPoint>)GetEditableDataPoints();
                SubscribeParameterDataPointsAsync(EditableDataPointYValueList).FireAndForget();
            }
        }

        /// <summary>
        /// Once the init and refresh actions succeeded, reads the Y values from the node as
        /// editable parameters, builds the editable points and follows them.
        /// </summary>
        public override async Task InitAndSubscribeEditableDataAsync()
        {
            if (_isInitActionSuccess && _isRefreshActionSuccess)
            {
                EditableDataPointYValueList = await ExtractPointsFromListAsync(((IUidYtWaveform)UidBaseWaveform).GetDataPointYValueList(), true, NumberOfPoints) ?? EditableDataPointYValueList;
                await InitializeParameterDataPointsAsync(EditableDataPointYValueList);
                EditableDataPoints = (ItemCollection<IDataPoint>)GetEditableDataPoints();
                SubscribeParameterDataPointsAsync(EditableDataPointYValueList).FireAndForget();
            }
        }

        protected override async Task PostComposeAsync()
        {
            await Task.WhenAll(
                InitializeParameterDataPointsAsync(KeyPointXValueList),
                InitializeParameterDataPointsAsync(KeyPointYValueList),
                InitializeParameterDataPointsAsync(DataPointYValueList));
        }

        public override async Task UpdateWaveformDataAsync()
        {
            await base.UpdateWaveformDataAsync();
            await Task.WhenAll(
                SubscribeParameterDataPointsAsync(KeyPointXValueList),
                SubscribeParameterDataPointsAsync(KeyPointYValueList),
                SubscribeParameterDataPointsAsync(DataPointYValueList));
        }

        /// <summary>A number, or the value of a parameter, as double (0 when it is none).</summary>
        private static double ToDouble(object value)
        {
            if (value is IParameterDataPoint point)
            {
                value = point.Value?.Data;
            }

            return value != null && double.TryParse(value.ToString(), out var number) ? number : 0;
        }
    }
}
