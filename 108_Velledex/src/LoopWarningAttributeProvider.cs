/*
 * Reports whether a configuration reference node is listed in a reference array fetched by a fixed
 * name, and lets callers subscribe to changes of that array's elements. Reads follow the Begin/End
 * pattern: BeginReadAttributes starts the array lookup, ReadCallback resolves the array's
 * elements, tests membership and completes the caller's AsyncResult with one result.
 * BeginSubscribe looks the array up and ends that lookup at once, then subscribes asynchronously;
 * SubscribeCallback stores the subscription id and a publish handler in an OperationState, which
 * BeginUnsubscribe later reads to cancel that single subscription. Each Begin method passes its
 * context to its callback as a Tuple in the async state, and each callback turns exceptions raised
 * inside its try block into a status rather than letting them escape.
 */
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

/// <summary>
/// Class LoopWarningAttributeProvider
/// </summary>
public class LoopWarningAttributeProvider : IAttributeProvider, ISubscriptionProvider
{
    /// <summary>
    /// Used only in SubscribeCallback, to build the publish handler that is stored in the
    /// OperationState.
    /// </summary>
    private readonly IPublishHandlerFactory publishHandlerFactory;
    /// <summary>
    /// Filled once in the constructor with the single attribute name; GetReadableAttributes returns
    /// this same instance.
    /// </summary>
    private readonly List<string> readableAttributes = new List<string>();
    private const string IsLoopWarningVariableAttributeName = "IsLoopWarningVariable";
    /// <summary>
    /// Both read and subscribe resolve the array by this name within the node's workspace.
    /// </summary>
    private const string LoopWarningVariablesReferenceArrayName = "loop_warning_variables";

    /// <summary>
    /// Constructor for LoopWarningAttributeProvider.
    /// </summary>
    /// <param name="publishHandlerFactory">publishHandler factory.</param>
    public LoopWarningAttributeProvider(IPublishHandlerFactory publishHandlerFactory)
    {
        this.readableAttributes.Add(IsLoopWarningVariableAttributeName);
        this.publishHandlerFactory = publishHandlerFactory;
    }
    
    /// <summary>
    /// Gets a collection of readable attributes.
    /// </summary>
    /// <returns>IEnumerable of string.</returns>
    public IEnumerable<string> GetReadableAttributes()
    {
        // Returns the field itself, so any caller holding it shares the provider's list.
        return this.readableAttributes;
    }

    /// <inheritdoc/>
    public IEnumerable<string> GetSubscribableAttributes()
    {
        // Builds a new list on each call, so changes made by a caller do not reach this provider.
        return new List<string>() { IsLoopWarningVariableAttributeName };
    }

    /// <inheritdoc/>
    public IAsyncResult BeginReadAttributes(
        InternalReadSpecifier internalReadSpecifier,
        AsyncCallback callback,
        object state)
    {
        // Stays pending until ReadCallback calls SetAsCompleted on it.
        var retVal = new AsyncResult<IEnumerable<AttributeReadResult>>(callback, state);

        // Reuses the sequence when it is already an IList, otherwise copies it once, so Count and
        // First do not enumerate the source twice.
        var requestedAttributes = internalReadSpecifier.AttributeNames as IList<string> ?? internalReadSpecifier.AttributeNames.ToList();
        // Exactly one name is accepted; asking for none or for two throws here, before any
        // configuration call is made.
        if (requestedAttributes.Count() != 1)
        {
            throw new ArgumentException("Invalid attribute count requested.  This provider only supports one attribute i.e. IsLoopWarningVariable");
        }

        // The one name must equal IsLoopWarningVariable exactly, otherwise ArgumentException.
        ValidateAttribute(requestedAttributes.First(), internalReadSpecifier.Node);

        // The node must be an IConfigurationReferenceNode; any other INode fails this cast
        // synchronously, in the caller's thread.
        var referenceNode = (IConfigurationReferenceNode)internalReadSpecifier.Node;
        var context = internalReadSpecifier.CallContext;

