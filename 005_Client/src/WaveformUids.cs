using System;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.InformationModel.Data.UidModels;
using Velledex.CCS.Client.Implementation;

/// <summary>
/// Builds the waveform object that matches a waveform's type (XY, YT, horizontal, vertical).
/// </summary>
public static class WaveformUids
{
    /// <summary>
    /// The waveform object for the waveform's type; a type that could not be read, or one with no
    /// waveform object, throws a StatusException.
    /// </summary>
    public static IUidBaseWaveform Create(Waveform waveform, IModelContext modelContext, IUidAxisFactory axisFactory,
        IUidActionFactory actionFactory, IUidParameterFactory parameterFactory, SystemId systemId)
    {
        if (waveform == null) throw new ArgumentNullException(nameof(waveform));
        if (waveform.WaveformType == null || !waveform.WaveformType.Status.IsSuccessful)
        {
            throw new StatusException(new Status(ClientStatus.ItemIsNotAvailable, StatusType.Client, waveform.WaveformType?.Status, false), "The waveform type could not be read.");
        }
        switch (waveform.WaveformType.AttributeValue)
        {
            case WaveFormTypeEnum.Xy:
                return new XyWaveformUid(waveform, modelContext, axisFactory, actionFactory, parameterFactory, systemId);
            case WaveFormTypeEnum.Yt:
                return new WaveformUid(waveform, modelContext, axisFactory, actionFactory, parameterFactory, systemId);
            case WaveFormTypeEnum.Horizontal:
                return new HorizontalWaveformUid(waveform, modelContext, axisFactory, actionFactory, parameterFactory, systemId);
            case WaveFormTypeEnum.Vertical:
                return new VerticalWaveformUid(waveform, modelContext, axisFactory, actionFactory, parameterFactory, systemId);
            default:
                throw new StatusException(new Status(ClientStatus.InterfaceNotSupported, StatusType.Client, false), "No waveform object for type " + waveform.WaveformType.AttributeValue);
        }
    }
}
