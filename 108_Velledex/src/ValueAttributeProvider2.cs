/*
 * Serves value attributes of configuration reference nodes through the configuration manager's
 * asynchronous API, and adds an IsModified attribute to the base provider's name maps. Each public
 * Begin method validates the attribute name and builds a configuration specifier. It creates an
 * AsyncResult, returns it at once, and packs it with the node and specifier into a tuple passed as
 * async state. The matching private callback unpacks that tuple, calls the End method, converts
 * the outcome and completes the AsyncResult. The shared mCache service is consulted on reads,
 * records subscriptions on subscribe and drops them on unsubscribe. Publish results pass through
 * the public Publish, which unwraps the tuple state built at subscribe time and forwards to the
 * original publisher with the original tag.
 */
using System;

using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.Common.Status.Serializer;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.InformationModel.Interfaces;

/// <summary>
/// Provides value attributes for the configuration manager
/// </summary>
public class ValueAttributeProvider2 : ValueAttributeProvider, IConfigurationPublishing
{
    /// <summary>
    /// Reference service used in three places: reads treat a non-null reference value for the node
    /// as a reason to report true, SubscribeCallback registers subscriptions in it, and
    /// UnsubscribeCallback removes them.
    /// </summary>
    private readonly ISystemReferenceService mCache;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="publishHandlerFactory">publish handler factory</param>
    /// <param name="logger">logger</param>
    /// <param name="cache">cache of data links and subscriptions</param>
    public ValueAttributeProvider2(IPublishHandlerFactory publishHandlerFactory, ILogger logger, ISystemReferenceService cache)
        : base(publishHandlerFactory, logger)
    {
        mCache = cache;

        // IsModified must be added to both maps: the Begin methods translate names to enums with
        // the first map, and ReadAttributesCallback translates returned enums back to names with
        // the second.
        GetNameToEnumMap().Add("IsModified", ValueAttributeNameEnum.IsModified);

        GetEnumToNameMap().Add(ValueAttributeNameEnum.IsModified, "IsModified");

    }



    #region implementation of IAttributeProvider

    #region methods


    /// <summary>
    /// Reading of attributes
    /// </summary>
    /// <param name="internalReadSpecifier">specifier of the attributes to read</param>
    /// <param name="callback">Async Callback for read attributes call complete</param>
    /// <param name="state">Context</param>
    /// <returns>Async Result</returns>
    public override IAsyncResult BeginReadAttributes(InternalReadSpecifier internalReadSpecifier, AsyncCallback callback, object state)
    {
        // The node must be a configuration reference node; with the as-cast, any other node gives
        // null here, and building the specifier below then dereferences it.
        var theRefNode = internalReadSpecifier.Node as IConfigurationReferenceNode;
        var valueAttributesSpecifier = new List<ValueAttributeSpecifier>();
        foreach (string attributeName in internalReadSpecifier.AttributeNames)
        {
            // Each requested attribute is passed to ValidateAttributeName before the request is
            // built. An attribute name missing from the name map throws KeyNotFoundException at
            // the lookup on the next line.
            ValidateAttributeName(attributeName, internalReadSpecifier.Node);
            valueAttributesSpecifier.Add(new ValueAttributeSpecifier(GetNameToEnumMap()[attributeName], internalReadSpecifier.CallContext));
            
        }

        // The request names the node by its configuration reference identifier plus the workspace
        // handle, with one ValueAttributeSpecifier per requested name in request order.
        GetValueAttributesSpecifier getAttributesSpecifier = new GetValueAttributesSpecifier(
            theRefNode.ConfigurationReference.Identifier,
            ((IConfigurationNode)theRefNode).WorkspaceHandle,
            valueAttributesSpecifier,
            internalReadSpecifier.CallContext);

        // Returned to the caller before the configuration manager answers; only
        // ReadAttributesCallback completes it.
        AsyncResult<IEnumerable<AttributeReadResult>> asyncResult =
            new AsyncResult<IEnumerable<AttributeReadResult>>(callback, state);

        // Element order and types must match the cast in ReadAttributesCallback, which reads the
        // AsyncResult, node and request back by position.
        var info = Tuple.Create(asyncResult, theRefNode, getAttributesSpecifier);

        ((IConfigurationNode)theRefNode).ConfigurationManager.BeginGetValueAttributes(
            getAttributesSpecifier,
            ReadAttributesCallback,
            info);

        return asyncResult;
    }

