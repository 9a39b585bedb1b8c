/*
 * A UID node whose items can be read as an IUidBase list or followed through a subscription that
 * publishes item updates.
 */
namespace Velledex.CCS.Client.Interfaces
{
    using Common.Subscription.Interfaces;
    using Results;

    public interface IUid : IBaseNode
    {
        ResultList<IUidBase> GetItems();

        SingleResult<SubscriptionId> SubscribeToItems(IPublishing<PublishItemsResult, SubscribeToModelGoneResult> callback, object state);
    }
}
