/*
 * A bookmarkable grid layout whose content is IUidGridContent, adding label, help, validity and
 * visibility.
 */
namespace Velledex.CCS.Client.Interfaces
{
    using Results;

    public interface IUidGrid : IUidLayout<IUidGridContent>, IBookmarkable
    {
        SingleResult<string> GetLabel();
        SingleResult<string> GetHelp();
        SingleResult<bool> GetValidity();
        SingleResult<bool> GetVisibility();
    }
}