        // 1. Get the loop warning variables reference array.
        var getReferenceSpecifier = new GetReferenceArrayByNameSpecifier(
            referenceNode.ConfigurationManager.Identifier,
            referenceNode.WorkspaceHandle,
            LoopWarningVariablesReferenceArrayName,
            internalReadSpecifier.CallContext);

        // The tuple's item order (node, context, caller's AsyncResult) must match the cast in
        // ReadCallback.
        referenceNode.ConfigurationManager.BeginGetReferenceArrayByName(
            getReferenceSpecifier,
            new AsyncCallback(this.ReadCallback),
            new Tuple<IConfigurationReferenceNode, CallContext, AsyncResult<IEnumerable<AttributeReadResult>>>(
                referenceNode,
                context,
                retVal));

        // Returned before the lookup completes; the caller passes it to EndReadAttributes to get
        // the one-element result list.
        return retVal;
    }

    // 2. For each reference in array, GetChildByAttributeKeyword
    // 3. If output variable exists, return true.
    private void ReadCallback(IAsyncResult asyncResult)
    {
        // Declare all variables up here since they won't be initialized by the
        // outer catch blocks.
        GetChildResult getChildResult = null;
        // Declared before the try along with getChildResult, so the names are in scope for the
        // whole method.
        GetChildrenResult getchildren = null;
        IConfigurationReferenceNode configurationReferenceNode = null;

        // Every path below sets Status and AttributeValue; AttributeName is set once after the try
        // and catches.
        var retVal = new AttributeReadResult();

        // This cast sits outside the try, so state that does not match the tuple built in
        // BeginReadAttributes would escape the callback.
        var internalCallbackState =
            (Tuple<IConfigurationReferenceNode, CallContext, AsyncResult<IEnumerable<AttributeReadResult>>>)asyncResult.AsyncState;

        configurationReferenceNode = internalCallbackState.Item1;
        var context = internalCallbackState.Item2;
        var callerCallback = internalCallbackState.Item3;

        try
        {
            // Ends the lookup started in BeginReadAttributes; its status decides between the
            // absent-array path and the membership test.
            var refArrayResult = configurationReferenceNode.ConfigurationManager.EndGetReferenceArrayByName(asyncResult);

            if (!refArrayResult.Status.IsSuccessful)
            {
                // A failed lookup whose status data is CommonStatus.Good means the array is absent
                // and reports false with a good status. Any other failure makes CreateAttributeReadResult throw a
                // StatusException, which the catch below turns into false with that status.
                retVal = this.CreateAttributeReadResult(configurationReferenceNode, refArrayResult.Status);
            }
            else
            {
                // The array's Elements child and its children are fetched inside this callback and
                // used at once, instead of starting further Begin calls.
                getChildResult = ConfigurationSynchronousWrapper.GetChildByAttributeKeyword(
                    configurationReferenceNode,
                    refArrayResult.ReferenceArray.Identifier,
                    AttributeKeyword.Elements,
                    context);

                if (!getChildResult.Status.IsSuccessful)
                {
                    // Throwing routes this status to the StatusException catch, which reports
                    // false with that same status.
                    throw new StatusException(getChildResult.Status, $"Bad status attempting to GetChildByAttributeKeyword: {AttributeKeyword.Elements} for Node {configurationReferenceNode.BrowsePath}, with status {getChildResult.Status}");
                }
                var childId = getChildResult.Child;

                getchildren = ConfigurationSynchronousWrapper.GetChildren(
                    configurationReferenceNode,
                    childId,
                    context);

                if (!getchildren.Status.IsSuccessful)
                {
                    throw new StatusException(getchildren.Status, $"Bad status attempting to GetChildren: for Node {configurationReferenceNode.BrowsePath}, with status {getchildren.Status}");
                }

                // True when any element's identifier matches this node's configuration reference
                // identifier under ValueAccessKeyEquals. Example: elements A and B with node
                // reference B give true; an empty elements list gives false.
                var hasChildren = getchildren.Children.Any(x => x.Identifier.ValueAccessKeyEquals(configurationReferenceNode.ConfigurationReference.Identifier));

                // A membership answer, true or false, is always reported with a good status.
                retVal.Status = new Status(null, StatusType.Good, true);
                retVal.AttributeValue = hasChildren;
            }
        }
        catch (StatusException sEx)
        {
            // The exception's own status is passed through and the value is reported as false.
            retVal.Status = sEx.Status;
            retVal.AttributeValue = false;
            new LogEntry("Status exception occured in ReadCallback", new List<string>() { "General", "Information Model" }, null, TraceEventType.Error)
            {
                ExtendedProperties =
                {
                    { "NodeId", configurationReferenceNode.NodeId },
                    { "AttributeName", IsLoopWarningVariableAttributeName },
                    { "Exception", sEx }
                }
            };
        }
        catch (Exception ex)
        {
            // Any other exception is reported as InformationModelStatus.UnknownError with the
            // value false.
            retVal.Status = new Status(InformationModelStatus.UnknownError, StatusType.Good, false);
            retVal.AttributeValue = false;
            new LogEntry("Unhandled exception occured in ReadCallback", new List<string>() { "General", "Information Model" }, null, TraceEventType.Error)
            {
                ExtendedProperties =
                {
                    { "NodeId", configurationReferenceNode.NodeId },
                    { "AttributeName", IsLoopWarningVariableAttributeName },
                    { "Exception", ex }
                }
            };
        }

        // Set after the try and catches so every path, including the one through
        // CreateAttributeReadResult, carries the attribute name.
        retVal.AttributeName = IsLoopWarningVariableAttributeName;

        var attributeReadResults = new List<AttributeReadResult>()
        {
            retVal
        };

        // The reader always receives a list of exactly one result, even when the lookup failed;
        // completedSynchronously is false because this runs from the configuration manager's
        // callback.
        callerCallback.SetAsCompleted(attributeReadResults, null, false);
    }

