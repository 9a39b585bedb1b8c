/*
 * A bookmarkable graph layout whose content is IUidGraphContent, adding label, help, validity and
 * visibility.
 */
namespace Velledex.CCS.Client.Interfaces
{
    using Results;

    public interface IUidGraph : IUidLayout<IUidGraphContent>, IBookmarkable
    {
        SingleResult<string> GetLabel();
        SingleResult<string> GetHelp();
        SingleResult<bool> GetValidity();
        SingleResult<bool> GetVisibility();
    }
}
