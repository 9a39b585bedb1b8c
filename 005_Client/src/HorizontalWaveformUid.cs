/*
 * Wraps a waveform model's Y data points for a horizontal waveform and converts them once, when
 * the object is built, so every later read returns the same stored list. The constructor checks
 * the status of the model's Y values: on success the values go through CreateValueList from
 * WaveformBase, and on failure an empty list carries the model's status together with
 * NoDataReceived.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data.UidModels;

/// <summary>
/// A horizontal waveform: Y data points only, converted once in the constructor as the vertical
/// waveform's X points are.
/// </summary>
public class HorizontalWaveformUid : WaveformBase, IUidHorizontalWaveform
{
    private readonly ResultList<object> uidDataPointYValues;

    public HorizontalWaveformUid(Waveform baseUidModel,
        IModelContext context,
        IUidAxisFactory axisFactory,
        IUidActionFactory actionFactory,
        IUidParameterFactory parameterFactory,
        SystemId systemId)
        :
        base(baseUidModel, context, axisFactory, actionFactory, parameterFactory, systemId)
    {
        if (baseUidModel.DataPointsYValues.Status.IsSuccessful)
        {
            uidDataPointYValues = CreateValueList(baseUidModel.DataPointsYValues.AttributeValue);
        }
        else
        {
            // An empty list is still created, so the readonly field is set on both paths before it
            // is handed out.
            uidDataPointYValues = new ResultList<object>();
            uidDataPointYValues.SetStatusFailure(baseUidModel.DataPointsYValues.Status, ClientStatus.NoDataReceived);
        }
    }

    public ResultList<object> GetDataPointYValueList()
    {
        return uidDataPointYValues;
    }
}
