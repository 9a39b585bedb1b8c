/*
 * Picks a line color, as a uint, for a waveform from its order index.
 */
namespace Velledex.DeviceUI.UidRenderer.Common.Interfaces
{
    public interface IWaveformLineColorPicker
    {
        uint GetLineColorHexCodeAssignment(IWaveformViewModel waveform, int waveformOrderIndex);
    }
}
