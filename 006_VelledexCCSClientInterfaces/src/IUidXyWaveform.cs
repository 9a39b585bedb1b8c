/*
 * Waveform variant with X and Y lists for both data points and key points, plus a point count.
 */
namespace Velledex.CCS.Client.Interfaces
{
    using Results;

    public interface IUidXyWaveform : IUidBaseWaveform
    {
        ResultList<object> GetDataPointXValueList();
        ResultList<object> GetDataPointYValueList();
        ResultList<object> GetKeyPointXValueList();
        ResultList<object> GetKeyPointYValueList();
        SingleResult<int> GetNumberOfPoints();
    }
}
