using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using PublishResult = Velledex.CCS.Configuration.Interfaces.Results.PublishResult;

/// <summary>
/// This is the attribute provider for access control nodes
/// </summary>
public class AccessControlAttributeProvider : IAttributeProvider, ISubscriptionProvider
{
    #region - fields -
    private readonly IPublishHandlerFactory publishHandlerFactory;

    private readonly List<SubscriptionEntry> publishingSubscriptions;

    #endregion - fields -

    /// <summary>
    /// Subscriptions start empty and are added by BeginSubscribe, one entry per call.
    /// </summary>
    public AccessControlAttributeProvider(IPublishHandlerFactory publishHandlerFactory)
    {
        this.publishHandlerFactory = publishHandlerFactory;
        this.publishingSubscriptions = new List<SubscriptionEntry>();
    }
    #region - IAttributeProvider Implementation -

    /// <summary>
    /// Gets the attributes that are readable on the onject handled by this provider
    /// For this provider the following attributes are handled
    /// <list type="table">
    /// <listheader>
    /// <term><b>Attribute</b></term>
    /// <description><b>Description</b></description>
    /// </listheader>
    /// <item>
    /// <term>SystemId</term>
    /// <description>Property to determine the ID of the current target</description>
    /// </item>
    /// <item>
    /// <term>EditModeState</term>
    /// <description>Property to determine If the variable is being edited</description>
    /// </item>
    /// </list>
    /// </summary>
    /// <returns>read/write result</returns>
    public IEnumerable<string> GetReadableAttributes()
    {
        // Reads accept exactly these two names; anything else makes BeginReadAttributes throw.
        var result = new List<string>();
        result.Add("SystemId");
        result.Add("EditModeState");
        return result;
    }

    /// <summary>
    /// Begins an asynchronous operation to read one or more of the published attributes of an INode.
    /// </summary>
    /// <param name="internalReadSpecifier">Contains the attributes to be read.</param>
    /// <param name="callback">Callback to call upon completion of the asynchronous operation.</param>
    /// <param name="state">Contextual state used by the application.</param>
    /// <returns>An IAsyncResult which can be used to check the status of the operation at a later time.</returns>
    public IAsyncResult BeginReadAttributes(InternalReadSpecifier internalReadSpecifier, AsyncCallback callback, object state)
    {
        // The node must implement IAccessControlNode, and for EditModeState must also be a
        // ConfigurationNode2, or the casts throw InvalidCastException.
        var accessControlNode = (IAccessControlNode)internalReadSpecifier.Node;
        var results = new List<AttributeReadResult>();

        foreach (var attribute in internalReadSpecifier.AttributeNames)
        {
            // A null or empty name aborts the whole read with an exception instead of returning a
            // per-attribute error status.
            if (string.IsNullOrEmpty(attribute))
            {
                throw new ArgumentException(string.Format("Attribute can not be null or empty"));
            }
            var currentResult = new AttributeReadResult();
            object value;
            switch (attribute)
            {
                case "SystemId":
                    currentResult.AttributeName = attribute;
                    currentResult.Status = new Status(null, StatusType.Normal, true);
                    currentResult.AttributeValue = accessControlNode.SystemId;
                    results.Add(currentResult);
                    // continue moves to the next attribute; results keep the order the attributes
                    // were requested in.
                    continue;

                case "EditModeState":
                    value = ((IEditableNode)accessControlNode).GetEditMode();
                    currentResult.AttributeName = attribute;
                    currentResult.Status = new Status(null, StatusType.Normal, true);
                    currentResult.AttributeValue = value;
                    results.Add(currentResult);
                    continue;

                default:
                    // An unknown name throws, so results already gathered for earlier attributes
                    // are discarded.
                    throw new ArgumentException(string.Format("Attribute {0} does exists for this node {1}", attribute, internalReadSpecifier.Node.NodeId));
            }
        }
        // The read is synchronous: the result is completed before returning, with
        // completedSynchronously set to true.
        var asyncResult = new AsyncResult<IEnumerable<AttributeReadResult>>(callback, state);
        asyncResult.SetAsCompleted(results, null, true);
        return asyncResult;
    }

