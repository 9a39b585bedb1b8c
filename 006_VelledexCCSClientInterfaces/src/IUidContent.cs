/*
 * The minimal base for UID layout content, which carries only a model context.
 */
namespace Velledex.CCS.Client.Interfaces
{
    public interface IUidContent
    {
        IModelContext ModelContext { get; }
    }
}