    /// <inheritdoc/>
    public IEnumerable<AttributeReadResult> EndReadAttributes(IAsyncResult asyncResult)
    {                  
        // Accepts only the IAsyncResult returned by BeginReadAttributes; any other type fails the
        // cast.
        return ((AsyncResult<IEnumerable<AttributeReadResult>>)asyncResult).EndInvoke();
    }

    /// <summary>
    /// This helper returns false with a good status only when the failed status carries CommonStatus.Good. Any other
    /// status data, including a non-CommonStatus type, throws a StatusException for the caller's
    /// catch block to convert.
    /// </summary>
    private AttributeReadResult CreateAttributeReadResult(IConfigurationReferenceNode node, Status innerStatus)
    {            
        var status = new Status(null, StatusType.Good, true);            
        var retVal = new AttributeReadResult();

        // Example: a failed status with StatusData CommonStatus.Good returns false with a good
        // status; CommonStatus.NotFound throws; StatusData that is not a CommonStatus at all
        // throws too.
        if (innerStatus.StatusData is CommonStatus)
        {
            var commonStatus = (CommonStatus)innerStatus.StatusData;
            if (commonStatus != CommonStatus.Good)
            {
                throw new StatusException(innerStatus, $"Fail to read value of Attribute {IsLoopWarningVariableAttributeName} from configuration manager for node {node.BrowseName}, having browse path{node.BrowsePath}");
            }
        }
        else
        {
            throw new StatusException(innerStatus, $"Fail to read value of Attribute {IsLoopWarningVariableAttributeName} from configuration manager for node {node.BrowseName}, having browse path{node.BrowsePath}");
        }

        // The result carries the fresh good status, not innerStatus, so the failed lookup's
        // details do not reach the reader.
        retVal.Status = status;
        retVal.AttributeName = IsLoopWarningVariableAttributeName;
        retVal.AttributeValue = false;

        return retVal;
    }