    /// <summary>
    /// Ends an asynchronous write operation.
    /// </summary>
    /// <param name="asyncResult">The IAsyncResult returned from BeginReadAttributes for this asynchronous operation.</param>
    /// <returns>A Status.</returns>
    public IEnumerable<AttributeReadResult> EndReadAttributes(IAsyncResult asyncResult)
    {
        return ((AsyncResult<IEnumerable<AttributeReadResult>>)asyncResult).EndInvoke();
    }

    #endregion - IAttributeProvider Implementation -

    #region - IAttributeReader Implementation -

    /// <summary>
    /// Gets the attributes of the enclosing type, that can be subscribed to
    /// </summary>
    /// <returns>The Names of the attributes that can be monitored</returns>
    public IEnumerable<string> GetSubscribableAttributes()
    {
        // Lists both names, but CheckInternalData lets only EditModeState be subscribed, so
        // subscribing to SystemId throws.
        var result = new List<string>();
        result.Add("SystemId");
        result.Add("EditModeState");

        return result;
    }

    /// <summary>
    /// Asynchronous implementation of Subscribe
    /// </summary>
    /// <param name="node">This is used to find the identifier of the INode</param>
    /// <param name="subscribeRequest">subscription request</param>
    /// <param name="callback">callback to consume states</param>
    /// <param name="state">async state</param>
    /// <returns>IAsyncResult</returns>
    public IAsyncResult BeginSubscribe(INode node, NodeConfiguration subscribeRequest, AsyncCallback callback, object state)
    {
        // Validation runs before the event handler is attached, so a rejected attribute leaves the
        // node unchanged.
        CheckInternalData(subscribeRequest.GetNodeAttribute(), node);

        ((IEditableNode)node).AddEditModeChanged(this.AccessControlNodePropertyChanged);

        // The entry keeps the publisher, node id and publish state so the change handler can
        // publish without the original request.
        var subscriptionId = new SubscriptionId(subscribeRequest.GetSystemId());

        SubscriptionEntry entry = new SubscriptionEntry
        {
            Subscription = subscriptionId,
            Publisher = subscribeRequest.GetPublishing(),
            Node = node.NodeId,
            PublishState = subscribeRequest.GetTag(),
        };

        // Entries are never de-duplicated; two subscriptions for the same node make the change
        // handler's Single call throw.
        this.publishingSubscriptions.Add(entry);

        var subscriptionResult = new SubscriptionSet();
        subscriptionResult.SetSubscriptionIds(new List<SubscriptionId> { subscriptionId });

        // create the publish handler according to the requested transport
        IAttributeUpdater handler = this.publishHandlerFactory.CreatePublishHandler(typeof(PublishActivity), subscribeRequest.GetCallContext());

        var request = new OperationState();
        request.SetResponse(subscriptionResult);
        request.SetRequest(handler);
        var subscribeResult = new StatusEntry();
        subscribeResult.SetStatus(new Status(null, StatusType.Normal, true));
        subscribeResult.SetState(request);

        var asyncResult = new AsyncResult<StatusEntry>(callback, state);
        asyncResult.SetAsCompleted(subscribeResult, null, true);
        return asyncResult;
    }

    /// <summary>
    /// ends asynchronous subscribe call.
    /// <param name="asyncResult"></param>
    /// </summary>
    /// <returns>StatusEntry</returns>
    public StatusEntry EndSubscribe(IAsyncResult asyncResult)
    {
        return ((AsyncResult<StatusEntry>)asyncResult).EndInvoke();
    }

