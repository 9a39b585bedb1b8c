using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces;
using System;
using System.Collections.Generic;

/// <summary>
/// This is the base for relation nodes and handles the right side ("RelationDependentParameters"),
/// and it routes every publish and gone notice that a derived class does not claim.
/// </summary>
public class RelationBase : BaseNode, IRelation, IPublishing<PublishResult, SubscriptionGoneResult>
{
    private readonly IRelationsParameterFactory _relationsParameterFactory;

    protected SubscriptionHandler Subscriptions;

    public RelationBase(Node nodeData, IActivityManager activityManager, ISubscriptionActivityManager subscriptionActivityManager,
        IRelationsParameterFactory relationsParameterFactory, ILogger logger, IModelContext modelContext, SystemId systemId)
        :
        base(nodeData, activityManager, subscriptionActivityManager, logger, modelContext, systemId)
    {
        if (relationsParameterFactory == null)
        {
            throw new ArgumentNullException("relationsParameterFactory", "relationsParameterFactory cannot be null.");
        }
        _relationsParameterFactory = relationsParameterFactory;
        // Subscriptions is created here so it exists before any subscribe or publish call; a
        // derived class that overrides OnInitialized must still create it.
        OnInitialized();
    }

    protected override void OnInitialized()
    {
        Subscriptions = new SubscriptionHandler(this, this, Logger);
    }

    public ResultList<IRelationsParameter> GetAllRightParameters()
    {
        return ReadRelationsParameters("RelationDependentParameters");
    }

    /// <summary>
    /// This reads a list attribute of node ids and turns each id into a parameter result. An
    /// attribute read that fails keeps its status under ErrorInModel, and a value that is not a
    /// node-id sequence gives ErrorInModel with no inner status. An empty sequence gives an empty
    /// list that has not failed.
    /// </summary>
    protected ResultList<IRelationsParameter> ReadRelationsParameters(string attributeName)
    {
        ResultList<IRelationsParameter> result = new ResultList<IRelationsParameter>();

        var attributeResult = GetAttribute(attributeName);
        if (attributeResult.Status.IsSuccessful)
        {
            if (attributeResult.Data.Value is IEnumerable<NodeId> nodeIds)
            {
                foreach (var nodeId in nodeIds)
                {
                    result.AddSingleResult(CreateRelationsParameter(nodeId));
                }
            }
            else
            {
                result.SetStatusFailure(null, ClientStatus.ErrorInModel);
            }
        }
        else
        {
            result.SetStatusFailure(attributeResult.Status, ClientStatus.ErrorInModel);
        }

        return result;
    }

    /// <summary>
    /// This never throws. Any factory exception is logged and returned as an
    /// ErrorInRelationsParameter result, and a StatusException keeps its inner status while any
    /// other exception has none.
    /// </summary>
    protected SingleResult<IRelationsParameter> CreateRelationsParameter(NodeId id)
    {
        SingleResult<IRelationsParameter> relationsParameter;

        try
        {

            relationsParameter = new SingleResult<IRelationsParameter>(
                                                                _relationsParameterFactory.CreateRelationsParameter(
                                                                id,
                                                                this.ModelContext,
                                                                    Id));
        
        }
        catch (StatusException e)
        {
            var exceptionLogEntry = new LogEntry("A StatusException occurred when attempting to create an IRelationsParameter.",
                            new string[] { "General", "Client" }, new Dictionary<string, object> { { "StatusException", e } }, System.Diagnostics.TraceEventType.Error);
            Logger.Log(exceptionLogEntry);

            relationsParameter = new SingleResult<IRelationsParameter>(e.Status, ClientStatus.ErrorInRelationsParameter);
        }
        catch(Exception e)
        {
            var exceptionLogEntry = new LogEntry("An Exception occurred when attempting to create an IRelationsParameter.",
                            new string[] { "General", "Client" }, new Dictionary<string, object> { { "Exception", e } }, System.Diagnostics.TraceEventType.Error);
            Logger.Log(exceptionLogEntry);

            relationsParameter = new SingleResult<IRelationsParameter>(null, ClientStatus.ErrorInRelationsParameter);
        }

        return relationsParameter;
    }

    /// <summary>
    ///     Subscribes to changes in the list of RelationsParameters.
    /// </summary>
    /// <param name="hostCallback">Object to call with published data.</param>
    /// <param name="hostState">State that will be supplied when the call is made.</param>
    /// <returns>SubscriptionId that will be returned with published data.</returns>
    public SingleResult<SubscriptionId> SubscribeToRightParameterList(IPublishing<PublishRightParameterListResult, SubscribeToModelGoneResult> hostCallback, object hostState)
    {
        if (hostCallback == null)
        {
            throw new ArgumentNullException("hostCallback", "hostCallback cannot be null");
        }

        return Subscriptions.Subscribe<PublishRightParameterListResult>("RelationDependentParameters", hostCallback, hostState);
    }

    /// <summary>
    /// This is the callback method that is called by a subscription helper object, to inform the client
    /// that the subscription has gone.
    /// Takes the given subscription gone result and delegates it up to the subscription manager.
    /// </summary>
    /// <param name="subscriptionGoneResult">The structure containing all of the information about why the subscription is gone.</param>
    public virtual void NotifySubscriptionGone(SubscriptionGoneResult subscriptionGoneResult)
    {
        // Every gone notice that reaches this point is treated as a right-list subscription,
        // whatever its attribute name.
        Subscriptions.NotifySubscriptionGone<PublishRightParameterListResult>(subscriptionGoneResult);
    }

    /// <summary>
    /// This is the callback method that is called by a subscription helper object, to inform the client
    /// that the subscription has data (i.e. it has published).
    /// Takes the given PublishResult object and delegates it up to the subscription manager.
    /// </summary>
    /// <param name="publishResult">The structure containing all of the published information (SubscriptionId and underlying data).</param>
    public virtual void Publish(PublishResult publishResult)
    {
        if (publishResult == null)
        {
            throw new ArgumentNullException("publishResult", "Must provide a valid publishResult");
        }

        // Every publish that reaches this point is built as a right-list result, whatever its
        // attribute name.
        Subscriptions.Publish<PublishRightParameterListResult>(publishResult, BuildRightParameterListResult);
    }

    private PublishRightParameterListResult BuildRightParameterListResult(object data)
    {
        PublishRightParameterListResult result = new PublishRightParameterListResult();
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
    }
}
