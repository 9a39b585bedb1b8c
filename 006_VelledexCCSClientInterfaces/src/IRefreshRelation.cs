/*
 * A relation that adds left-side parameters to the right-side ones from IRelation, readable as a
 * list or followed through a subscription to that list.
 */
namespace Velledex.CCS.Client.Interfaces
{
    using Common.Subscription.Interfaces;
    using Results;

    public interface IRefreshRelation : IRelation
    {
        ResultList<IRelationsParameter> GetAllLeftParameters();

        SingleResult<SubscriptionId> SubscribeToLeftParameterList(IPublishing<PublishLeftParameterListResult,
            SubscribeToModelGoneResult> hostCallback, object hostState);
    }
}
