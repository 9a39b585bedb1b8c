/*
 * Builds a vertical waveform view from a Waveform model. It reads the X data points once, in the
 * constructor, and hands out that same list afterwards.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data.UidModels;

public class VerticalWaveformUid : WaveformBase, IUidVerticalWaveform
{
    private readonly ResultList<object> uidDataPointXValues;

    public VerticalWaveformUid(Waveform baseUidModel,
        IModelContext context,
        IUidAxisFactory axisFactory,
        IUidActionFactory actionFactory,
        IUidParameterFactory parameterFactory,
        SystemId systemId)
        :
        base(baseUidModel, context, axisFactory, actionFactory, parameterFactory, systemId)
    {
        // If the model's X values were not read successfully, the code creates an empty list that
        // carries the model's status plus ClientStatus.NoDataReceived, so callers get a failed
        // list rather than null.
        if (baseUidModel.DataPointsXValues.Status.IsSuccessful)
        {
            uidDataPointXValues = CreateValueList(baseUidModel.DataPointsXValues.AttributeValue);
        }
        else
        {
            uidDataPointXValues = new ResultList<object>();
            uidDataPointXValues.SetStatusFailure(baseUidModel.DataPointsXValues.Status, ClientStatus.NoDataReceived);
        }
    }

    /// <summary>
    /// Returns the stored instance, so every caller shares one list.
    /// </summary>
    public ResultList<object> GetDataPointXValueList()
    {
        return uidDataPointXValues;
    }
}
