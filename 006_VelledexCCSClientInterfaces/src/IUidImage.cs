/*
 * An image that is both a UID item and bookmarkable, adding an inline flag.
 */
namespace Velledex.CCS.Client.Interfaces
{
    public interface IUidImage : IUidBase, IImage, IBookmarkable
    {
        Results.SingleResult<bool> GetInline();
    }
}
