/*
 * A relation with a single left-side parameter, read directly or followed through a subscription,
 * alongside the right-side parameters inherited from IRelation.
 */
namespace Velledex.CCS.Client.Interfaces
{
    using Common.Subscription.Interfaces;
    using Results;

    public interface IUnitRelation : IRelation
    {
        SingleResult<IRelationsParameter> GetLeftParameter();

        SingleResult<SubscriptionId> SubscribeToLeftParameter(IPublishing<PublishLeftParameterResult,
            SubscribeToModelGoneResult> hostCallback, object hostState);
    }
}
