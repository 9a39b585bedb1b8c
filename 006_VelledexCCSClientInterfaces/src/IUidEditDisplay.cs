/*
 * A bookmarkable edit-display layout whose content is IUidEditDisplayContent, adding label, help,
 * validity and visibility.
 */
namespace Velledex.CCS.Client.Interfaces
{
    using Results;

    public interface IUidEditDisplay : IUidLayout<IUidEditDisplayContent>, IBookmarkable
    {
        SingleResult<string> GetLabel();
        SingleResult<string> GetHelp();
        SingleResult<bool> GetValidity();
        SingleResult<bool> GetVisibility();
    }
}