    /// <summary>
    /// Validate the attribute is allowed and the valid is legal.
    /// </summary>
    /// <param name="attributeName">the attribute to be read.</param>
    /// <param name="node">the node.</param>
    private static void ValidateAttribute(string attributeName, INode node)
    {
        // Checked before the name comparison so a missing name gets its own message.
        if (string.IsNullOrEmpty(attributeName))
        {
            throw new ArgumentException("Attribute can not be null or empty");
        }

        // The comparison is ordinal and case-sensitive, so a name differing only in case is
        // rejected.
        if (attributeName != IsLoopWarningVariableAttributeName)
        {
            throw new ArgumentException(
                $"Attribute {attributeName} does not exists for the IsLoopWarningVariable attribute provider for node {node.BrowseName}");
        }
    }

    /// <inheritdoc/>
    public IAsyncResult BeginSubscribe(
        INode node,
        NodeConfiguration subscribeRequest,
        AsyncCallback callback,
        object state)
    {
        var retVal = new AsyncResult<StatusEntry>(callback, state);

        // Here the attribute name comes from the subscribe request rather than from a read
        // specifier.
        ValidateAttribute(subscribeRequest.GetNodeAttribute(), node);

        var referenceNode = (IConfigurationReferenceNode)node;

        var getReferenceSpecifier = new GetReferenceArrayByNameSpecifier(
            referenceNode.ConfigurationManager.Identifier,
            referenceNode.WorkspaceHandle,
            LoopWarningVariablesReferenceArrayName,
            subscribeRequest.GetCallContext());

        // The lookup starts with an empty callback and no state and is ended on the next line, so
        // BeginSubscribe holds the array result before it returns.
        var getReferenceAsyncResult = referenceNode.ConfigurationManager.BeginGetReferenceArrayByName(
            getReferenceSpecifier,
            ar => { },
            null);
        var refArrayResult = referenceNode.ConfigurationManager.EndGetReferenceArrayByName(getReferenceAsyncResult);
        var refArrayStatus = refArrayResult.Status;

        // A failed lookup whose data is CommonStatus.Good means the array is absent. Any other
        // failure throws out of BeginSubscribe itself, to the caller, not through the callback.
        if (!refArrayStatus.IsSuccessful)
        {
            if (!(refArrayStatus.StatusData is CommonStatus) || (CommonStatus)refArrayStatus.StatusData != CommonStatus.Good)
            {
                throw new StatusException(refArrayResult.Status, $"Fail to read IsLoopWarningVariable of Attribute {IsLoopWarningVariableAttributeName} from configuration manager for node {referenceNode.BrowseName}, having browse path{referenceNode.BrowsePath}");
            }

            var notFoundResult = new StatusEntry();
            notFoundResult.SetStatus(new Status(CommonStatus.NotFound, StatusType.Good, false));
            // Completed synchronously because no asynchronous work was started; the caller gets
            // NotFound and no subscription exists to cancel later.
            retVal.SetAsCompleted(notFoundResult, null, true);
            return retVal;
        }

        // Subscribes to changes of the array's Elements collection, taking system id, index,
        // publishing, tag and context from the request.
        var subscribeSpecifier = new SubscribeCollectionChangeSpecifier(
            subscribeRequest.GetSystemId(),
            refArrayResult.ReferenceArray.Identifier,
            referenceNode.WorkspaceHandle,
            AttributeKeyword.Elements,
            subscribeRequest.GetIndex(),
            subscribeRequest.GetPublishing(),
            subscribeRequest.GetTag(),
            subscribeRequest.GetCallContext());

        // The specifier travels in the tuple because SubscribeCallback needs its Context to create
        // the publish handler.
        referenceNode.ConfigurationManager.BeginSubscribeCollectionChange(
            subscribeSpecifier,
            new AsyncCallback(this.SubscribeCallback),
            new Tuple<IConfigurationReferenceNode, AsyncResult<StatusEntry>, SubscribeCollectionChangeSpecifier>(
                referenceNode,
                retVal,
                subscribeSpecifier));

