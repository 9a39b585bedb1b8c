/*
 * Exposes a single attribute, "Value", of a configuration reference node for asynchronous read,
 * write, subscribe and unsubscribe, handing each request to the node's ConfigurationManager. Each
 * public Begin method validates the attribute name, casts the node, creates an AsyncResult and
 * passes it to the manager inside a tuple used as async state. The matching private callback
 * unpacks that tuple, calls the manager's End method, turns the outcome or any exception into a
 * status-bearing result, and completes the AsyncResult, which the public End method then returns.
 * IsUnscaled chooses between the scaled and unscaled manager calls. A successful subscribe returns
 * the subscription id that unsubscribe later needs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;

public class ValueAttributeProvider3 : IAttributeProvider, IAttributeWriter, ISubscriptionProvider
{
    private readonly IPublishHandlerFactory publishHandlerFactory;
    private readonly ILogger logger;
    /// <summary>
    /// False by default. When true, read, write and subscribe use the unscaled manager calls, and
    /// each callback reads the flag again to pick the matching End call, so it must not change
    /// while a request is pending. Unsubscribe uses the same manager call either way.
    /// </summary>
    protected bool IsUnscaled;

    /// <summary>
    /// After construction this holds only "Value". It is the list reported as readable, writable
    /// and subscribable, the list ValidateAttributeName checks against, and its first entry names
    /// every read and write result.
    /// </summary>
    protected List<string> AttributeNames = new List<string>();

    public ValueAttributeProvider3(IPublishHandlerFactory publishHandlerFactory, ILogger logger)
    {
        this.publishHandlerFactory = publishHandlerFactory;
        this.logger = logger;
        AttributeNames.Add("Value");
    }

    /// <summary>
    /// Returns the field itself rather than a copy, so all three getters hand out the same list the
    /// provider validates against.
    /// </summary>
    public IEnumerable<string> GetReadableAttributes()
    {
        return AttributeNames;
    }

    public IEnumerable<string> GetWritableAttributes()
    {
        return AttributeNames;
    }

    public IEnumerable<string> GetSubscribableAttributes()
    {
        return AttributeNames;
    }

    public IAsyncResult BeginReadAttributes(InternalReadSpecifier internalReadSpecifier, AsyncCallback callback, object state)
    {
        // The names are enumerated only once; a sequence that is already an IList is used as is.
        // Exactly one name is accepted: ["Value"] passes, while [] or ["Value", "Value"] throws
        // here, before any asynchronous work starts.
        var attributesToRead = internalReadSpecifier.AttributeNames as IList<string> ?? internalReadSpecifier.AttributeNames.ToList();
        if (attributesToRead.Count() != 1)
        {
            throw new ArgumentException("Invalid attribute count requested.  This provider only supports one attribute Value.");
        }
        ValidateAttributeName(attributesToRead.First(), internalReadSpecifier.Node);
        // A node that does not implement IConfigurationReferenceNode fails this cast
        // synchronously, so no AsyncResult is created.
        var nodeReferenceValueVariable = (IConfigurationReferenceNode) internalReadSpecifier.Node;
        var result = new AsyncResult<IEnumerable<AttributeReadResult>>(callback, state);
        // The callback is a shared instance method, so the result to complete and the node to read
        // from must travel with the request in AsyncState.
        var resultTuple = new Tuple<AsyncResult<IEnumerable<AttributeReadResult>>, IConfigurationReferenceNode>(result, nodeReferenceValueVariable);
        var getValueSpec = new GetValueSpecifier(nodeReferenceValueVariable.ConfigurationReference.Identifier, nodeReferenceValueVariable.WorkspaceHandle, internalReadSpecifier.CallContext);

        if (IsUnscaled)
        {
            // The early return keeps the scaled call below from running as well; exactly one Begin
            // call is issued per read.
            nodeReferenceValueVariable.ConfigurationManager.BeginGetUnscaledValue(getValueSpec, ReadCallback, resultTuple);
            return result;
        }
        nodeReferenceValueVariable.ConfigurationManager.BeginGetValue(getValueSpec, ReadCallback, resultTuple);
        return result;
    }


    /// <summary>
    /// Runs when the manager finishes a read. On every path it handles, the list holds exactly one
    /// entry named after the first attribute: with the value on success, with the device status
    /// alone on failure, and with Bad on exception. If the state cannot be unpacked, or completion
    /// itself throws, the outer catch only logs.
    /// </summary>
    private void ReadCallback(IAsyncResult asyncResult)
    {
        try
        {
            var callbackState = (Tuple<AsyncResult<IEnumerable<AttributeReadResult>>, IConfigurationReferenceNode>)asyncResult.AsyncState;
            var result = callbackState.Item1;
            var nodeReferenceValueVariable = callbackState.Item2;
            var attributeReadResults = new List<AttributeReadResult>();

            try
            {
                // The End call has to match the Begin call made in BeginReadAttributes. Both are
                // chosen by IsUnscaled.
                var getValueResult = IsUnscaled ? nodeReferenceValueVariable.ConfigurationManager.EndGetUnscaledValue(asyncResult) : nodeReferenceValueVariable.ConfigurationManager.EndGetValue(asyncResult);
                if (getValueResult.Status.IsSuccessful)
                {
                    attributeReadResults.Add(new AttributeReadResult
                    {
                        AttributeName = AttributeNames.First(),
                        Status = getValueResult.Status,
                        AttributeValue = getValueResult.Value
                    });
                }
                else
                {
                    attributeReadResults.Add(new AttributeReadResult { AttributeName = AttributeNames.First(), Status = getValueResult.Status });
                    var logEntry = new LogEntry("Failed to Read Value.",
                        AttributeProviderHandler.ReadPath, null, TraceEventType.Error);
                    logEntry.ExtendedProperties.Add("Status", getValueResult.Status);
                    logEntry.ExtendedProperties.Add("IsUnscaled", IsUnscaled);
                    logEntry.ExtendedProperties.Add("ReferenceIdentifier", nodeReferenceValueVariable.ConfigurationReference.Identifier);
                    logger.Log(logEntry);
                }
            }
            catch(Exception ex)
            {
                // An exception from the End call is turned into a Bad entry, so the caller gets a
                // one-entry list instead of the exception.
                attributeReadResults.Add(new AttributeReadResult { AttributeName = AttributeNames.First(), Status = new Status(StatusCodes.InformationModelStatus.Bad, StatusType.Bad, false) });
                var logEntry = new LogEntry("Exception reading Value",
                    AttributeProviderHandler.ReadPath, null, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", ex);
                logEntry.ExtendedProperties.Add("IsUnscaled", IsUnscaled);
                logEntry.ExtendedProperties.Add("ReferenceIdentifier", nodeReferenceValueVariable.ConfigurationReference.Identifier);
                logger.Log(logEntry);
            }
            // Reached after both the status path and the caught-exception path, so each callback
            // completes its result once.
            result.SetAsCompleted(attributeReadResults, null, false);
        }
        catch (Exception ex)
        {
            var logEntry = new LogEntry("Unhandled exception in ReadCallback for value attribute provider",
                    AttributeProviderHandler.ReadPath, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", ex);
            logEntry.ExtendedProperties.Add("IsUnscaled", IsUnscaled);
            logger.Log(logEntry);
        }
    }

    /// <summary>
    /// The cast only succeeds for the IAsyncResult returned by BeginReadAttributes. A result from
    /// another Begin method throws InvalidCastException.
    /// </summary>
    public IEnumerable<AttributeReadResult> EndReadAttributes(IAsyncResult asyncResult)
    {
        return ((AsyncResult<IEnumerable<AttributeReadResult>>)asyncResult).EndInvoke();
    }

    /// <summary>
    /// Unlike a read, a write carries exactly one name, which is validated directly with no count
    /// check.
    /// </summary>
    public IAsyncResult BeginWriteAttribute(NodeRequest internalWriteSpecifier, AsyncCallback callback, object state)
    {
        ValidateAttributeName(internalWriteSpecifier.GetName(), internalWriteSpecifier.GetNode());
        var nodeReferenceValueVariable = (IConfigurationReferenceNode)internalWriteSpecifier.GetNode();
        // Outside the edit workspace, a write is accepted only while the node's device is
        // locked. The lock check comes before the user check, so an unlocked device is reported as
        // "not locked" rather than as a user mismatch. Both checks throw synchronously from Begin,
        // so no asynchronous result is created and the callback never runs.
        if (nodeReferenceValueVariable.WorkspaceHandle.WorkspaceId != Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier.WorkspaceId.Edit && !nodeReferenceValueVariable.AccessControlNode.GetLockStatus().IsLocked)
        {
            throw new StatusException(new Status(StatusCodes.InformationModelStatus.InvalidOperation, StatusType.Bad, false),
                $"Cannot edit Attribute {internalWriteSpecifier.GetName()} , device is not locked ");
        }
        // The caller's user context must equal the context that holds the lock. Writes inside the
        // edit workspace skip both checks.
        if (nodeReferenceValueVariable.WorkspaceHandle.WorkspaceId != Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier.WorkspaceId.Edit && !internalWriteSpecifier.GetCallContext().UserContext.IsEqual(nodeReferenceValueVariable.AccessControlNode.GetLockStatus().UserContext))
        {
            throw new StatusException(new Status(StatusCodes.InformationModelStatus.InvalidOperation, StatusType.Bad, false),
                $"Cannot edit Attribute {internalWriteSpecifier.GetName()} , UserContext is invalid");
        }
        // The payload is passed on unchanged. Using the node's own workspace handle sends the
        // write to the same workspace that the lock checks above looked at.
        var setValueSpec = new SetValueSpecifier(nodeReferenceValueVariable.ConfigurationReference.Identifier,
            internalWriteSpecifier.GetPayload(), nodeReferenceValueVariable.WorkspaceHandle, internalWriteSpecifier.GetCallContext());
        var result = new AsyncResult<AttributeWriteResult>(callback, state);
        var resultTuple = new Tuple<AsyncResult<AttributeWriteResult>, IConfigurationReferenceNode>(result, nodeReferenceValueVariable);

        if (IsUnscaled)
        {
            nodeReferenceValueVariable.ConfigurationManager.BeginSetUnscaledValue(setValueSpec, WriteCallback, resultTuple);
            return result;
        }
        nodeReferenceValueVariable.ConfigurationManager.BeginSetValue(setValueSpec, WriteCallback, resultTuple);
        return result;
    }

    /// <summary>
    /// Runs when the manager finishes a write and completes the single AttributeWriteResult. Its
    /// status is the device status whether the write succeeded or failed, or Bad if the End call
    /// throws. Outer failures are only logged, as in ReadCallback.
    /// </summary>
    private void WriteCallback(IAsyncResult asyncResult)
    {
        try
        {
            var callbackState = (Tuple<AsyncResult<AttributeWriteResult>, IConfigurationReferenceNode>)asyncResult.AsyncState;
            var result = callbackState.Item1;
            var nodeReferenceValueVariable = callbackState.Item2;
            // The name is set before the inner try, so the result built on the exception path
            // still carries it.
            var attributeWriteResult = new AttributeWriteResult {AttributeName = AttributeNames.First()};

            try
            {
                var setValueResult = IsUnscaled ? nodeReferenceValueVariable.ConfigurationManager.EndSetUnscaledValue(asyncResult) : nodeReferenceValueVariable.ConfigurationManager.EndSetValue(asyncResult);


                // The device status is copied into the result, and a failure is logged. The
                // exception path below sets Bad explicitly.
                if (setValueResult.Status.IsSuccessful)
                {
                    attributeWriteResult.Status = setValueResult.Status;
                }
                else
                {
                    attributeWriteResult.Status = setValueResult.Status;
                    var logEntry = new LogEntry("Failed to Write Value.",
                        AttributeProviderHandler.ReadPath, null, TraceEventType.Error);
                    logEntry.ExtendedProperties.Add("Status", setValueResult.Status);
                    logEntry.ExtendedProperties.Add("IsUnscaled", IsUnscaled);
                    logEntry.ExtendedProperties.Add("ReferenceIdentifier", nodeReferenceValueVariable.ConfigurationReference.Identifier);
                    logger.Log(logEntry);
                }
            }
            catch (Exception ex)
            {
                attributeWriteResult.Status = new Status(StatusCodes.InformationModelStatus.Bad, StatusType.Bad, false);
                var logEntry = new LogEntry("Exception writing Value",
                    AttributeProviderHandler.ReadPath, null, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", ex);
                logEntry.ExtendedProperties.Add("IsUnscaled", IsUnscaled);
                logEntry.ExtendedProperties.Add("ReferenceIdentifier", nodeReferenceValueVariable.ConfigurationReference.Identifier);
                logger.Log(logEntry);
            }
            // Completion follows both inner paths, so exactly one result is delivered per handled
            // callback.
            result.SetAsCompleted(attributeWriteResult, null, false);
        }
        catch (Exception ex)
        {
            var logEntry = new LogEntry("Unhandled exception in WriteCallback for value attribute provider",
                    AttributeProviderHandler.ReadPath, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", ex);
            logEntry.ExtendedProperties.Add("IsUnscaled", IsUnscaled);
            logger.Log(logEntry);
        }
    }

    /// <summary>
    /// The cast only succeeds for the IAsyncResult returned by BeginWriteAttribute.
    /// </summary>
    public AttributeWriteResult EndWriteAttribute(IAsyncResult asyncResult)
    {
        return ((AsyncResult<AttributeWriteResult>) asyncResult).EndInvoke();
    }

    /// <summary>
    /// The name to validate comes from the request rather than from a separate argument. The system
    /// id, index, publishing settings, tag and call context are copied unchanged into the
    /// specifier.
    /// </summary>
    public IAsyncResult BeginSubscribe(INode sourceNode, NodeConfiguration subscribeRequest, AsyncCallback callback, object state)
    {
        ValidateAttributeName(subscribeRequest.GetNodeAttribute(), sourceNode);
        IConfigurationReferenceNode nodeReferenceValueVariable = (IConfigurationReferenceNode) sourceNode;
        var subscriptionSpec = new SubscribeValueSpecifier(subscribeRequest.GetSystemId(), nodeReferenceValueVariable.ConfigurationReference.Identifier,
            nodeReferenceValueVariable.WorkspaceHandle, subscribeRequest.GetIndex(),
 subscribeRequest.GetPublishing(), subscribeRequest.GetTag(), subscribeRequest.GetCallContext());

        var result = new AsyncResult<StatusEntry>(callback, state);
        // The specifier travels as the third item so the callback can pass its Context to the
        // publish handler factory.
        var resultTuple = new Tuple<AsyncResult<StatusEntry>, IConfigurationReferenceNode, SubscribeValueSpecifier>(result, nodeReferenceValueVariable, subscriptionSpec);


        if (IsUnscaled)
        {
            nodeReferenceValueVariable.ConfigurationManager.BeginSubscribeUnscaledValue(subscriptionSpec, SubscribeCallback, resultTuple);
            return result;
        }
        nodeReferenceValueVariable.ConfigurationManager.BeginSubscribeValue(subscriptionSpec, SubscribeCallback, resultTuple);
        return result;

    }

    /// <summary>
    /// Runs when the manager finishes a subscribe and completes a StatusEntry. Only the success
    /// path attaches an OperationState. The failure and exception paths leave the state null, so
    /// they give no subscription id for a later unsubscribe.
    /// </summary>
    private void SubscribeCallback(IAsyncResult asyncResult)
    {
        try
        {
            var callbackState = (Tuple<AsyncResult<StatusEntry>, IConfigurationReferenceNode, SubscribeValueSpecifier>)asyncResult.AsyncState;
            var result = callbackState.Item1;
            var nodeReferenceValueVariable = callbackState.Item2;
            StatusEntry subscribeValueResult;

            try
            {
                var subscribeResult = IsUnscaled ? nodeReferenceValueVariable.ConfigurationManager.EndSubscribeUnscaledValue(asyncResult) : nodeReferenceValueVariable.ConfigurationManager.EndSubscribeValue(asyncResult);


                if (subscribeResult.Status.IsSuccessful)
                {
                    // The single subscription id from the device is returned to the caller inside
                    // the additions. BeginUnsubscribe later reads it back from
                    // additions.GetResponse() to unsubscribe.
                    var subscriptionIds = new SubscriptionSet();
                    subscriptionIds.SetSubscriptionIds(new List<SubscriptionId> { subscribeResult.SubscriptionId });
                    var handler =
                        publishHandlerFactory.CreatePublishHandler(typeof(PublishActivity), callbackState.Item3.Context);
                    var operationResult = new StatusEntry();
                    // The device status is wrapped in a new Status rather than passed on directly.
                    // A successful unsubscribe is wrapped the same way.
                    operationResult.SetStatus(new Status(null, StatusType.Bad, subscribeResult.Status, true));
                    var additions = new OperationState();
                    additions.SetResponse(subscriptionIds);
                    additions.SetRequest(handler);
                    operationResult.SetState(additions);
                    subscribeValueResult = operationResult;
                }
                else
                {
                    var operationResult = new StatusEntry();
                    operationResult.SetStatus(subscribeResult.Status);
                    // With no state there is no SubscriptionSet to hand to BeginUnsubscribe. A
                    // caller must check the status before trying to unsubscribe.
                    operationResult.SetState(null);
                    subscribeValueResult = operationResult;
                    var logEntry = new LogEntry("Failed to Subscribe Value.",
                        AttributeProviderHandler.SubscribePath, null, TraceEventType.Error);
                    logEntry.ExtendedProperties.Add("Status", subscribeResult.Status);
                    logEntry.ExtendedProperties.Add("IsUnscaled", IsUnscaled);
                    logEntry.ExtendedProperties.Add("ReferenceIdentifier", nodeReferenceValueVariable.ConfigurationReference.Identifier);
                    logger.Log(logEntry);
                }
            }
            catch (Exception ex)
            {
                var operationResult = new StatusEntry();
                // Any exception from the End call or from building the handler or state ends here
                // as Bad with no state, even if the manager had already created a subscription.
                operationResult.SetStatus(new Status(StatusCodes.InformationModelStatus.Bad, StatusType.Bad, false));
                operationResult.SetState(null);
                subscribeValueResult = operationResult;
                var logEntry = new LogEntry("Exception subscribing to Value",
                    AttributeProviderHandler.SubscribePath, null, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", ex);
                logEntry.ExtendedProperties.Add("IsUnscaled", IsUnscaled);
                logEntry.ExtendedProperties.Add("ReferenceIdentifier", nodeReferenceValueVariable.ConfigurationReference.Identifier);
                logger.Log(logEntry);
            }
            // Completion follows all three inner paths.
            result.SetAsCompleted(subscribeValueResult, null, false);
        }
        catch (Exception ex)
        {
            var logEntry = new LogEntry("Unhandled exception in SubscribeCallback for value attribute provider",
                    AttributeProviderHandler.SubscribePath, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", ex);
            logEntry.ExtendedProperties.Add("IsUnscaled", IsUnscaled);
            logger.Log(logEntry);
        }
    }

    /// <summary>
    /// The cast only succeeds for the IAsyncResult returned by BeginSubscribe.
    /// </summary>
    public StatusEntry EndSubscribe(IAsyncResult asyncResult)
    {
        return ((AsyncResult<StatusEntry>) asyncResult).EndInvoke();
    }

    /// <summary>
    /// The additions must be the OperationState returned by a successful subscribe. Its
    /// subscription ids are read before the name is validated, so a missing state fails before any
    /// name check.
    /// </summary>
    public IAsyncResult BeginUnsubscribe(INode sourceNode, string propertyName, OperationState additions, CallContext callContext, AsyncCallback callback, object state)
    {
        // The ids are copied into a list once so that Count and First below do not enumerate the
        // set again.
        var outBoundSubscription = additions.GetResponse().GetSubscriptionIds().ToList();
        ValidateAttributeName(propertyName, sourceNode);

        // A successful subscribe always stores exactly one id, so any other count means the
        // additions did not come from this provider's subscribe.
        if (outBoundSubscription.Count() != 1)
        {
            throw new ArgumentException(
                $"Unsubscribe with count of subscriptions {outBoundSubscription.Count()} is invalid. It should always be one", nameof(outBoundSubscription));
        }
        IConfigurationReferenceNode nodeReferenceValueVariable = (IConfigurationReferenceNode)sourceNode;
        // Only the subscription id and call context reach the manager. The node is used to find
        // the manager and for logging, and no scaled or unscaled choice applies.
        var unSubscribeSpec = new UnsubscribeSpecifier(outBoundSubscription.First(), callContext);
        var result = new AsyncResult<StatusHolder>(callback, state);
        var resultTuple = new Tuple<AsyncResult<StatusHolder>, IConfigurationReferenceNode>(result, nodeReferenceValueVariable);

        nodeReferenceValueVariable.ConfigurationManager.BeginUnsubscribe(unSubscribeSpec, UnSubscribeCallback, resultTuple);

        return result;
    }

    /// <summary>
    /// Runs when the manager finishes an unsubscribe and completes a StatusHolder. A failed status
    /// from the manager is passed on without logging; only an exception is logged.
    /// </summary>
    private void UnSubscribeCallback(IAsyncResult asyncResult)
    {
        try
        {
            var callbackState = (Tuple<AsyncResult<StatusHolder>, IConfigurationReferenceNode>)asyncResult.AsyncState;
            var result = callbackState.Item1;
            var nodeReferenceValueVariable = callbackState.Item2;
            var operationResult = new StatusHolder();
            // Bad is set up front, so if EndUnsubscribe throws, the result completed below still
            // reports Bad without the catch block having to set it.
            operationResult.SetStatus(new Status(StatusCodes.InformationModelStatus.Bad, StatusType.Bad, false));
            try
            {
                var unsubscribeResult = nodeReferenceValueVariable.ConfigurationManager.EndUnsubscribe(asyncResult);


                if (unsubscribeResult.Status.IsSuccessful)
                {
                    // This mirrors the successful-subscribe wrapping, so a caller reads both
                    // results the same way.
                    operationResult.SetStatus(new Status(null, StatusType.Bad, unsubscribeResult.Status, true));
                }
                else
                {
                    operationResult.SetStatus(unsubscribeResult.Status);
                }
            } 
            catch (Exception ex)
            {
                var logEntry = new LogEntry("Exception unsubscribing value attribute",
                    AttributeProviderHandler.SubscribePath, null, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", ex);
                logEntry.ExtendedProperties.Add("IsUnscaled", IsUnscaled);
                logEntry.ExtendedProperties.Add("ReferenceIdentifier", nodeReferenceValueVariable.ConfigurationReference.Identifier);
                logger.Log(logEntry);
            }
            // Completion follows both the status path and the caught exception.
            result.SetAsCompleted(operationResult, null, false);
        }
        catch (Exception ex)
        {
            var logEntry = new LogEntry("Unhandled exception in UnSubscribeCallback for Value AttributeProvider",
                    AttributeProviderHandler.SubscribePath, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", ex);
            logEntry.ExtendedProperties.Add("IsUnscaled", IsUnscaled);
            logger.Log(logEntry);
        }
    }

    /// <summary>
    /// The cast only succeeds for the IAsyncResult returned by BeginUnsubscribe.
    /// </summary>
    public StatusHolder EndUnsubscribe(IAsyncResult asyncResult)
    {
        return ((AsyncResult<StatusHolder>)asyncResult).EndInvoke();
    }


    /// <summary>
    /// Throws ArgumentException on null or empty, then on any name not in AttributeNames. Names are
    /// compared with ordinal, case-sensitive ==, so "Value" passes and "value" is rejected. Every
    /// Begin method calls this before creating an AsyncResult, so a bad name never reaches the
    /// manager.
    /// </summary>
    private void ValidateAttributeName(string attributeName, INode source)
    {
        if (string.IsNullOrEmpty(attributeName))
        {
            throw new ArgumentException("Attribute can not be null or empty");
        }
        if (!AttributeNames.Exists(att => att == attributeName))
        {
            throw new ArgumentException(
                $"Attribute {attributeName} does not exists for the Value attribute provider for node {source.BrowseName}");
        }
    }
}
