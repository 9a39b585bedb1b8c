using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using ConfigurationReference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;

/// <summary>
/// Reads and watches one relation list, either dependent or dominant, of a relation reference node.
/// Reads resolve the relation's children to node ids, and subscriptions track changes to the
/// children of the relation's target.
/// </summary>
public abstract class RelationAttributeProviderBase : IAttributeProvider, IAttributeReader
{
    private readonly IUidContext _uidContext;
    private readonly IPublishHandlerFactory _publishCallbackService;
    private readonly IReferenceFilter _referenceFilter;
    private readonly string _relationAttributeName;
    private readonly AttributeKeyword _attributeKeyword;
    private readonly List<string> _supportedAttributes;

    protected RelationAttributeProviderBase(string relationAttributeName, AttributeKeyword attributeKeyword, IUidContext uidContext, IPublishHandlerFactory publishCallbackService, IReferenceFilter referenceFilter)
    {
        _uidContext = uidContext;
        _publishCallbackService = publishCallbackService;
        _referenceFilter = referenceFilter;
        _relationAttributeName = relationAttributeName;
        _attributeKeyword = attributeKeyword;
        // The attribute name passed in is the only attribute this provider accepts.
        _supportedAttributes = new List<string> {relationAttributeName};
    }

    public IEnumerable<string> GetReadableAttributes()
    {
        return this._supportedAttributes;
    }

    public IAsyncResult BeginReadAttributes(InternalReadSpecifier internalReadSpecifier, AsyncCallback callback, object state)
    {
        AttributeProviderHandler.VisitAttributeNames(internalReadSpecifier.AttributeNames, internalReadSpecifier.Node, this._supportedAttributes);

        var relationReference = (IConfigurationReferenceNode) internalReadSpecifier.Node;

        // Looks up the keyword child synchronously first. A failed lookup throws StatusException
        // from here rather than completing the async result.
        var getChildrenSpecifier = new GetChildrenSpecifier(
            GetRelationAttributeKeyword(relationReference, internalReadSpecifier.Context).Identifier,
            ((IConfigurationNode)relationReference).ClientHandle,
            internalReadSpecifier.Context);

        var asyncResult = new AsyncResult<IEnumerable<AttributeReadResult>>(callback, state);

        ((IConfigurationNode)relationReference).ConfigurationService.BeginGetChildren(
            getChildrenSpecifier,
            OnGetChildrenCompleted,
            new Tuple<InternalReadSpecifier, AsyncResult<IEnumerable<AttributeReadResult>>>(internalReadSpecifier, asyncResult));

        return asyncResult;
    }

    private void OnGetChildrenCompleted(IAsyncResult ar)
    {
        var tuple = (Tuple<InternalReadSpecifier, AsyncResult<IEnumerable<AttributeReadResult>>>)ar.AsyncState;
        var internalReadSpecifier = tuple.Item1;
        var asyncResult = tuple.Item2;
        var relationReference = (IConfigurationReferenceNode)internalReadSpecifier.Node;

        var getChildrenResult = ((IConfigurationNode)relationReference).ConfigurationService.EndGetChildren(ar);

        var result = new AttributeReadResult
        {
            AttributeName = _relationAttributeName,
            Status = getChildrenResult.Status
        };

        // On failure the service status is passed on unchanged and no value is set.
        if (!getChildrenResult.Status.IsSuccessful)
        {
            asyncResult.SetAsCompleted(new List<AttributeReadResult> { result }, null, false);
            return;
        }

        var nodeIds = new List<NodeId>();
        foreach (var child in getChildrenResult.Children)
        {
            // Variables resolve directly. Other item types are resolved only if the filter
            // supports them and may expand to several references. Unsupported types are skipped,
            // so an empty child list yields an empty, successful list.
            if (child.DdItem is Variable)
            {
                var reference = AttributeProviderHandler.ResolveAttributeReference((IConfigurationNode)relationReference, _uidContext, child, internalReadSpecifier.Context);
                nodeIds.Add(reference.Target.NodeId);
            }
            else if (_referenceFilter.IsSupportedType(child.DdItem.GetType()))
            {
                foreach (var filteredReference in _referenceFilter.FilterReferences(new List<ConfigurationReference> { child }, relationReference, internalReadSpecifier.Context))
                {
                    var reference = AttributeProviderHandler.ResolveAttributeReference((IConfigurationNode)relationReference, _uidContext, filteredReference, internalReadSpecifier.Context);
                    nodeIds.Add(reference.Target.NodeId);
                }
            }
        }

        // Success is reported as a fresh Good status, not the service's own status.
        result.Status = new Status(null, StatusType.Good, true);
        result.AttributeValue = nodeIds;
        asyncResult.SetAsCompleted(new List<AttributeReadResult> { result }, null, false);
    }

    public IEnumerable<AttributeReadResult> EndReadAttributes(IAsyncResult asyncResult)
    {
        return ((AsyncResult<IEnumerable<AttributeReadResult>>)asyncResult).EndInvoke();
    }

    public IEnumerable<string> GetAttributeNames()
    {
        return this._supportedAttributes;
    }

