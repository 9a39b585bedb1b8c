/*
 * Typed layout whose GetContent returns T, which must be an IUidContent.
 */
namespace Velledex.CCS.Client.Interfaces
{
    using Common.Subscription.Interfaces;
    using Results;

    public interface IUidLayout<T> : IUidLayout where T : IUidContent
    {
        SingleResult<T> GetContent();
    }
}
