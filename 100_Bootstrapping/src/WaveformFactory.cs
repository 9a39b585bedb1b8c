/*
 * Creates waveform objects from waveform tokens by delegating to WaveformUids.Create with the
 * axis, action and parameter factories held since construction, plus the per-call model context
 * and system id.
 */
using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data.UidModels;
using Velledex.CCS.InformationModel.Interfaces;

/// <summary>
/// Creates the four waveform kinds; all share the same axis, action and parameter factories.
/// </summary>
public class WaveformFactory : IUidWaveformFactory
{
    /// <summary>
    /// The axis, action and parameter factories are stored once and reused for every waveform; the
    /// factory itself keeps no per-waveform state.
    /// </summary>
    private readonly IUidAxisFactory _axisFactory;
    private readonly IUidActionFactory _actionFactory;
    private readonly IUidParameterFactory _parameterFactory;

    public WaveformFactory( IUidAxisFactory axisFactory, IUidActionFactory actionFactory, IUidParameterFactory parameterFactory)
    {
        _axisFactory = axisFactory;
        _actionFactory = actionFactory;
        _parameterFactory = parameterFactory;
    }

    /// <summary>
    /// Each create method builds the waveform object that matches the token's waveform type.
    /// </summary>
    public IUidBaseWaveform CreateUidBaseWaveform( Waveform waveformToken, IModelContext modelContext, SystemId id )
    {
        return WaveformUids.Create( waveformToken, modelContext, _axisFactory, _actionFactory, _parameterFactory, id );
    }

    /// <summary>
    /// The view, edit and edit-view methods make exactly the same call as CreateUidBaseWaveform, so
    /// the method used does not change the result; only the token, context and id passed in do.
    /// </summary>
    public IUidBaseWaveform CreateUidBaseWaveformView( Waveform waveformToken, IModelContext modelContext, SystemId id )
    {
        return WaveformUids.Create( waveformToken, modelContext, _axisFactory, _actionFactory, _parameterFactory, id );
    }

    public IUidBaseWaveform CreateUidBaseWaveformEdit( Waveform waveformToken, IModelContext modelContext, SystemId id )
    {
        return WaveformUids.Create( waveformToken, modelContext, _axisFactory, _actionFactory, _parameterFactory, id );
    }

    public IUidBaseWaveform CreateUidBaseWaveformEditView( Waveform waveformToken, IModelContext modelContext, SystemId id )
    {
        return WaveformUids.Create( waveformToken, modelContext, _axisFactory, _actionFactory, _parameterFactory, id );
    }
}
