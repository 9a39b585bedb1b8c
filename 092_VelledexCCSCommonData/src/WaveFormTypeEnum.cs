/*
 * Waveform kinds valued by position, from Xy at 0 to Sample at 7.
 */
namespace Velledex.CCS.Common.Data
{
    public enum WaveFormTypeEnum
    {
        Xy,
        Yt,
        Horizontal,
        Vertical,
        None,
        Data,
        Burst,
        Sample,
    }
}