    /// <summary>
    /// Async callback for Configuration read attributes call
    /// </summary>
    /// <param name="asyncResult">async result</param>
    private void ReadAttributesCallback(IAsyncResult asyncResult)
    {
        try
        {
            // The cast relies on the state built in BeginReadAttributes; if it fails, only the
            // outer catch runs, and that catch logs without completing the caller's AsyncResult.
            var info = (Tuple<AsyncResult<IEnumerable<AttributeReadResult>>, IConfigurationReferenceNode, GetValueAttributesSpecifier>)asyncResult.AsyncState;
            var completionEvent = info.Item1;
            var refNode = info.Item2;
            var getAttributeRequest = info.Item3;

            var theResults = new List<AttributeReadResult>();
            try
            {
                // EndGetValueAttributes is called on the same node's configuration manager that
                // began the call, with the IAsyncResult it passed to this callback.
                var getValueAttributesResult = ((IConfigurationNode)refNode).ConfigurationManager.EndGetValueAttributes(asyncResult);

                if (!getValueAttributesResult.Status.IsSuccessful)
                {
                    // An unsuccessful overall status is thrown rather than returned, so the
                    // StatusException catch below marks the whole request failed with that status.
                    throw new StatusException(getValueAttributesResult.Status, "Fail to read value attribute from configuration manager");
                }

                //Verify that we got what we expected.
                var expectedAttributes = getAttributeRequest.Attributes.Select(v => v.AttributeName);

                var actualAttributes = getValueAttributesResult.AttributeResults.Select(v=>v.AttributeName);

                // Except is a set difference on enum values. For example, asking for {X,
                // IsModified} and receiving {IsModified} gives missing = {X}. Extra returned
                // attributes that were not requested never count as missing; the loop below
                // handles them.
                var missingAttributes = expectedAttributes.Except(actualAttributes).ToArray();

                if (missingAttributes.Any())
                {
                    // One missing attribute fails the whole read with an Unknown status, even for
                    // attributes that did come back.
                    throw new StatusException(
                        new Status(StatusCodes.InformationModelStatus.Unknown, default(StatusType), false),
                        string.Format("Value Attribute received from Config is not one we asked.  {0}",
                            String.Join(",", missingAttributes)));
                }

                foreach (var valueAttributeResult in getValueAttributesResult.AttributeResults)
                {
                    object value;
                    string attributeName;

                    // A returned enum with no name mapping is logged and skipped, so the result
                    // list can end up shorter than the returned set.
                    if (!GetEnumToNameMap().ContainsKey(valueAttributeResult.AttributeName))
                    {
                        String errorMessage =
                            string.Format("Received an unknown value attribute from Configuration:  {0}",
                                valueAttributeResult.AttributeName);

                        LogEntry logEntry = new LogEntry(errorMessage, new List<string> { "Configuration", "AttributeProvider", "General", "Information Model" }, null, TraceEventType.Error);
                        logger.Log(logEntry);
                        continue;
                    }

                    attributeName = GetEnumToNameMap()[valueAttributeResult.AttributeName];
                    // Value stays null for an unsuccessful attribute status, but the entry is
                    // still added so the caller sees that status.
                    value = null;
                    //wether is a success or not, we should add the result to the result
                    if (valueAttributeResult.Status.IsSuccessful)
                    {
                        value = valueAttributeResult.Value;
                    }

                    // A data link for the node means it is modified.
                    if (mCache.GetReferenceValue(((IConfigurationNode)refNode).AccessControlNode.SystemId, refNode.ConfigurationReference) != null)
                    {
                        // The override ignores the attribute name and its status. For example, a
                        // failed attribute whose node has a reference value is reported with value
                        // true and its failing status.
                        value = true;
                    }

                    AttributeReadResult result = new AttributeReadResult()
                    {
                        AttributeName = attributeName,
                        Status = valueAttributeResult.Status,
                        AttributeValue = value,
                    };
                        
                    theResults.Add(result);
                    
                }
            }
            catch (StatusException e)
            {
                // AddFailedReads receives the whole request and the thrown status, so the failure
                // entries carry either the configuration manager's status or the Unknown status
                // built above.
                AddFailedReads(getAttributeRequest, e.Status, ref theResults);

                LogEntry logEntry = new LogEntry("Status Exception reading Configuration attributes", AttributeProviderHandler.ReadPath, null, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", e);
                logEntry.ExtendedProperties.Add("Status", e.Status);
                logEntry.ExtendedProperties.Add("ReferenceIdentifier", refNode.ConfigurationReference.Identifier);
                logger.Log(logEntry);
            }
            catch (Exception e)
            {
                // Any other exception, such as a failed key lookup or cast inside the try, is
                // reported with a generic Unknown status instead of a specific one.
                AddFailedReads(getAttributeRequest, new Status(StatusCodes.InformationModelStatus.Unknown, default(StatusType), false), ref theResults);

                LogEntry logEntry = new LogEntry("Exception reading Configuration Value attributes", AttributeProviderHandler.ReadPath, null, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", e);
                logEntry.ExtendedProperties.Add("ReferenceIdentifier", refNode.ConfigurationReference.Identifier);
                logger.Log(logEntry);


            }

            // Reached after success and after both handled failures, so the caller is completed in
            // each of those paths. False marks completion as asynchronous because it happens
            // inside the manager's callback.
            completionEvent.SetAsCompleted(theResults, null, false);
        }
        catch (Exception ex)
        {
            // Covers failures outside the inner try, such as the state cast or SetAsCompleted
            // itself; it only logs.
            LogEntry logEntry = new LogEntry("Unhandled exception in ReadCallback for Configuration Value AttributeProvider", 
                AttributeProviderHandler.ReadPath, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", ex);
            logger.Log(logEntry);
        }
    }
    

    /// <summary>
    /// Subscribing to value attribute of the attribute manager
    /// </summary>
    /// <param name="node">manage object</param>
    /// <param name="request">Subscription detail</param>
    /// <param name="callback">Async Callback</param>
    /// <param name="state">Async state</param>
    /// <returns>continuation</returns>
    public override IAsyncResult BeginSubscribe(INode node, NodeConfiguration request, AsyncCallback callback, object state)
    {
        IConfigurationReferenceNode refNode = node as IConfigurationReferenceNode;
        // Validation runs before any specifier is built, so an invalid name never reaches the
        // configuration manager.
        ValidateAttributeName(request.GetNodeAttribute(), node);

        // This provider is passed as the publishing target. The caller's publisher and tag are
        // wrapped in a Tuple<IConfigurationPublishing, object>, and the public Publish later casts
        // the publish state back to that exact type.
        SubscribeValueAttributeSpecifier valueAttributeSpecifier = new SubscribeValueAttributeSpecifier(
            request.GetSystemId(),
            refNode.ConfigurationReference.Identifier,
            ((IConfigurationNode)refNode).WorkspaceHandle,
            GetNameToEnumMap()[request.GetNodeAttribute()],
            request.GetIndex(),
            this,
            new Tuple<IConfigurationPublishing, object>(request.GetPublishing(), request.GetTag()),
            request.GetCallContext());

        // Completed only by SubscribeCallback; its StatusEntry carries either a status alone or a
        // status plus the OperationState that BeginUnsubscribe later consumes.
        AsyncResult<StatusEntry> asyncResult = new AsyncResult<StatusEntry>(callback, state);
        // Must match the tuple cast at the start of SubscribeCallback, element by element.
        var info = Tuple.Create(asyncResult, refNode, valueAttributeSpecifier);


        ((IConfigurationNode)refNode).ConfigurationManager.BeginSubscribeValueAttribute(valueAttributeSpecifier, SubscribeCallback, info);
        
        return asyncResult;
    }



    /// <summary>
    /// Async callback for Configuration subscription call
    /// </summary>
    /// <param name="asyncResult">async result</param>
    private void SubscribeCallback(IAsyncResult asyncResult)
    {
        try
        {
            var info = (Tuple<AsyncResult<StatusEntry>, IConfigurationReferenceNode, SubscribeValueAttributeSpecifier>)asyncResult.AsyncState;
            var completionEvent = info.Item1;
            var refNode = info.Item2;
            var subscribeValueAttributeSpecifier = info.Item3;

            var theResult = new StatusEntry();
            try
            {
                var result = ((IConfigurationNode)refNode).ConfigurationManager.EndSubscribeValueAttribute(asyncResult);
                // A failed manager subscription passes its status through unchanged and leaves no
                // state, so nothing is registered with mCache.
                if (result.Status.IsSuccessful == false)
                {
                    theResult.SetStatus(result.Status);
                    theResult.SetState(null);
                }
                else
                {


                    // The setup bundles the node, the new subscription id and the specifier's
                    // publish callback, publish state and context, so mCache can later publish to
                    // the right target.
                    var subscription = new ConfigurationPublishingSetup(refNode, false,
                        result.SubscriptionId,
                        subscribeValueAttributeSpecifier.PublishCallback,
                        subscribeValueAttributeSpecifier.PublishState,
                        subscribeValueAttributeSpecifier.Context);

                    // Add to our subscription list
                    if (mCache.SubscribeModified(subscription, new Action<ConfigurationPublishingSetup>(Publish)))
                    {
                        // Reached only when mCache accepts the subscription. The single-id
                        // SubscriptionSet is what BeginUnsubscribe checks for, since it rejects
                        // any count other than one.
                        var subscriptionIds = new SubscriptionSet();
                        subscriptionIds.SetSubscriptionIds(new List<SubscriptionId> { result.SubscriptionId });
                        // A publish handler is created for PublishActivity under the caller's
                        // context and stored as the request of the OperationState.
                        var publishHandler = publishHandlerFactory.CreatePublishHandler(typeof(PublishActivity), subscribeValueAttributeSpecifier.Context);

                        // The success status wraps the manager's own status as an inner status.
                        theResult.SetStatus(new Status(null, default(StatusType), result.Status, true));

                        var outBoundSubscription = new OperationState();
                        outBoundSubscription.SetResponse(subscriptionIds);
                        outBoundSubscription.SetRequest(publishHandler);
                        theResult.SetState(outBoundSubscription);
                    }
                    else
                    {
                        // When mCache rejects the registration, SubscriptionFailed is reported and
                        // no OperationState is attached.
                        theResult.SetStatus(new Status(StatusCodes.InformationModelStatus.SubscriptionFailed, default(StatusType), false));
                    }
                }

            }
            catch (Exception e)
            {
                // A fresh entry discards any status or state the try block had already set before
                // throwing.
                theResult = new StatusEntry();
                theResult.SetStatus(new Status(StatusCodes.InformationModelStatus.Unknown, default(StatusType), false));
                theResult.SetState(null);

                LogEntry logEntry = new LogEntry("Exception subscribing Configuration value attribute",
                    AttributeProviderHandler.SubscribePath, 
                        null, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", e);
                logger.Log(logEntry);

            }

            // SetAsCompleted runs after success, after a rejected registration and after a handled
            // exception, all with completedSynchronously false.
            completionEvent.SetAsCompleted(theResult, null, false);

        }
        catch (Exception ex)
        {
            LogEntry logEntry = new LogEntry("Unhandled exception in SubscribeCallback for Configuration Value AttributeProvider", 
                AttributeProviderHandler.SubscribePath, 
                    null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", ex);
            logger.Log(logEntry);

        }
    }


    /// <summary>
    /// Unscribe to value attribute of the attribute manager
    /// </summary>
    /// <param name="node">manage object</param>
    /// <param name="attributeName">name of the attribute</param>
    /// <param name="outBoundSubscription">Subscription detail</param>
    /// <param name="context">Cotext</param>
    /// <param name="callback">Async Callback</param>
    /// <param name="state">Publish state</param>
    /// <returns>continuation</returns>
    public override IAsyncResult BeginUnsubscribe(INode node, string attributeName, OperationState outBoundSubscription, CallContext context, AsyncCallback callback, object state)
    {
        // The ids come from the OperationState that SubscribeCallback built.
        List<SubscriptionId> subs = outBoundSubscription.GetResponse().GetSubscriptionIds().ToList();

        ValidateAttributeName(attributeName, node);

        // Exactly one id is required. Zero or several ids throw synchronously to the caller,
        // before any asynchronous work starts.
        if (subs.Count != 1)
        {
            throw new ArgumentException(string.Format("Unsuscribe with count of subscriptions {0} is invalid. It should always be one", subs.Count),
                "outBoundSubscription");
        }

        // Hard casts: a node that is not both a configuration node and a reference node throws
        // InvalidCastException here, before any asynchronous work starts.
        IConfigurationNode theNode = (IConfigurationNode)node;
        IConfigurationReferenceNode theRefNode = (IConfigurationReferenceNode)node;

        UnsubscribeSpecifier unsubscribeSpecifier = new UnsubscribeSpecifier(subs.First(), context);

        AsyncResult<StatusHolder> asyncResult = new AsyncResult<StatusHolder>(callback, state);
        // Must match the tuple cast in UnsubscribeCallback.
        var info = Tuple.Create(asyncResult, theNode, theRefNode);
        theNode.ConfigurationManager.BeginUnsubscribe(unsubscribeSpecifier, UnsubscribeCallback, info);

        return asyncResult;
    }



    /// <summary>
    /// Async Callback for Configuration Unsubscribe Async Call
    /// </summary>
    /// <param name="asyncResult">async result</param>
    private void UnsubscribeCallback(IAsyncResult asyncResult)
    {
        try
        {

            var info = (Tuple<AsyncResult<StatusHolder>, IConfigurationNode, IConfigurationReferenceNode>)asyncResult.AsyncState;
            var completionEvent = info.Item1;
            var theNode = info.Item2; 
            var refNode = info.Item3;

            var theSubscriptionResult = new StatusHolder();
            // The Unknown failure is preset so that, if EndUnsubscribe or mCache throws, the
            // caller still gets a failing status instead of an empty holder.
            theSubscriptionResult.SetStatus(new Status(StatusCodes.InformationModelStatus.Unknown, default(StatusType), false));

            try
            {
                var result = theNode.ConfigurationManager.EndUnsubscribe(asyncResult);

                bool removed = false;
                Status status;   
                
                if (result.Status.IsSuccessful == true)
                {                     
                    // remove the subscription
                    removed = mCache.UnsubscribeModified(refNode, result.SubscriptionId);
                    // The manager succeeded. If mCache had a matching registration, the result is
                    // a success wrapping the manager's status. If not, UnsubscribeNotSubscribed is
                    // reported, still wrapping the manager's status.
                    if (removed)
                    {
                        status = new Status(null, default(StatusType), result.Status, true);
                    }
                    else
                    {
                        status = new Status(StatusCodes.InformationModelStatus.UnsubscribeNotSubscribed, default(StatusType), result.Status, false);
                    }
                }
                else
                {
                    // A manager failure is passed through unchanged, and mCache is not touched.
                    status = result.Status;    
                }

                theSubscriptionResult.SetStatus(status);

            }
            catch (Exception e)
            {                 
                var message = new LogEntry("Exception unsubscribing Configuration attribute", 
                    AttributeProviderHandler.SubscribePath, 
                    null, TraceEventType.Error);
                message.ExtendedProperties.Add("Exception", e);
                logger.Log(message);
            }

            // Completes the caller in every path that reaches the end of the outer try, including
            // after a logged exception, with the preset Unknown status in that case.
            completionEvent.SetAsCompleted(theSubscriptionResult, null, false);
            
        }
        catch (Exception ex)
        {   
            // Reached only for failures outside the inner try, such as the state cast; it only
            // logs.
            var message = new LogEntry("Unhandled exception in UnSubscribeCallback for Configuration AttributeProvider", AttributeProviderHandler.SubscribePath, null, TraceEventType.Error);
            message.ExtendedProperties.Add("Exception", ex);
            logger.Log(message);
        }
    }

    #endregion

    #endregion


    #region IConfigurationPublishing Members


    /// <summary>
    /// Handed to mCache.SubscribeModified as the action for a subscription. It builds a successful
    /// publish result from the setup's Tag and SubscriptionId and sends it to the setup's
    /// Publishing target.
    /// </summary>
    private void Publish(ConfigurationPublishingSetup subscriptionObject)
    {
        var publishResult = new Velledex.CCS.Configuration.Interfaces.Results.PublishResult
        {
            PublishState = subscriptionObject.Tag,
            SubscriptionId = subscriptionObject.SubscriptionId,
            Status = new Status(null, default(StatusType), true)
        };

        subscriptionObject.Publishing.Publish(publishResult);
    }

    /// <summary>
    /// publish callback from configuration side
    /// </summary>
    /// <param name="publishResult">publish results</param>
    public void Publish(Velledex.CCS.Configuration.Interfaces.Results.PublishResult publishResult)
    {

        try
        {
            // PublishState must be the Tuple<IConfigurationPublishing, object> built in
            // BeginSubscribe. Any other state fails the cast, which is only logged, so nothing is
            // published.
            var realState = (Tuple<IConfigurationPublishing, object>)publishResult.PublishState;

            // A new result replaces the tuple with the caller's original tag and keeps the status
            // and subscription id, so the subscriber sees the state it supplied at subscribe time.
            var updatedResults = new Velledex.CCS.Configuration.Interfaces.Results.PublishResult
            {
                PublishState = realState.Item2,
                Status = publishResult.Status,
                SubscriptionId = publishResult.SubscriptionId
            };

            realState.Item1.Publish(updatedResults);
        }
        catch (Exception e)
        {
            var msg = new LogEntry("Unhandled exception occured in Publish", new List<string>(){ "General", "Information Model" }, null, TraceEventType.Error);
            // The attribute name is logged as a fixed IsModified, whatever subscription the failed
            // publish belonged to.
            msg.ExtendedProperties.Add("AttributeName", "IsModified");
            msg.ExtendedProperties.Add("Exception", e);
            logger.Log(msg);
        }
    }

    #endregion
}
