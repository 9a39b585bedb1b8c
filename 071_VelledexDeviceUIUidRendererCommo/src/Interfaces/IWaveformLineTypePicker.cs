/*
 * Picks a LineTypeEnum for a waveform, given its order index among waveforms.
 */
using Velledex.CCS.Common.Data;

namespace Velledex.DeviceUI.UidRenderer.Common.Interfaces
{
    public interface IWaveformLineTypePicker
    {
        LineTypeEnum GetLineTypeAssignment(IWaveformViewModel waveform, int waveformOrderIndex);
    }
}
