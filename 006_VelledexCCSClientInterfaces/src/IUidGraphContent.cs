/*
 * Content of a graph: one horizontal axis held on the content, while each IUidBaseWaveform in the
 * list carries its own vertical axis, plus cycle time, sizing, label, help and flags.
 */
namespace Velledex.CCS.Client.Interfaces
{
    using Common.Data;
    using Results;

    public interface IUidGraphContent : IUidContent
    {
        SingleResult<string> GetLabel();
        SingleResult<string> GetHelp();
        SingleResult<uint> GetCycleTime();
        SingleResult<IUidAxis> GetHorizontalAxis();

        ResultList<IUidBaseWaveform> GetWaveformList();

        SingleResult<HeightAndWidthEnum> GetHeight();

        SingleResult<HeightAndWidthEnum> GetWidth();

        SingleResult<bool> GetValidity();

        SingleResult<bool> GetVisibility();
    }
}