        return retVal;
    }

    private void SubscribeCallback(IAsyncResult asyncResult)
    {
        var internalCallbackState =
            (Tuple<IConfigurationReferenceNode, AsyncResult<StatusEntry>, SubscribeCollectionChangeSpecifier>)asyncResult.AsyncState;

        var configurationReferenceNode = internalCallbackState.Item1;
        var callerCallback = internalCallbackState.Item2;

        // Starts empty so the catch blocks have an entry to set a status on.
        var retVal = new StatusEntry();

        try
        {
            var subscribeResult = configurationReferenceNode.ConfigurationManager.EndSubscribeCollectionChange(asyncResult);

            if (subscribeResult.Status.IsSuccessful)
            {
                // The single subscription id is wrapped in a list. BeginUnsubscribe expects
                // exactly one id in this list when the subscription is later removed.
                var subscriptionIds = new SubscriptionSet();
                subscriptionIds.SetSubscriptionIds(new List<SubscriptionId>() { subscribeResult.SubscriptionId });
                // The handler is created for PublishActivity with the same context as the
                // subscription request.
                var publishHandler = this.publishHandlerFactory.CreatePublishHandler(typeof(PublishActivity), internalCallbackState.Item3.Context);

                retVal = new StatusEntry();
                // The manager's successful status becomes the inner status of a new good status.
                retVal.SetStatus(new Status(null, StatusType.Good, subscribeResult.Status, true));
                var operationState = new OperationState();
                // BeginUnsubscribe reads the ids back through GetResponse, so this response must
                // hold the SubscriptionSet.
                operationState.SetResponse(subscriptionIds);
                operationState.SetRequest(publishHandler);
                operationState.SetIsComplete(false);
                retVal.SetState(operationState);
            }
            else
            {
                // On failure the manager's status is passed through and no OperationState is
                // attached, so nothing is left to unsubscribe.
                retVal.SetStatus(subscribeResult.Status);
                retVal.SetState(null);
            }
        }
        catch (StatusException sEx)
        {
            // Only the status is set here; the entry carries no OperationState from this path.
            retVal.SetStatus(sEx.Status);
            new LogEntry("Status exception occured in SubscribeCallback", new List<string>() { "General", "Information Model" }, null, TraceEventType.Error)
            {
                ExtendedProperties =
                {
                    { "NodeId", configurationReferenceNode.NodeId },
                    { "AttributeName", IsLoopWarningVariableAttributeName },
                    { "Exception", sEx }
                }
            };
        }
        catch (Exception ex)
        {
            // Non-status exceptions become InformationModelStatus.UnknownError.
            retVal.SetStatus(new Status(InformationModelStatus.UnknownError, StatusType.Good, false));
            new LogEntry("Unhandled exception occured in SubscribeCallback", new List<string>() { "General", "Information Model" }, null, TraceEventType.Error)
            {
                ExtendedProperties =
                {
                    { "NodeId", configurationReferenceNode.NodeId },
                    { "AttributeName", IsLoopWarningVariableAttributeName },
                    { "Exception", ex }
                }
            };
        }

        // completedSynchronously is false because this runs from the manager's callback.
        callerCallback.SetAsCompleted(retVal, null, false);
    }

    /// <inheritdoc/>
    public StatusEntry EndSubscribe(IAsyncResult asyncResult)
    {
        // Accepts only the IAsyncResult returned by BeginSubscribe.
        return ((AsyncResult<StatusEntry>)asyncResult).EndInvoke();
    }

