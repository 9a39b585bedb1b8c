/*
 * Builds an item view model for a given waveform UID model and returns it as the general
 * IItemViewModel type.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.Interfaces
{
    public interface IWaveformViewModelFactoryRegistry
    {
        IItemViewModel CreateViewModel(IUidBaseWaveform uidChartModel);
    }
}
