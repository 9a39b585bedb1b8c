using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces;
using System;
using System.Collections.Generic;

/// <summary>
/// The left side of a relation is read from the "RelationDominantParameters" attribute; the right
/// side and the shared subscription plumbing come from RelationBase.
/// </summary>
public class LeftRelation : RelationBase, IRefreshRelation, IRelation
{
    public LeftRelation(Node nodeData, IActivityManager activityManager, ISubscriptionActivityManager subscriptionActivityManager,
        IRelationsParameterFactory relationsParameterFactory, ILogger logger, IModelContext modelContext, SystemId systemId)
        :
        base(nodeData, activityManager, subscriptionActivityManager, relationsParameterFactory, logger, modelContext, systemId)
    {
    }

    /// <summary>
    /// Each node id in the attribute becomes its own SingleResult, so one parameter failing to
    /// build does not fail the whole list.
    /// </summary>
    public ResultList<IRelationsParameter> GetAllLeftParameters()
    {
        return ReadRelationsParameters("RelationDominantParameters");
    }

    /// <summary>
    ///     Subscribes to changes in the list of RelationsParameters.
    /// </summary>
    /// <param name="hostCallback">Object to call with published data.</param>
    /// <param name="hostState">State that will be supplied when the call is made.</param>
    /// <returns>SubscriptionId that will be returned with published data.</returns>
    public SingleResult<SubscriptionId> SubscribeToLeftParameterList(IPublishing<PublishLeftParameterListResult, SubscribeToModelGoneResult> hostCallback, object hostState)
    {
        if (hostCallback == null)
        {
            throw new ArgumentNullException("hostCallback", "hostCallback cannot be null");
        }

        // The attribute name given here must match the case label in Publish and the check in
        // NotifySubscriptionGone, or published data and gone notices go to the right-side handler
        // instead.
        return Subscriptions.Subscribe<PublishLeftParameterListResult>("RelationDominantParameters", hostCallback, hostState);
    }

    /// <summary>
    /// This is the callback method that is called by a subscription helper object, to inform the client
    /// that the subscription has gone.
    /// Takes the given subscription gone result and delegates it up to the subscription manager.
    /// </summary>
    /// <param name="subscriptionGoneResult">The structure containing all of the information about why the subscription is gone.</param>
    public override void NotifySubscriptionGone(SubscriptionGoneResult subscriptionGoneResult)
    {
        // Notices for any other attribute are passed to the base class, which treats them as
        // right-side list subscriptions.
        if (subscriptionGoneResult.AttributeName == "RelationDominantParameters")
        {
            Subscriptions.NotifySubscriptionGone<PublishLeftParameterListResult>(subscriptionGoneResult);
        }
        else
        {
            base.NotifySubscriptionGone(subscriptionGoneResult);
        }

    }

    /// <summary>
    /// This is the callback method that is called by a subscription helper object, to inform the client
    /// that the subscription has data (i.e. it has published).
    /// Takes the given PublishResult object and delegates it up to the subscription manager.
    /// </summary>
    /// <param name="publishResult">The structure containing all of the published information (SubscriptionId and underlying data).</param>
    public override void Publish(PublishResult publishResult)
    {
        if (publishResult == null)
        {
            throw new ArgumentNullException("publishResult", "Must provide a valid publishResult");
        }

        switch (publishResult.AttributeName)
        {
            case "RelationDominantParameters":
                // If the published data is not a sequence of node ids, the caller gets an empty
                // list marked ErrorInModel rather than an exception.
                Subscriptions.Publish<PublishLeftParameterListResult>(publishResult, (data) =>
                {
                    PublishLeftParameterListResult result = new PublishLeftParameterListResult();
                    result.RelationsParameterList = new ResultList<IRelationsParameter>();
                    if (data is IEnumerable<NodeId> nodeIds)
                    {
                        foreach (var nodeId in nodeIds)
                        {
                            result.RelationsParameterList.AddSingleResult(CreateRelationsParameter(nodeId));
                        }
                    }
                    else
                    {
                        result.RelationsParameterList.SetStatusFailure(null, ClientStatus.ErrorInModel);
                    }

                    return result;
                });
                break;
            default:
                base.Publish(publishResult);
                break;
        }


    }
}