    /// <inheritdoc/>
    public IAsyncResult BeginUnsubscribe(
        INode node,
        string attributeName,
        OperationState outBoundSubscription,
        CallContext context,
        AsyncCallback callback,
        object state)
    {
        var retVal = new AsyncResult<StatusHolder>(callback, state);
        // Reads the ids that SubscribeCallback stored; this happens before ValidateAttribute, so a
        // null OperationState fails here first.
        var subscriptionIds = outBoundSubscription.GetResponse().GetSubscriptionIds().ToList();

        ValidateAttribute(attributeName, node);

        // Exactly one id is required, matching the single id SubscribeCallback stores. Example: an
        // empty set throws ArgumentException naming outBoundSubscription.
        if (subscriptionIds.Count() != 1)
        {
            throw new ArgumentException(
                $"Unsuscribe with count of subscriptions {subscriptionIds.Count()} is invalid. It should always be one",
                nameof(outBoundSubscription));
        }

        var referenceNode = (IConfigurationReferenceNode)node;
        // Only the id and context reach the manager; attributeName is used just for validation.
        var unsubscribeSpecifier = new UnsubscribeSpecifier(subscriptionIds.First(), context);

        // The tuple's item order (node, caller's AsyncResult) must match the cast in
        // UnsubscribeCallback.
        referenceNode.ConfigurationManager.BeginUnsubscribe(
            unsubscribeSpecifier,
            new AsyncCallback(this.UnsubscribeCallback),
            new Tuple<IConfigurationReferenceNode, AsyncResult<StatusHolder>>(referenceNode, retVal));

        return retVal;
    }

    /// <summary>
    /// Turns the manager's unsubscribe result into a StatusHolder and completes the AsyncResult
    /// created in BeginUnsubscribe.
    /// </summary>
    private void UnsubscribeCallback(IAsyncResult asyncResult)
    {
        var internalCallbackState =
            (Tuple<IConfigurationReferenceNode, AsyncResult<StatusHolder>>)asyncResult.AsyncState;

        var configurationReferenceNode = internalCallbackState.Item1;
        var callerCallback = internalCallbackState.Item2;

        var retVal = new StatusHolder();

        try
        {
            var unsubscribeResult = configurationReferenceNode.ConfigurationManager.EndUnsubscribe(asyncResult);

            // Success wraps the manager's status as the inner status of a good status; failure
            // passes it through unchanged.
            retVal.SetStatus(unsubscribeResult.Status.IsSuccessful
                ? new Status(null, StatusType.Good, unsubscribeResult.Status, true)
                : unsubscribeResult.Status);
        }
        catch (StatusException sEx)
        {
            retVal.SetStatus(sEx.Status);
            new LogEntry("Status exception occured in UnsubscribeCallback", new List<string>() { "General", "Information Model" }, null, TraceEventType.Error)
            {
                ExtendedProperties =
                {
                    { "NodeId", configurationReferenceNode.NodeId },
                    { "AttributeName", IsLoopWarningVariableAttributeName },
                    { "Exception", sEx }
                }
            };
        }
        catch (Exception ex)
        {
            // Non-status exceptions become InformationModelStatus.UnknownError, as in the other
            // callbacks.
            retVal.SetStatus(new Status(InformationModelStatus.UnknownError, StatusType.Good, false));
            new LogEntry("Unhandled exception occured in UnsubscribeCallback", new List<string>() { "General", "Information Model" }, null, TraceEventType.Error)
            {
                ExtendedProperties =
                {
                    { "NodeId", configurationReferenceNode.NodeId },
                    { "AttributeName", IsLoopWarningVariableAttributeName },
                    { "Exception", ex }
                }
            };
        }

        // The caller's AsyncResult is completed on every path, so EndUnsubscribe always gets a
        // StatusHolder.
        callerCallback.SetAsCompleted(retVal, null, false);
    }

    /// <inheritdoc/>
    public StatusHolder EndUnsubscribe(IAsyncResult asyncResult)
    {
        // Accepts only the IAsyncResult returned by BeginUnsubscribe.
        return ((AsyncResult<StatusHolder>)asyncResult).EndInvoke();
    }
}
