using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A model exposing methods to interact with a unit relation.
/// </summary>
public class RelationModel : RelationBase, IUnitRelation
{
    /// <summary>
    /// Initializes a new instance of the <see cref="RelationModel"/> class.
    /// </summary>
    /// <param name="node">                     The node represented by this relation.</param>
    /// <param name="activity">                 The activity manager, used to control group activity operations</param>
    /// <param name="subscriptionActivity">     Subscription activity manager</param>
    /// <param name="relationsParameterFactory">Reference to the relations parameter factory</param>
    /// <param name="logger">                   The logger.</param>
    /// <param name="modelContext">             The model context used to create this instance.</param>
    /// <param name="systemId">                 The system identifier of the Data Manager.</param>
    public RelationModel(Node node, IActivityManager activity, ISubscriptionActivityManager subscriptionActivity, IRelationsParameterFactory relationsParameterFactory, Velledex.CCS.Common.Logging.Interfaces.ILogger logger, IModelContext modelContext, SystemId systemId)
        : base(node, activity, subscriptionActivity, relationsParameterFactory, logger, modelContext, systemId)
    {

    }

    /// <summary>
    /// Gets the Left Parameter of the unit relation.
    /// </summary>
    /// <returns>The <see cref="SingleResult{IRelationsParameter}"/> representing the parameter. </returns>
    public SingleResult<IRelationsParameter> GetLeftParameter()
    {
        // The left parameter is read from the RelationDominantParameters attribute; subscription
        // and publishing use the same name, so all three must change together.
        var relationDominantParameterResult = this.GetAttribute("RelationDominantParameters");

        if (!relationDominantParameterResult.Status.IsSuccessful)
        {
            // A failed read keeps the attribute's own status, so callers can tell a read failure
            // from an empty relation.
            return new SingleResult<IRelationsParameter>(relationDominantParameterResult.Status, ClientStatus.Uninitialized);
        }

        var nodeIds = relationDominantParameterResult.Data.Value as IEnumerable<NodeId>;

        // Anything other than exactly one dominant node id, including an empty list or a value
        // that is not a node id sequence, is reported as uninitialized rather than picking one.
        if (nodeIds == null || nodeIds.Count() != 1)
        {
            return new SingleResult<IRelationsParameter>(relationDominantParameterResult.Status, ClientStatus.Uninitialized);
        }

        var nodeId = nodeIds.First();
        if (nodeId == null)
        {
            // A single null entry yields no status at all, unlike the two cases above.
            return new SingleResult<IRelationsParameter>(null, ClientStatus.Uninitialized);
        }

        return base.CreateRelationsParameter(nodeId);
    }

    /// <summary>
    /// Subscribes to the Left Parameter of the unit relation.
    /// </summary>
    /// <dev-status>
    /// Proven
    /// </dev-status>
    /// <param name="hostCallback">A non-null reference which represents the callback.</param>
    /// <param name="hostState">   The state that was used to create this subscription.</param>
    /// <returns>Returns a <see cref="SingleResult{SubscriptionId}"/> representing Subscription. </returns>
    /// <exception cref="ArgumentNullException"><paramref name="hostCallback"/> cannot be null.<br /></exception>
    public SingleResult<SubscriptionId> SubscribeToLeftParameter(IPublishing<PublishLeftParameterResult, SubscribeToModelGoneResult> hostCallback, object hostState)
    {
        // Checked here so a missing callback fails at once instead of when the first publication
        // arrives.
        if (hostCallback == null)
        {
            throw new ArgumentNullException(nameof(hostCallback), "hostCallback cannot be null");
        }

        return this.Subscriptions.Subscribe<PublishLeftParameterResult>("RelationDominantParameters", hostCallback, hostState);
    }

    /// <summary>
    /// Publish an event when the node's subscription has gone for some reason.
    /// </summary>
    /// <dev-status>
    /// Proven
    /// </dev-status>
    /// <param name="subscriptionGoneResult">A non-null reference which represents the <see cref="SubscriptionGoneResult"/>. </param>
    public override void NotifySubscriptionGone(SubscriptionGoneResult subscriptionGoneResult)
    {
        // Only the dominant-parameter attribute is handled here; every other attribute goes to the
        // base so its subscriptions are still notified.
        switch (subscriptionGoneResult.AttributeName)
        {
            case "RelationDominantParameters":
                {
                    this.Subscriptions.NotifySubscriptionGone<PublishLeftParameterResult>(subscriptionGoneResult);
                    break;
                }

            default:
                {
                    base.NotifySubscriptionGone(subscriptionGoneResult);
                    break;
                }
        }
    }

    /// <summary>
    /// Asynchronous notification from the publication engine when new attribute values
    /// are available that this model has subscribed for.
    /// </summary>
    /// <dev-status>
    /// Proven
    /// </dev-status>
    /// <param name="publishResult">A non-null reference of the publish result.</param>
    public override void Publish(PublishResult publishResult)
    {
        if (publishResult == null)
        {
            throw new ArgumentNullException(nameof(publishResult), "Must provide a valid publishResult");
        }

        // Routes the dominant-parameter publication through CreateLeftParameterResult so
        // subscribers get a parameter model, not raw node ids; other attributes fall through to
        // the base.
        switch (publishResult.AttributeName)
        {
            case "RelationDominantParameters":
                {
                    this.Subscriptions.Publish<PublishLeftParameterResult>(publishResult, this.CreateLeftParameterResult);
                    break;
                }

            default:
                {
                    base.Publish(publishResult);
                    break;
                }
        }
    }

    /// <summary>
    /// Creates the publish left parameter result.
    /// </summary>
    /// <dev-status>
    /// Proven
    /// </dev-status>
    /// <param name="value">The published value.</param>
    private PublishLeftParameterResult CreateLeftParameterResult(object value)
    {
        var publishedAttributeValue = new PublishLeftParameterResult();

        // The published value is expected to be the same node id sequence that GetLeftParameter
        // reads, and it is checked by the same rules.
        var nodeIds = value as IEnumerable<NodeId>;

        // A publication with zero or several ids, or with a non-sequence value, still yields a
        // result object, so subscribers are always called with an uninitialized parameter rather
        // than nothing.
        if (nodeIds == null || nodeIds.Count() != 1)
        {
            publishedAttributeValue.RelationsParameter = new SingleResult<IRelationsParameter>(null, ClientStatus.Uninitialized);
            return publishedAttributeValue;
        }

        var nodeId = nodeIds.First();
        if (nodeId == null)
        {
            publishedAttributeValue.RelationsParameter = new SingleResult<IRelationsParameter>(null, ClientStatus.Uninitialized);
            return publishedAttributeValue;
        }

        publishedAttributeValue.RelationsParameter = base.CreateRelationsParameter(nodeId);

        return publishedAttributeValue;
    }
}
