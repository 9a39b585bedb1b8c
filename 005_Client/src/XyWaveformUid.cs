/*
 * Builds an XY waveform view from a Waveform model. The X and Y data point lists are built once,
 * in the constructor, while the point count is read from the kept model each time it is requested.
 * A failed read becomes a list or result with a failure status instead of null.
 */
using System;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data.UidModels;

public class XyWaveformUid : WaveformBase, IUidXyWaveform
{
    /// <summary>
    /// Kept only so that GetNumberOfPoints can read NumberOfPoints on demand.
    /// </summary>
    private readonly Waveform uidWaveform;
    private readonly ResultList<object> uidDataPointXValueList;
    private readonly ResultList<object> uidDataPointYValueList;

    public XyWaveformUid(Waveform baseUidModel,
        IModelContext context,
        IUidAxisFactory axisFactory,
        IUidActionFactory actionFactory,
        IUidParameterFactory parameterFactory,
        SystemId systemId)
        :
        base(baseUidModel, context, axisFactory, actionFactory, parameterFactory, systemId)
    {
        uidWaveform = baseUidModel;
        if (baseUidModel.DataPointsXValues.Status.IsSuccessful)
        {
            uidDataPointXValueList = CreateValueList(baseUidModel.DataPointsXValues.AttributeValue);
        }
        else
        {
            uidDataPointXValueList = new ResultList<object>();
            uidDataPointXValueList.SetStatusFailure(baseUidModel.DataPointsXValues.Status, ClientStatus.NoDataReceived);
        }

        // X and Y are checked independently, so one list can succeed while the other carries
        // NoDataReceived.
        if (baseUidModel.DataPointsYValues.Status.IsSuccessful)
        {
            uidDataPointYValueList = CreateValueList(baseUidModel.DataPointsYValues.AttributeValue);
        }
        else
        {
            uidDataPointYValueList = new ResultList<object>();
            uidDataPointYValueList.SetStatusFailure(baseUidModel.DataPointsYValues.Status, ClientStatus.NoDataReceived);
        }
    }

    public ResultList<object> GetDataPointXValueList()
    {
        return uidDataPointXValueList;
    }

    public ResultList<object> GetDataPointYValueList()
    {
        return uidDataPointYValueList;
    }
    public SingleResult<int> GetNumberOfPoints()
    {
        // On success the attribute goes through Convert.ToInt32, so a long of 500 yields 500,
        // while a value outside int range throws OverflowException. On failure the model's status
        // is paired with AttributeNotAccessed.
        if (uidWaveform.NumberOfPoints.Status.IsSuccessful)
            return new SingleResult<int>(Convert.ToInt32(uidWaveform.NumberOfPoints.AttributeValue));
        else
            return new SingleResult<int>(uidWaveform.NumberOfPoints.Status, ClientStatus.AttributeNotAccessed);
    }
}
