/*
 * Waveform variant that gives data points as X values only and key points as both X and Y.
 */
namespace Velledex.CCS.Client.Interfaces
{
    using Results;

    public interface IUidVerticalWaveform : IUidBaseWaveform
    {
        ResultList<object> GetDataPointXValueList();
        ResultList<object> GetKeyPointXValueList();
        ResultList<object> GetKeyPointYValueList();
    }
}
