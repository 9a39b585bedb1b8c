/*
 * Reads and subscribes to one relation attribute of a configuration reference node, whose value is
 * the list of NodeIds of the parameters on that side of the relation. A read first looks up,
 * synchronously, the node's child for the configured attribute keyword, then fetches that child's
 * children asynchronously and turns them into NodeIds in OnGetChildrenCompleted. Subscribing
 * registers a collection-change subscription for the keyword and hands back a single subscription
 * id with a publish handler, which a later unsubscribe must return. Each Begin call passes a tuple
 * as async state carrying what its completion callback needs, and each End call unwraps the
 * matching AsyncResult type.
 */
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
/// Subclasses only choose the attribute name and keyword; that name is also the only entry in the
/// readable and subscribable lists.
/// </summary>
public abstract class RelationAttributeProviderBase : IAttributeProvider, ISubscriptionProvider
{
    private readonly IReferenceStore _uidContext;
    private readonly IPublishHandlerFactory _publishCallbackService;
    /// <summary>
    /// Decides which non-Variable children count, and expands them into the references that are
    /// then resolved to NodeIds.
    /// </summary>
    private readonly IReferenceFilter _referenceFilter;
    private readonly string _relationAttributeName;
    private readonly AttributeKeyword _attributeKeyword;
    private readonly List<string> _supportedAttributes;