    public IAsyncResult BeginSubscribeCollectionChange2(INode node, SubscribeRequest request, AsyncCallback callback, object state)
    {
        // Subscribes on the reference target's identifier under this provider's keyword, not on
        // the keyword child used for reads.
        AttributeProviderHandler.VisitAttributeNames(request.AttributeNames, node, this._supportedAttributes);

        var relationReference = (IConfigurationReferenceNode)node;

        var subscribeSpecifier = new SubscribeCollectionChangeSpecifier(
            request.ClientId,
            relationReference.ReferenceTarget.Identifier,
            ((IConfigurationNode)relationReference).ClientHandle,
            _attributeKeyword,
            request.PublishingInterval,
            request.Lifetime,
            request.PublishCallback,
            request.Context);

        var asyncResult = new AsyncResult<SubscribeResult2>(callback, state);

        ((IConfigurationNode)relationReference).ConfigurationService.BeginSubscribeCollectionChange(
            subscribeSpecifier,
            OnSubscribeCollectionChangeCompleted,
            new Tuple<AsyncResult<SubscribeResult2>, IConfigurationReferenceNode, SubscribeCollectionChangeSpecifier>(asyncResult, relationReference, subscribeSpecifier));

        return asyncResult;
    }

    private void OnSubscribeCollectionChangeCompleted(IAsyncResult ar)
    {
        var tuple = (Tuple<AsyncResult<SubscribeResult2>, IConfigurationReferenceNode, SubscribeCollectionChangeSpecifier>)ar.AsyncState;
        var asyncResult = tuple.Item1;

        var subscribeResult = ((IConfigurationNode)tuple.Item2).ConfigurationService.EndSubscribeCollectionChange(ar);

        SubscribeResult2 result;
        if (subscribeResult.Status.IsSuccessful)
        {
            var subscriptionIds = new SubscriptionIdList();
            // The list holds exactly one id; unsubscribe relies on that count.
            subscriptionIds.AddRange(new List<SubscriptionId> { subscribeResult.SubscriptionId });
            IResultItem resultItem = subscriptionIds;
            // The publish handler is created with the context of the original subscribe request.
            IPublishHandler publishHandler = _publishCallbackService.Create(typeof(PublishHandler), ((SubscribeSpecifier)tuple.Item3).Context);

            result = new SubscribeResult2
            {
                Status = new Status(null, StatusType.Good, subscribeResult.Status, true),
                Request = new WriteRequest
                {
                    ResultItem = resultItem,
                    PublishHandler = publishHandler
                }
            };
        }
        else
        {
            // On failure no request is returned, so callers have nothing to unsubscribe later.
            result = new SubscribeResult2
            {
                Status = subscribeResult.Status,
                Request = null
            };
        }

        asyncResult.SetAsCompleted(result, null, false);
    }

    public SubscribeResult2 EndSubscribeCollectionChange2(IAsyncResult asyncResult)
    {
        return ((AsyncResult<SubscribeResult2>)asyncResult).EndInvoke();
    }

    public IAsyncResult BeginUnsubscribe4(INode node, string attributeName, WriteRequest outBoundSubscription, CallContext context, AsyncCallback callback, object state)
    {
        // Only a subscription list with exactly one id is accepted; any other count throws
        // ArgumentException before the service is called.
        var subscriptionIds = outBoundSubscription.ResultItem.SubscriptionIds.ToList();
        AttributeProviderHandler.CheckAttributeExists(attributeName, node, this._supportedAttributes);

        if (subscriptionIds.Count() != 1)
        {
            throw new ArgumentException(string.Format("Unsubscribe with count of subscriptions {0} is invalid. It should always be one", subscriptionIds.Count()), "outBoundSubscription");
        }

        var relationReference = (IConfigurationReferenceNode)node;
        var unsubscribeSpecifier = new UnsubscribeSpecifier(subscriptionIds.First(), context);
        var asyncResult = new AsyncResult<WriteResult>(callback, state);

        ((IConfigurationNode)relationReference).ConfigurationService.BeginUnsubscribe(
            unsubscribeSpecifier,
            OnUnsubscribeCompleted,
            new Tuple<AsyncResult<WriteResult>, IConfigurationReferenceNode>(asyncResult, relationReference));

        return asyncResult;
    }

    private void OnUnsubscribeCompleted(IAsyncResult ar)
    {
        var tuple = (Tuple<AsyncResult<WriteResult>, IConfigurationReferenceNode>)ar.AsyncState;
        var asyncResult = tuple.Item1;

        var unsubscribeResult = ((IConfigurationNode)tuple.Item2).ConfigurationService.EndUnsubscribe(ar);

        // Wraps a successful service status in a Good status and passes a failing one through.
        var status = unsubscribeResult.Status.IsSuccessful
            ? new Status(null, StatusType.Good, unsubscribeResult.Status, true)
            : unsubscribeResult.Status;

        asyncResult.SetAsCompleted(new WriteResult { Status = status }, null, false);
    }

    public WriteResult EndUnsubscribe4(IAsyncResult asyncResult)
    {
        return ((AsyncResult<WriteResult>)asyncResult).EndInvoke();
    }

    /// <summary>
    /// Returns the child carrying this provider's keyword, for example the dependent-parameters
    /// child of a relation.
    /// </summary>
    private ConfigurationReference GetRelationAttributeKeyword(IConfigurationReferenceNode relationReference, CallContext context)
    {
        var getChildResult = ConfigurationSynchronousWrapper.GetChildByAttributeKeyword(relationReference, _attributeKeyword, context);
        if (!getChildResult.Status.IsSuccessful)
        {
            throw new StatusException(getChildResult.Status, string.Format("Unable to fetch AttributeKeyword for the given Relation. {0}, {1}", _attributeKeyword, ((INode)relationReference).NodeId));
        }

        return getChildResult.Child;
    }
}