    /// <summary>
    /// async end Unsubscribe call
    /// </summary>
    /// <param name="node">if of the subscribed node</param>
    /// <param name="attributeIdentifier">monitored attribute</param>
    /// <param name="subscription">subscription to remove</param>
    /// <param name="context">CallContext</param>
    /// <param name="callback">callback to be called after operation is completed</param>
    /// <param name="state">state object</param>
    /// <returns>IAsyncResult</returns>
    public IAsyncResult BeginUnsubscribe(INode node, string attributeIdentifier, OperationState subscription, CallContext context, AsyncCallback callback, object state)
    {
        // Read before validation, so a null subscription or result fails here even for an invalid
        // attribute.
        var subscriptions = subscription.GetResponse().GetSubscriptionIds().ToList();

        CheckInternalData(attributeIdentifier, node);

        // each InVariable can only manage one outbound subscription
        if (subscriptions.Count() != 1)
        {
            throw new ArgumentException(
                string.Format(
                    "Unsubscribe with count of subscriptions {0} is invalid. It should always be one",
                    subscriptions.Count()),
                "outBoundSubscription");
        }

        // look up
        var found = this.publishingSubscriptions.Any(
                info => info.Subscription == subscriptions.First());
        var accessControlNode = (IAccessControlNode)node;
        if (found)
        {
            // Only the matched entry is removed, and the handler is detached only from this node.
            this.publishingSubscriptions.RemoveAll(info => info.Subscription == subscriptions.First());
            ((IEditableNode)accessControlNode).RemoveEditModeChanged(this.AccessControlNodePropertyChanged);

            var status = new Status(null, StatusType.Normal, true);
            var asyncResult = new AsyncResult<StatusHolder>(callback, state);
            var unsubscribed = new StatusHolder();
            unsubscribed.SetStatus(status);
            asyncResult.SetAsCompleted(unsubscribed, null, true);
            return asyncResult;
        }

        // An unknown id is not an exception: it completes normally with a not-found status in the
        // WriteResult.
        var notFoundStatus = new Status(StatusCodes.InformationModelStatus.FdiMonitorMultipleProviderSubscriptionNotFound, default(StatusType), false);

        var notFoundAsyncResult = new AsyncResult<StatusHolder>(callback, state);
        var notFound = new StatusHolder();
        notFound.SetStatus(notFoundStatus);
        notFoundAsyncResult.SetAsCompleted(notFound, null, true);

        return notFoundAsyncResult;
    }

    /// <summary>
    /// Result of the asynchronous operation
    /// </summary>
    /// <param name="asyncResult">The Status</param>
    /// <returns>WriteResult</returns>
    public StatusHolder EndUnsubscribe(IAsyncResult asyncResult)
    {
        return ((AsyncResult<StatusHolder>)asyncResult).EndInvoke();
    }

    #endregion - IAttributeReader Implementation -

    #region - Helpers -
    /// <summary>
    /// Method for validation of Monitor values
    /// </summary>
    /// <param name="monitorAttribute">monitoring attribute</param>
    /// <param name="node">current node</param>
    private static void CheckInternalData(string monitorAttribute, INode node)
    {
        // Only EditModeState may be monitored; the default branch distinguishes an unknown name
        // from a null or empty one for the message.
        switch (monitorAttribute)
        {
            case "EditModeState":
                break;
            default:
                if (!string.IsNullOrEmpty(monitorAttribute))
                {
                    throw new ArgumentException(string.Format("Attribute {0} does not exists for the AccessControlAttributeProvider for node {1}", monitorAttribute, node.NodeId));
                }

                throw new ArgumentException(string.Format("Attribute can not be null or empty"));
        }
    }

    /// <summary>
    /// Method to check and publish property changes
    /// </summary>
    /// <param name="sender">sender of the event</param>
    /// <param name="input">change arguments</param>
    private void AccessControlNodePropertyChanged(object sender, ValueEventArgs<IEditableNode> input)
    {
        // The sender must be an INode, since its Id is used to find the matching subscription.
        var senderNode = (INode)sender;

        // Single throws when there is no entry for this node or more than one, so the null check
        // below never sees null.
        var current = this.publishingSubscriptions.Single(s => s.Node == senderNode.NodeId);

        if (current != null)
        {
            ((IConfigurationPublishing)current.Publisher).Publish(new PublishResult
            {
                PublishState = current.PublishState,
                Status = new Status(null, StatusType.Publishing, true),
                SubscriptionId = current.Subscription,
            });
        }

    }
    #endregion - Helpers -
}
