/*
 * Exposes a single action-collection attribute of a configuration node for reading and for change
 * subscription. The subclass passes in the attribute name, keyword and action type. A read
 * completes inside BeginReadAttributes: it fetches the node's children for the keyword, registers
 * each Action child in the reference store, and returns the target node ids as one attribute
 * result. A subscribe hands off to the configuration manager, and SubscribeCallback later
 * completes the AsyncResult that BeginSubscribe returned. A ConfigurationNodeHandle under review
 * is not queried: a read gives an empty successful result and a subscribe gives a not-supported
 * status.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;

using Action = Velledex.CCS.Configuration.Interfaces.Items.DDItem.Action;
using ConfigurationReference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;

/// <summary>
/// Abstract base class for FDI Action attribute providers.
/// </summary>
public abstract class ActionAttributeProvider : SubscriptionProviderBase, IAttributeProvider, ISubscriptionProvider
{
    /// <summary>
    /// Reference store that receives one AccessKeyItem for each Action child found during a read.
    /// </summary>
    private readonly IReferenceStore uidContext;

    /// <summary>
    /// Holds exactly one name, set in the constructor, so readable and subscribable lists are the same
    /// single attribute.
    /// </summary>
    private readonly List<String> attributes;

    /// <summary>
    /// Used only in SubscribeCallback, to create the publish handler returned with a successful
    /// subscription.
    /// </summary>
    private readonly IPublishHandlerFactory publishFactory;

    /// <summary>
    /// Same logger that is passed to the base class; here it only records exceptions from the
    /// subscribe callback.
    /// </summary>
    private readonly ILogger logger;

    /// <summary>
    /// Configuration keyword used both to select children in ReadAttributes and to build the
    /// collection-change subscription specifier.
    /// </summary>
    private readonly AttributeKeyword knownAttributes;

    /// <summary>
    /// Stamped on every AccessKeyItem created during a read.
    /// </summary>
    private readonly ActionTypeEnum actionType;

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="uidContext"></param>
    /// <param name="publishFactory"></param>
    /// <param name="logger"></param>
    /// <param name="attribute"></param>
    /// <param name="knownAttributes"></param>
    /// <param name="actionType"></param>
    protected ActionAttributeProvider(IReferenceStore uidContext, IPublishHandlerFactory publishFactory, ILogger logger, String attribute, AttributeKeyword knownAttributes, ActionTypeEnum actionType)
        : base(logger)
    {
        this.uidContext = uidContext;
        // The list is filled by the single Add below, so ValidateAttributeName accepts exactly
        // that one name.
        this.attributes = new List<string>();
        this.publishFactory = publishFactory;
        this.logger = logger;
        this.attributes.Add(attribute);
        this.knownAttributes = knownAttributes;
        this.actionType = actionType;
    }

    /// <summary>
    /// Returns readable attributes.
    /// </summary>
    /// <returns></returns>
    public IEnumerable<String> GetReadableAttributes()
    {
        // Returns the live list rather than a copy.
        return this.attributes;
    }

    /// <summary>
    /// Returns subscribable attributes.
    /// </summary>
    /// <returns></returns>
    public IEnumerable<String> GetSubscribableAttributes()
    {
        return this.attributes;
    }

    /// <summary>
    /// Begin reading the specified attribute on the node.
    /// </summary>
    /// <param name="internalReadSpecifier"></param>
    /// <param name="callback"></param>
    /// <param name="state"></param>
    /// <returns></returns>
    public IAsyncResult BeginReadAttributes(InternalReadSpecifier internalReadSpecifier, AsyncCallback callback, Object state)
    {

        // Single() throws InvalidOperationException unless exactly one name is requested, and
        // ValidateAttributeName then throws ArgumentException for any other name, so a bad request
        // fails before any configuration access.
        CheckAttributeExists(internalReadSpecifier.AttributeNames, internalReadSpecifier.Node);
        // The read work is done here on the caller's thread, so the AsyncResult is already
        // complete when it is returned.
        var result = ReadAttributes(internalReadSpecifier, knownAttributes);
        AsyncResult<IEnumerable<AttributeReadResult>> asyncResult = new AsyncResult<IEnumerable<AttributeReadResult>>(callback, state);
        asyncResult.SetAsCompleted(result, null, true);
        return asyncResult;
    }

    /// <summary>
    /// Reads the action collection of the node and returns the node ids of its actions.
    /// </summary>
    /// <param name="internalReadSpecifier"></param>
    /// <param name="attribute"></param>
    /// <returns></returns>
    private IEnumerable<AttributeReadResult> ReadAttributes(InternalReadSpecifier internalReadSpecifier, AttributeKeyword attribute)
    {
        var result = new List<AttributeReadResult>();


        List<NodeId> referencedNodes = new List<NodeId>();
        IEnumerable<ConfigurationReference> references = null;
        // Starts as success, so a node that skips the query below still yields a successful result
        // with an empty list.
        var status = new Status(null, StatusType.Success, true);

        var nodeHandle = internalReadSpecifier.Node as ConfigurationNodeHandle;
        // Only a ConfigurationNodeHandle that is under review skips the query; any other node must
        // cast to IConfigurationReferenceNode and IConfigurationNode, or the casts throw
        // InvalidCastException.
        if (nodeHandle == null || !nodeHandle.IsUnderReview)
        {
            // get collection nodemember
            var node = (IConfigurationReferenceNode)internalReadSpecifier.Node;
            status = ConfigurationSynchronousWrapper.TryGetChildren(
                     (IConfigurationNode)node,
                     internalReadSpecifier.CallContext,
                     node.ConfigurationReference,
                     attribute,
                     out references);
        }

        // A failed query leaves the list empty, but the failing status is still reported on the
        // result below.
        if (status.IsSuccessful && references != null)
        {
            foreach (var reference in references)
            {
                // Children whose DD item is not an Action are ignored and add no node id.
                if (reference.DdItem is Action)
                {
                    // The identifier must implement IDdAttributeAccessIdentifier; its access key
                    // string serves both as the key stored with the AccessKeyItem and as the name
                    // passed to GetReference.
                    var attributeString = ((IDdAttributeAccessIdentifier)reference.Identifier).GetAttributeAccessKeyAsString();
                    var accessKeyItem = new AccessKeyItem(attributeString, reference, this.actionType);
                    // The reference is stored against the node before GetReference is called with
                    // the same key string on the next step.
                    this.uidContext.AddReference(
                        internalReadSpecifier.Node,
                        accessKeyItem);

                    // add action target nodeid 
                    var target = internalReadSpecifier.Node.GetReference(attributeString, internalReadSpecifier.CallContext);
                    // For example, two Action children and one non-Action child give a list of two
                    // target node ids.
                    referencedNodes.Add(target.Target.NodeId);

                }
            }
        }

        // add  an attributeResult for the Collection ['PreEditAction] or ['PostEditActions]
        var attributeReadResult = new AttributeReadResult();
      
        // only one result, see fdi 
        attributeReadResult.AttributeName = internalReadSpecifier.AttributeNames.Single();
        // Status is the initial success or whatever TryGetChildren returned; it is not changed by
        // the loop.
        attributeReadResult.Status = status;
        attributeReadResult.AttributeValue = referencedNodes;
        result.Add(attributeReadResult);
        
        // The list always holds exactly one entry, named after the single requested attribute.
        return result;
    }

    /// <summary>
    /// End the read attributes invokation.
    /// </summary>
    /// <param name="asyncResult"></param>
    /// <returns></returns>
    public IEnumerable<AttributeReadResult> EndReadAttributes(IAsyncResult asyncResult)
    {
        // Expects the object returned by BeginReadAttributes; any other IAsyncResult type causes
        // an InvalidCastException.
        return ((AsyncResult<IEnumerable<AttributeReadResult>>)asyncResult).EndInvoke();
    }

    /// <summary>
    /// Subscribe "CollectionChanged" for PostEditActions or PreEditActions
    /// </summary>
    /// <param name="node"></param>
    /// <param name="subscribeRequest"></param>
    /// <param name="callback"></param>
    /// <param name="state"></param>
    /// <returns></returns>
    public IAsyncResult BeginSubscribe(INode node, NodeConfiguration subscribeRequest, AsyncCallback callback, Object state)
    {
        // Validates the requested name before the node type is checked, so an unknown name throws
        // even for nodes under review.
        this.ValidateAttributeName(subscribeRequest.GetNodeAttribute(), node);

        var nodeHandle = node as ConfigurationNodeHandle;
        // A node under review gets an immediately completed, not-supported entry with null state,
        // and no configuration subscription is made.
        if (nodeHandle != null && nodeHandle.IsUnderReview)
        {
            // FDI specification: This AttributeProvider cannot handle hive nodes (and hivesub nodes)
            AsyncResult<StatusEntry> result = new AsyncResult<StatusEntry>(callback, state);
            var notSupportedResult = new StatusEntry();
            notSupportedResult.SetStatus(new Status(StatusCodes.CommonStatus.CommonBadNotSupported, StatusType.Success, false));
            notSupportedResult.SetState(null);
            result.SetAsCompleted(notSupportedResult, null, true);
            return result;
        }

        // Any node that is not an under-review handle must cast to IConfigurationReferenceNode
        // here and to IConfigurationNode below.
        var configurationReferenceNode = (IConfigurationReferenceNode)node;
        // Combines the request's system id, index, publishing settings, tag and call context with
        // the node's reference identifier, its workspace handle and this provider's keyword.
        var sSpecifier = new Velledex.CCS.Configuration.Interfaces.Specifiers.SubscribeCollectionChangeSpecifier(
                                subscribeRequest.GetSystemId(),
                                configurationReferenceNode.ConfigurationReference.Identifier,
                                ((IConfigurationNode)configurationReferenceNode).WorkspaceHandle,
                                this.knownAttributes,
                                subscribeRequest.GetIndex(),
                                subscribeRequest.GetPublishing(),
                                subscribeRequest.GetTag(),
                                subscribeRequest.GetCallContext());

        var asyncResult = new AsyncResult<StatusEntry>(callback, state);
        // The tuple carries what SubscribeCallback needs: the result to complete, the node whose
        // ConfigurationManager ends the call, and the specifier whose Context feeds the publish
        // handler.
        var myState = new Tuple<AsyncResult<StatusEntry>, IConfigurationReferenceNode, Velledex.CCS.Configuration.Interfaces.Specifiers.SubscribeCollectionChangeSpecifier>(asyncResult, configurationReferenceNode, sSpecifier);
        ((IConfigurationNode)configurationReferenceNode).ConfigurationManager.BeginSubscribeCollectionChange(sSpecifier, this.SubscribeCallback, myState);

        // Returned still pending; the caller's callback runs only after SubscribeCallback
        // completes it.
        return asyncResult;

    }

    /// <summary>
    /// Subscribe callback method.
    /// </summary>
    /// <param name="asyncResult"></param>
    private void SubscribeCallback(IAsyncResult asyncResult)
    {
        // Exceptions outside the inner try, such as a failed cast of the state, are only logged;
        // nothing is rethrown from this callback.
        try
        {
            var state = (Tuple<AsyncResult<StatusEntry>, IConfigurationReferenceNode, Velledex.CCS.Configuration.Interfaces.Specifiers.SubscribeCollectionChangeSpecifier>)asyncResult.AsyncState;
            var parentAsyncResult = state.Item1;
            var configurationReferenceNode = state.Item2;

            StatusEntry finalResult;
            try
            {
                // The End call must go to the same ConfigurationManager that started the
                // subscription, which is why the node travels in the state tuple.
                var subscribeResult = ((IConfigurationNode)configurationReferenceNode).ConfigurationManager.EndSubscribeCollectionChange(asyncResult);
                if (subscribeResult.Status.IsSuccessful)
                {
                    var subscriptionIds = new SubscriptionSet();
                    subscriptionIds.SetSubscriptionIds(new List<SubscriptionId>() { subscribeResult.SubscriptionId });
                    // The handler is created for PublishActivity with the call context taken from
                    // the original specifier.
                    var publishHandler = this.publishFactory.CreatePublishHandler(typeof(PublishActivity), state.Item3.Context);

                    finalResult = new StatusEntry();
                    // The configuration manager's status is wrapped as the inner status of a new
                    // success status.
                    finalResult.SetStatus(new Status(null, StatusType.Success, subscribeResult.Status, true));
                    var request = new OperationState();
                    // The OperationState carries the one-entry subscription id set as response and
                    // the publish handler as request.
                    request.SetResponse(subscriptionIds);
                    request.SetRequest(publishHandler);
                    finalResult.SetState(request);
                }
                else
                {
                    finalResult = new StatusEntry();
                    // A failed subscription passes the configuration manager's status through
                    // unchanged, with no state.
                    finalResult.SetStatus(subscribeResult.Status);
                    finalResult.SetState(null);
                }
            }
            catch (Exception ex)
            {
                finalResult = new StatusEntry();
                // An exception from the End call or from building the result is converted into an
                // UnheldException status and logged, so the parent result still completes.
                finalResult.SetStatus(new Status(StatusCodes.InformationModelStatus.UnheldException, StatusType.Success, false));
                finalResult.SetState(null);

                this.logger.Log(
                    new LogEntry(
                        "Exception subscribing Configuration CollectionChanged",
                        AttributeProviderHandler.SubscribePath,
                        null,
                        System.Diagnostics.TraceEventType.Error) { ExtendedProperties = { { "Exception", ex } } });
            }

            // Each path inside the inner try ends here, so the parent result completes exactly
            // once; false marks it as completed from the callback.
            parentAsyncResult.SetAsCompleted(finalResult, null, false);
        }
        catch (Exception ex)
        {
            LogEntry logEntry = new LogEntry("Unhandled exception in SubscribeCallback for Configuration Collection AttributeProvider", AttributeProviderHandler.SubscribePath, null, System.Diagnostics.TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", ex);
            this.logger.Log(logEntry);
        }
    }

    /// <summary>
    /// End the subscribe attribute.
    /// </summary>
    /// <param name="asyncResult"></param>
    /// <returns></returns>
    public StatusEntry EndSubscribe(IAsyncResult asyncResult)
    {
        // Blocks or returns according to the AsyncResult; only results from BeginSubscribe can be
        // cast here.
        return ((AsyncResult<StatusEntry>)asyncResult).EndInvoke();
    }

    #region Helpers

    private void CheckAttributeExists(IEnumerable<string> attributes, INode node)
    {
        // Single() throws if the sequence is empty or has more than one name.
        string attribute = attributes.Single();
        this.ValidateAttributeName(attribute, node);
    }

    /// <summary>
    /// Checks that the attribute is handled by this provider.
    /// </summary>
    /// <param name="attribute"></param>
    /// <param name="node"></param>
    protected override void ValidateAttributeName(string attribute, INode node)
    {
        // Called from both the read and the subscribe paths, and overrides the base check with a
        // check against this provider's single name.
        if (!string.IsNullOrEmpty(attribute))
        {
            if (!this.attributes.Contains(attribute))
            {
                // The message includes the requested name and the node's string form.
                throw new System.ArgumentException(string.Format("Attribute {0} does exists for node {1}", attribute, node));
            }
        }
        else
        {
            // A null or empty name is rejected before the list lookup.
            throw new System.ArgumentException("Attribute can not be null or empty");
        }
    }
    #endregion

}
