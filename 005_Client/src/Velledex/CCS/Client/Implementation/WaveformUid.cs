using System;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data.UidModels;

namespace Velledex.CCS.Client.Implementation
{
    /// <summary>
    /// A waveform UID that gives access to the waveform data.
    /// </summary>
    public class WaveformUid : WaveformBase, IUidYtWaveform
    {
        /// <summary>
        /// The UID model object
        /// </summary>
        private readonly Waveform _uidModel;

        /// <summary>
        /// The list of Y Values for the Data Points.
        /// </summary>
        private readonly ResultList<object> _dataPointYValueList;

        /// <summary>
        /// Initializes a new instance of the <see cref="WaveformUid"/> class.
        /// </summary>
        /// <param name="uidModel">The UID model object.</param>
        /// <param name="modelContext">The model context.</param>
        /// <param name="axisFactory">The axis factory.</param>
        /// <param name="actionFactory">The action factory.</param>
        /// <param name="parameterFactory">The parameter factory.</param>
        /// <param name="systemId">The System Identifier.</param>
        public WaveformUid(Waveform uidModel, IModelContext modelContext, IUidAxisFactory axisFactory, IUidActionFactory actionFactory, IUidParameterFactory parameterFactory, SystemId systemId) :
            base(uidModel, modelContext, axisFactory, actionFactory, parameterFactory, systemId)
        {
            _uidModel = uidModel;

            // The Y values are read once here, and GetDataPointYValueList never rereads the model.
            if (uidModel.DataPointsYValues.Status.IsSuccessful)
            {
                _dataPointYValueList = CreateValueList(uidModel.DataPointsYValues.AttributeValue);
            }
            else
            {
                // On failure an empty list is kept rather than null. It carries the model status
                // and ListIsNotAvailable, so callers check the list status before reading items.
                _dataPointYValueList = new ResultList<object>();
                _dataPointYValueList.SetStatusFailure(uidModel.DataPointsYValues.Status, ClientStatus.ListIsNotAvailable);
            }
        }

        /// <summary>
        /// Returns the list of Y Values for the Data Points.
        /// </summary>
        /// <returns>The list of Y Values for the Data Points.</returns>
        public ResultList<object> GetDataPointYValueList()
        {
            // The same list instance is returned on every call, so all callers share it.
            return _dataPointYValueList;
        }

        /// <summary>
        /// Returns the Number of points in this waveform.
        /// </summary>
        /// <returns>The Number of points in this waveform</returns>
        public SingleResult<int> GetNumberOfPoints()
        {
            // Convert.ToInt32 rounds a fractional value to the nearest even number, so 2.5 gives 2
            // and 3.5 gives 4. A null value gives 0, and a value outside the int range throws
            // OverflowException.
            return _uidModel.NumberOfPoints.Status.IsSuccessful ? new SingleResult<int>(Convert.ToInt32(_uidModel.NumberOfPoints.AttributeValue)) : new SingleResult<int>(_uidModel.NumberOfPoints.Status, ClientStatus.ItemIsNotAvailable);
        }

        /// <summary>
        /// Returns the waveform increment.
        /// </summary>
        /// <returns>The waveform increment.</returns>
        public SingleResult<object> GetXIncrement()
        {
            // The value is passed on as object without conversion, unlike the point count. The
            // status is read afresh on each call, as it is for the initial X value.
            return _uidModel.XIncrement.Status.IsSuccessful ? new SingleResult<object>(_uidModel.XIncrement.AttributeValue) : new SingleResult<object>(_uidModel.XIncrement.Status, ClientStatus.ItemIsNotAvailable);
        }

        /// <summary>
        /// Returns the initial X value of this waveform.
        /// </summary>
        /// <returns>The initial X value of this waveform.</returns>
        public SingleResult<object> GetXInitial()
        {
            return _uidModel.XInitial.Status.IsSuccessful ? new SingleResult<object>(_uidModel.XInitial.AttributeValue) : new SingleResult<object>(_uidModel.XInitial.Status, ClientStatus.ItemIsNotAvailable);
        }
    }
}
