/*
 * Waveform variant that gives data points as Y values only and key points as both X and Y.
 */
namespace Velledex.CCS.Client.Interfaces
{
    using Results;

    public interface IUidHorizontalWaveform : IUidBaseWaveform
    {
        ResultList<object> GetDataPointYValueList();
        ResultList<object> GetKeyPointXValueList();
        ResultList<object> GetKeyPointYValueList();
    }
}
