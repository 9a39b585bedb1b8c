/*
 * Tracks loading and editing flags and the selected waveform, and exposes a command to start
 * editing data points.
 */
using System.Windows.Input;

namespace Velledex.DeviceUI.UidRenderer.Common.Interfaces
{
    public interface IWaveformListViewModel
    {
        bool IsEditing { get; set; }
        bool IsLoading { get; set; }
        bool IsReadyForEdit { get; set; }
        ICommand InitEditDataPointsCommand { get; }
        IWaveformViewModel Selected { get; set; }
    }
}
