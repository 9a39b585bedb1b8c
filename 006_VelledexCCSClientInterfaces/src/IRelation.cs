/*
 * A relation node whose right-side parameters can be read once as a list or followed through a
 * subscription that publishes list updates to the host callback.
 */
namespace Velledex.CCS.Client.Interfaces
{
    using Common.Subscription.Interfaces;
    using Results;

    public interface IRelation : IBaseNode
    {
        ResultList<IRelationsParameter> GetAllRightParameters();

        SingleResult<SubscriptionId> SubscribeToRightParameterList(IPublishing<PublishRightParameterListResult,
            SubscribeToModelGoneResult> hostCallback, object hostState);
    }
}
