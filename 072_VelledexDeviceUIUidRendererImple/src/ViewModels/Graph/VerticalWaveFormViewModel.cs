using Velledex.CCS.Async;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Graph
{
    /// <summary>
    /// VerticalWaveFormViewModel
    /// </summary>
    public partial class VerticalWaveFormViewModel : WaveformViewModel, IVerticalWaveformViewModel, IActionStateNotification
    {
        private ItemCollection<object> keyPointXValueList;
        private ItemCollection<object> keyPointYValueList;
        private ItemCollection<object> dataPointXValueList;
        private ItemCollection<object> editableDataPointXValueList;

        /// <summary>
        /// Gets or sets the key point x value list.
        /// </summary>
        /// <value>The key point x value list.</value>
        public ItemCollection<object> KeyPointXValueList
        {
            get
            {
                return keyPointXValueList;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref keyPointXValueList, value);
            }
        }

        /// <summary>
        /// Gets or sets the key point y value list.
        /// </summary>
        /// <value>The key point y value list.</value>
        public ItemCollection<object> KeyPointYValueList
        {
            get
            {
                return keyPointYValueList;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref keyPointYValueList, value);
            }
        }

        /// <summary>
        /// Gets or sets the data point x value list.
        /// </summary>
        /// <value>The data point x value list.</value>
        public ItemCollection<object> DataPointXValueList
        {
            get
            {
                return dataPointXValueList;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref dataPointXValueList, value);
            }
        }

        /// <summary>
        /// Gets or sets the editable data point x value list.
        /// </summary>
        /// <value>The editable data point x value list.</value>
        public ItemCollection<object> EditableDataPointXValueList
        {
            get
            {
                return editableDataPointXValueList;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref editableDataPointXValueList, value);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VerticalWaveFormViewModel" /> class.
        /// </summary>
        public VerticalWaveFormViewModel(
        IUidVerticalWaveform uid,
        IParameterDataPointFactory parameterDataPointFactory,
        IActionNotificationService hostActionNotificationService,
        ILogger logger) : base(uid, parameterDataPointFactory, hostActionNotificationService, logger)
        {
        }

        /// <summary>
        /// Initialize the wave form view model.
        /// </summary>
        public override async Task<Velledex.CCS.Common.Status.Status> InitializeDataAsync()
        {
            // The base status is returned unchanged, and the waveform parameter update runs
            // whatever that status is.
            var status = await base.InitializeDataAsync();

            await UpdateWaveformParametersAsync();

            return status;
        }

        /// <summary>
        /// Gets the key points.
        /// </summary>
        /// <returns></returns>
        protected override ICollection<IDataPoint> GetKeyPoints()
        {
            var dataList = new ItemCollection<IDataPoint>();

            // Key points are built only when both lists exist, are non-empty and have equal
            // counts; lists of different lengths give an empty collection rather than a pairing of
            // the shorter length.
            if (this.KeyPointXValueList != null && this.KeyPointYValueList != null &&
               this.KeyPointXValueList.Count == this.KeyPointYValueList.Count &&
               this.KeyPointXValueList.Count > 0 && this.KeyPointYValueList.Count > 0)
            {
                for (int i = 0; i < this.KeyPointXValueList.Count; i++)
                {
                    // The X and Y entries at the same index form one key point.
                    var dataPoint = new DataPointViewModel(this.KeyPointXValueList[i], this.KeyPointYValueList[i], this.Logger);
                    dataList.Add(dataPoint);
                }
            }

            return dataList;
        }

        /// <summary>
        /// Gets the data points.
        /// </summary>
        /// <returns></returns>
        protected override ICollection<IDataPoint> GetDataPoints()
        {
            var dataList = new ItemCollection<IDataPoint>();

            // Always yields exactly one point: only the first X entry is used, and 0 stands in
            // when the list is null or empty.
            var xvalue = this.DataPointXValueList != null && this.DataPointXValueList.Any() ? this.DataPointXValueList.FirstOrDefault() : 0;
            //Y value is 0 as it is 
            var dataPoint = new DataPointViewModel(xvalue, 0, this.Logger);
            dataList.Add(dataPoint);

            return dataList;
        }

        /// <summary>
        /// Gets the editable data points.
        /// </summary>
        /// <returns></returns>
        protected override ICollection<IDataPoint> GetEditableDataPoints()
        {
            return GetDataPoints(this.EditableDataPointXValueList, this.DataPointXValueList);
        }


        private ICollection<IDataPoint> GetDataPoints(ItemCollection<object> itemCollection, ItemCollection<object> dataPointCollection)
        {
            var dataList = new ItemCollection<IDataPoint>();

            // With a null or empty editable list, a single point at X = 0 is still returned, so
            // callers always get one editable point.
            object xvalue = 0;
            if (itemCollection != null && itemCollection.Any())
            {
                xvalue = itemCollection.FirstOrDefault();

                // Pairs the first editable entry with the first data point entry, matching the
                // single point built in GetDataPoints.
                var parameter = dataPointCollection.FirstOrDefault();

                // Assiging the editable y property with the y value of datapoint to refect its initial value
                if (xvalue is IParameterViewModel && parameter is IDataPointParameterValueChangedCallback)
                {
                    ((IParameterChangeNotification)xvalue).DataPointParameterValueChangedCallback = (IDataPointParameterValueChangedCallback)parameter;
                    ((IParameterDataPoint)parameter).DataPointUpdatedNotificationCallback = this;
                }
            }

            //Y value is 0 as it is 
            var dataPoint = new DataPointViewModel(xvalue, 0, this.Logger);
            dataList.Add(dataPoint);

            return dataList;
        }

        /// <summary>
        /// Updates the waveform data asynchronous.
        /// </summary>
        /// <returns></returns>
        public override async Task UpdateWaveformDataAsync()
        {
            await base.UpdateWaveformDataAsync();
        }

        /// <summary>
        /// Initializes the waveform data asynchronous.
        /// </summary>
        /// <returns></returns>
        public override async Task InitAndSubscribeEditableDataAsync()
        {
            // Editable data is loaded only after both the init and refresh actions succeeded;
            // otherwise this method does nothing.
            if (this._isInitActionSuccess && this._isRefreshActionSuccess)
            {
                await this.LoadWaveformParametersAsync(true);

                // Parameters are initialized before the editable points are built, so the link
                // between the editable value and its data point is made on initialized items.
                await this.InitializeParameterDataPointsAsync(this.EditableDataPointXValueList);

                // The cast holds because GetEditableDataPoints returns the ItemCollection built in
                // GetDataPoints; an override returning another collection type would throw
                // InvalidCastException here.
                this.EditableDataPoints = (ItemCollection<IDataPoint>)this.GetEditableDataPoints();

                // Not awaited, so this method returns before the subscription completes, and its
                // outcome does not reach this caller.
                this.SubscribeParameterDataPointsAsync(this.EditableDataPointXValueList).FireAndForget();
            }
        }

        /// <summary>
        /// Initializes the parameter data points asynchronous.
        /// </summary>
        protected override async Task PostComposeAsync()
        {
            // The three initializations run concurrently; WhenAll waits for all of them, and a
            // failure in any one is rethrown when awaited.
            await Task.WhenAll(new System.Collections.Concurrent.ConcurrentBag<Task>
            {
                this.InitializeParameterDataPointsAsync(this.DataPointXValueList),
                this.InitializeParameterDataPointsAsync(this.KeyPointXValueList),
                this.InitializeParameterDataPointsAsync(this.KeyPointYValueList)
            });
        }
    }
}
