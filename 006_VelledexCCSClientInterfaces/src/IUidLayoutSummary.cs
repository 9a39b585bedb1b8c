/*
 * A layout of IUidLayoutContent that also reports its own label, help, flags and browse path, and
 * returns its NodeId directly rather than in a SingleResult.
 */
namespace Velledex.CCS.Client.Interfaces
{
    using Results;

    public interface IUidLayoutSummary : IUidLayout<IUidLayoutContent>
    {
        SingleResult<string> GetLabel();

        SingleResult<string> GetHelp();

        SingleResult<bool> GetValidity();

        SingleResult<bool> GetReview();

        SingleResult<bool> GetVisibility();

        SingleResult<string> GetBrowsePath();

        InformationModel.Data.NodeId GetNodeId();
    }
}
