using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data.UidModels;
using Velledex.CCS.InformationModel.Interfaces;

/// <summary>
/// Creates the four waveform kinds; all share the same content, action and parameter factories.
/// </summary>
public class WaveformFactory : IWaveformFactory
{
    private readonly IContentFactory _contentFactory;
    /// <summary>
    /// Typed on the base classes, so any action or parameter factory deriving from them can be
    /// supplied.
    /// </summary>
    private readonly UidActionFactoryBase _actionFactory;
    private readonly UidParameterFactoryBase _parameterFactory;

    public WaveformFactory( IContentFactory contentFactory, UidActionFactoryBase actionFactory, UidParameterFactoryBase parameterFactory)
    {
        _contentFactory = contentFactory;
        _actionFactory = actionFactory;
        _parameterFactory = parameterFactory;
    }

    /// <summary>
    /// The four create methods differ only in the concrete waveform class they build from the same
    /// token.
    /// </summary>
    public IUidBaseWaveform CreateDataWaveform( Waveform waveformToken, IModelContext modelContext, SystemId id )
    {
        return new DataWaveform( waveformToken, modelContext, _contentFactory, _actionFactory, _parameterFactory, id );
    }

    public IUidBaseWaveform CreateSampledWaveform( Waveform waveformToken, IModelContext modelContext, SystemId id )
    {
        return new SampledWaveform( waveformToken, modelContext, _contentFactory, _actionFactory, _parameterFactory, id );
    }

    public IUidBaseWaveform CreateMeasuredWaveform( Waveform waveformToken, IModelContext modelContext, SystemId id )
    {
        return new MeasuredWaveform( waveformToken, modelContext, _contentFactory, _actionFactory, _parameterFactory, id );
    }

    public IUidBaseWaveform CreateStoredWaveform( Waveform waveformToken, IModelContext modelContext, SystemId id )
    {
        return new StoredWaveform( waveformToken, modelContext, _contentFactory, _actionFactory, _parameterFactory, id );
    }
}
