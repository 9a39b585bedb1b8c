/*
 * An image node that resolves its linked UID item and lets a host subscribe to that link,
 * receiving PublishLinkResult updates.
 */
namespace Velledex.CCS.Client.Interfaces
{
    using Results;
    using Common.Subscription.Interfaces;

    public interface IImage : IBaseNode
    {
        SingleResult<IUidBase> GetLink();
        SingleResult<SubscriptionId> SubscribeToLink(IPublishing<PublishLinkResult, SubscribeToModelGoneResult> hostCallback,
            object state);
    }
}
