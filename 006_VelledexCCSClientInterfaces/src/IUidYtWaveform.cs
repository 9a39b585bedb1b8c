/*
 * Waveform variant with Y-only data points, X and Y key points, a point count, an initial X and an
 * X increment.
 */
namespace Velledex.CCS.Client.Interfaces
{
    using Results;

    public interface IUidYtWaveform : IUidBaseWaveform
    {
        ResultList<object> GetDataPointYValueList();
        ResultList<object> GetKeyPointXValueList();
        ResultList<object> GetKeyPointYValueList();
        SingleResult<int> GetNumberOfPoints();
        SingleResult<object> GetXIncrement();
        SingleResult<object> GetXInitial();
    }
}
