/*
 * Wraps a Waveform in an IUidBaseWaveform for a context and system; the four methods share one
 * signature and differ only by name: plain, view, edit and edit-view.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data.UidModels;

public interface IUidWaveformFactory
{
    IUidBaseWaveform CreateUidBaseWaveform(Waveform waveform, IModelContext modelContext, SystemId systemId);
    IUidBaseWaveform CreateUidBaseWaveformView(Waveform waveform, IModelContext modelContext, SystemId systemId);
    IUidBaseWaveform CreateUidBaseWaveformEdit(Waveform waveform, IModelContext modelContext, SystemId systemId);
    IUidBaseWaveform CreateUidBaseWaveformEditView(Waveform waveform, IModelContext modelContext, SystemId systemId);
}
