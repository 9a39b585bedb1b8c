/*
 * A UID item whose text is returned as an untyped object.
 */
namespace Velledex.CCS.Client.Interfaces
{
    using Results;

    public interface IUidText : IUidBase
    {
        SingleResult<object> GetText();
    }
}