    protected RelationAttributeProviderBase(string relationAttributeName, AttributeKeyword attributeKeyword, IReferenceStore uidContext, IPublishHandlerFactory publishCallbackService, IReferenceFilter referenceFilter)
    {
        _uidContext = uidContext;
        _publishCallbackService = publishCallbackService;
        _referenceFilter = referenceFilter;
        _relationAttributeName = relationAttributeName;
        _attributeKeyword = attributeKeyword;
        // One list backs both GetReadableAttributes and GetSubscribableAttributes and is the list
        // requested names are checked against.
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

        // The children are fetched under the keyword child's identifier, not the relation node's
        // own; GetRelationAttributeKeyword throws StatusException if that child can't be fetched,
        // so this Begin call can fail synchronously.
        var getChildrenSpecifier = new GetChildrenSpecifier(
            GetRelationAttributeKeyword(relationReference, internalReadSpecifier.CallContext).Identifier,
            ((IConfigurationNode)relationReference).WorkspaceHandle,
            internalReadSpecifier.CallContext);

        // The caller's AsyncResult travels with the read specifier in the tuple state, so the
        // callback can complete it.
        var asyncResult = new AsyncResult<IEnumerable<AttributeReadResult>>(callback, state);

        ((IConfigurationNode)relationReference).ConfigurationManager.BeginGetChildren(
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

        var getChildrenResult = ((IConfigurationNode)relationReference).ConfigurationManager.EndGetChildren(ar);

        var result = new AttributeReadResult
        {
            AttributeName = _relationAttributeName,
            Status = getChildrenResult.Status
        };

        // A failed child fetch completes the read with one result that carries the failure status
        // and no value, rather than throwing.
        if (!getChildrenResult.Status.IsSuccessful)
        {
            asyncResult.SetAsCompleted(new List<AttributeReadResult> { result }, null, false);
            return;
        }

        var nodeIds = new List<NodeId>();
        // Variable children are resolved directly. Other children are kept only when the filter
        // supports their DdItem type, and are then replaced by the references the filter yields.
        // For example, two Variables plus one supported item that filters to three references give
        // five NodeIds, while unsupported children add nothing.
        foreach (var child in getChildrenResult.Children)
        {
            if (child.DdItem is Variable)
            {
                var reference = AttributeProviderHandler.ResolveAttributeReference((IConfigurationNode)relationReference, _uidContext, child, internalReadSpecifier.CallContext);
                nodeIds.Add(reference.Target.NodeId);
            }
            else if (_referenceFilter.IsSupportedType(child.DdItem.GetType()))
            {
                foreach (var filteredReference in _referenceFilter.FilterReferences(new List<ConfigurationReference> { child }, relationReference, internalReadSpecifier.CallContext))
                {
                    var reference = AttributeProviderHandler.ResolveAttributeReference((IConfigurationNode)relationReference, _uidContext, filteredReference, internalReadSpecifier.CallContext);
                    nodeIds.Add(reference.Target.NodeId);
                }
            }
        }

        // The child-fetch status is replaced by a fresh Good status once all children are
        // resolved; an empty list is still a good result.
        result.Status = new Status(null, StatusType.Good, true);
        result.AttributeValue = nodeIds;
        asyncResult.SetAsCompleted(new List<AttributeReadResult> { result }, null, false);
    }

    public IEnumerable<AttributeReadResult> EndReadAttributes(IAsyncResult asyncResult)
    {
        return ((AsyncResult<IEnumerable<AttributeReadResult>>)asyncResult).EndInvoke();
    }

    public IEnumerable<string> GetSubscribableAttributes()
    {
        return this._supportedAttributes;
    }

    public IAsyncResult BeginSubscribe(INode node, NodeConfiguration request, AsyncCallback callback, object state)
    {
        // The requested attribute is passed, with the supported list, to the same handler that a
        // read uses.
        AttributeProviderHandler.VisitAttributeNames(new[] { request.GetNodeAttribute() }, node, this._supportedAttributes);

        var relationReference = (IConfigurationReferenceNode)node;

        // Unlike a read, the subscription is placed on the relation node's own identifier, with
        // the attribute keyword carried in the specifier.
        var subscribeSpecifier = new SubscribeCollectionChangeSpecifier(
            request.GetSystemId(),
            relationReference.ConfigurationReference.Identifier,
            ((IConfigurationNode)relationReference).WorkspaceHandle,
            _attributeKeyword,
            request.GetIndex(),
            request.GetPublishing(),
            request.GetTag(),
            request.GetCallContext());

        var asyncResult = new AsyncResult<StatusEntry>(callback, state);

        ((IConfigurationNode)relationReference).ConfigurationManager.BeginSubscribeCollectionChange(
            subscribeSpecifier,
            OnSubscribeCollectionChangeCompleted,
            new Tuple<AsyncResult<StatusEntry>, IConfigurationReferenceNode, SubscribeCollectionChangeSpecifier>(asyncResult, relationReference, subscribeSpecifier));

        return asyncResult;
    }

    private void OnSubscribeCollectionChangeCompleted(IAsyncResult ar)
    {
        var tuple = (Tuple<AsyncResult<StatusEntry>, IConfigurationReferenceNode, SubscribeCollectionChangeSpecifier>)ar.AsyncState;
        var asyncResult = tuple.Item1;

        var subscribeResult = ((IConfigurationNode)tuple.Item2).ConfigurationManager.EndSubscribeCollectionChange(ar);

        StatusEntry result;
        if (subscribeResult.Status.IsSuccessful)
        {
            // Exactly one subscription id is stored, which is the count BeginUnsubscribe later
            // insists on.
            var subscriptionIds = new SubscriptionSet();
            subscriptionIds.SetSubscriptionIds(new List<SubscriptionId> { subscribeResult.SubscriptionId });
            // The publish handler is created from the original specifier's context, so the tuple
            // must carry the specifier as well as the result.
            IAttributeUpdater publishHandler = _publishCallbackService.CreatePublishHandler(typeof(PublishActivity), ((SubscribeSpecifier)tuple.Item3).Context);

            var request = new OperationState();
            request.SetResponse(subscriptionIds);
            request.SetRequest(publishHandler);
            result = new StatusEntry();
            // On success the configuration manager's status is wrapped inside a new Good status,
            // and the OperationState pairs the id set as response with the publish handler as
            // request.
            result.SetStatus(new Status(null, StatusType.Good, subscribeResult.Status, true));
            result.SetState(request);
        }
        else
        {
            // On failure the manager's status is passed on unchanged and no OperationState is
            // attached.
            result = new StatusEntry();
            result.SetStatus(subscribeResult.Status);
            result.SetState(null);
        }

        asyncResult.SetAsCompleted(result, null, false);
    }

    public StatusEntry EndSubscribe(IAsyncResult asyncResult)
    {
        return ((AsyncResult<StatusEntry>)asyncResult).EndInvoke();
    }

    public IAsyncResult BeginUnsubscribe(INode node, string attributeName, OperationState outBoundSubscription, CallContext context, AsyncCallback callback, object state)
    {
        // The ids come from the response half of the OperationState built at subscribe time.
        var subscriptionIds = outBoundSubscription.GetResponse().GetSubscriptionIds().ToList();
        AttributeProviderHandler.CheckAttributeExists(attributeName, node, this._supportedAttributes);

        // Any count other than one, for example two ids or none, throws ArgumentException before
        // the configuration manager is called.
        if (subscriptionIds.Count() != 1)
        {
            throw new ArgumentException(string.Format("Unsubscribe with count of subscriptions {0} is invalid. It should always be one", subscriptionIds.Count()), "outBoundSubscription");
        }

        var relationReference = (IConfigurationReferenceNode)node;
        var unsubscribeSpecifier = new UnsubscribeSpecifier(subscriptionIds.First(), context);
        var asyncResult = new AsyncResult<StatusHolder>(callback, state);

        ((IConfigurationNode)relationReference).ConfigurationManager.BeginUnsubscribe(
            unsubscribeSpecifier,
            OnUnsubscribeCompleted,
            new Tuple<AsyncResult<StatusHolder>, IConfigurationReferenceNode>(asyncResult, relationReference));

        return asyncResult;
    }

    private void OnUnsubscribeCompleted(IAsyncResult ar)
    {
        var tuple = (Tuple<AsyncResult<StatusHolder>, IConfigurationReferenceNode>)ar.AsyncState;
        var asyncResult = tuple.Item1;

        var unsubscribeResult = ((IConfigurationNode)tuple.Item2).ConfigurationManager.EndUnsubscribe(ar);

        // Mirrors the subscribe callback: success is wrapped in a new Good status, and failure is
        // passed through as is.
        var status = unsubscribeResult.Status.IsSuccessful
            ? new Status(null, StatusType.Good, unsubscribeResult.Status, true)
            : unsubscribeResult.Status;

        var unsubscribed = new StatusHolder();
        unsubscribed.SetStatus(status);
        asyncResult.SetAsCompleted(unsubscribed, null, false);
    }

    public StatusHolder EndUnsubscribe(IAsyncResult asyncResult)
    {
        return ((AsyncResult<StatusHolder>)asyncResult).EndInvoke();
    }

    /// <summary>
    /// Returns the relation node's child reference for this provider's keyword, blocking on the
    /// synchronous wrapper; only BeginReadAttributes calls it.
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
