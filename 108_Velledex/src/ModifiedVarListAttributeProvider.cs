/*
 * Serves one attribute, ModifiedVariableList, on topology element nodes, for both reads and
 * subscriptions. A read asks the node's configuration manager for its modified variable references
 * and merges in the references the bulk edit service reports for the node's system. It then stores
 * the merged list per SystemId and returns the matching edit browse paths. A subscription is made
 * with the configuration manager, and the node is also registered with the bulk edit service.
 * Notifications from either side arrive at Publish or ModifiedVarListPublishCallback, which
 * forward them to the client only when a fresh merged list differs from the one the last read
 * stored, with that stored list guarded by one lock object.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using PublishResult = Velledex.CCS.Configuration.Interfaces.Results.PublishResult;
using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;

/// <summary>
/// Attribute holding the modified variable list
/// </summary>
public class ModifiedVarListAttributeProvider : IAttributeProvider, ISubscriptionProvider, IConfigurationPublishing
{
    /// <summary>
    /// The name of the attribute served by this provider
    /// </summary>
    private const string ModifiedVariableListAttributeName = "ModifiedVariableList";

    /// <summary>
    /// The log categories
    /// </summary>
    private static List<string> LogCategories => new List<string> { "General", "Information Model" };

    /// <summary>
    /// The list of the attribute names
    /// </summary>
    private readonly List<string> _attributeNames = new List<string>();

    /// <summary>
    /// THe parameter browse path builder
    /// </summary>
    private readonly IParameterBrowsePathBuilder _parameterBrowsePathBuilder;

    /// <summary>
    /// The publish handler factory
    /// </summary>
    private readonly IPublishHandlerFactory _publishHandlerFactory;

    /// <summary>
    /// The logger used to log
    /// </summary>
    public ILogger Logger { get; set; }

    /// <summary>
    /// Consolidated modified variable list of each device, as its last read left it
    /// </summary>
    private readonly Dictionary<SystemId, IList<Reference>> _lastConsolidatedModifiedList = new Dictionary<SystemId, IList<Reference>>();

    /// <summary>
    /// The semaphore used to deal with multi threading
    /// </summary>
    private readonly object _threadSemaphore = new object();

    /// <summary>
    /// The bulk edit cache
    /// </summary>
    private readonly ISystemReferenceService _bulkEditDataSourceAccess;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="parameterBrowsePathBuilder"> the parameter browse path builder </param>
    /// <param name="publishHandlerFactory">The publish handler factory</param>
    /// <param name="bulkEditDataSourceAccess">The bulk edit cache</param>
    /// <param name="logger">the logger</param>
    public ModifiedVarListAttributeProvider(
        IParameterBrowsePathBuilder parameterBrowsePathBuilder,
        IPublishHandlerFactory publishHandlerFactory,
        ISystemReferenceService bulkEditDataSourceAccess,
        ILogger logger)

    {
        // _attributeNames receives the single name here. The logger is a public settable property,
        // so every callback and the merge step log through whatever it holds at the time they run.
        _attributeNames.Add(ModifiedVariableListAttributeName);
        _publishHandlerFactory = publishHandlerFactory;
        _parameterBrowsePathBuilder = parameterBrowsePathBuilder;
        _bulkEditDataSourceAccess = bulkEditDataSourceAccess;
        Logger = logger;
    }

    /// <summary>
    /// Get Readable attribute
    /// </summary>
    /// <returns> Readable attribute </returns>
    public IEnumerable<string> GetReadableAttributes()
    {
        // Returns the field list itself, which holds exactly the one name added in the
        // constructor.
        return _attributeNames;
    }

    /// <summary>
    /// Get the attribute names
    /// </summary>
    /// <returns> The attribute names </returns>
    public IEnumerable<string> GetSubscribableAttributes()
    {
        // Builds a fresh one-item list on each call, with the same single name that reads accept.
        return new List<string>() { ModifiedVariableListAttributeName };
    }


    /// <summary>
    /// See <see cref="IAttributeProvider.BeginReadAttributes"/>.
    /// </summary>
    public IAsyncResult BeginReadAttributes(InternalReadSpecifier internalReadSpecifier, AsyncCallback callback, object state)
    {
        // This AsyncResult is returned to the caller at once and completed later in ReadCallback.
        // The caller's callback and state ride on it, not on the configuration manager call.
        var asyncResult = new AsyncResult<IEnumerable<AttributeReadResult>>(callback, state);
        // Copies the names only when they are not already a list, so Count and First below work on
        // one materialised collection.
        IList<string> attributeNames = internalReadSpecifier.AttributeNames as IList<string> ?? internalReadSpecifier.AttributeNames.ToList();

        //Support only one attribute
        if (attributeNames.Count != 1)
        {
            throw new ArgumentException("Invalid attribute count requested.  This provider only supports one attribute i.e. ModifiedVariableList.");
        }

        // Argument errors are thrown synchronously from this Begin call, before any asynchronous
        // work starts. Zero or two names fail the count check, and one empty or wrong name fails
        // here.
        ValidateAttribute(attributeNames.First(), internalReadSpecifier.Node);

        // The node must be an ITopologyElementNode; any other INode makes this cast throw
        // InvalidCastException.
        var topologyElementNode = (ITopologyElementNode)internalReadSpecifier.Node;
        var callContext = internalReadSpecifier.CallContext;
        var specifier = new GetModifiedVarListSpecifier(internalReadSpecifier.CallContext);
        // ReadCallback unpacks this tuple by position, so its three items must stay in node,
        // context, result order.
        topologyElementNode.View.ConfigurationManager.BeginGetModifiedVarList(specifier, ReadCallback, new Tuple<ITopologyElementNode, CallContext, AsyncResult<IEnumerable<AttributeReadResult>>>(topologyElementNode, callContext, asyncResult));

        return asyncResult;
    }


    /// <summary>
    /// Handles the completion of the begin read
    /// </summary>
    /// <param name="ar"> Contains the async callback</param>
    private void ReadCallback(IAsyncResult ar)
    {
        // The tuple type here must match the one built in BeginReadAttributes. The cast sits
        // outside the try block, so only code inside the try has its failures turned into a
        // status.
        var tuple = (Tuple<ITopologyElementNode, CallContext, AsyncResult<IEnumerable<AttributeReadResult>>>)ar.AsyncState;
        var elementNode = tuple.Item1;
        var callContext = tuple.Item2;
        var asyncResult = tuple.Item3;
        // modifiedVariableList stays null on every path except full success, so a failed read
        // still yields one result, with a null value and the failing status.
        ModifiedVariableList modifiedVariableList = null;
        Status status = null;

        try
        {
            var result = elementNode.View.ConfigurationManager.EndGetModifiedVarList(ar);

            if (result.Status.IsSuccessful)
            {
                // The bulk edit references are looked up by the SystemId of the node's
                // access-control node, the same key used for the stored list below.
                var modifiedBulkEditReferences = _bulkEditDataSourceAccess.GetModifiedReferences(elementNode.View.AccessControlNode.SystemId);
                var consolidatedModifiedListLocal = ConsolidateModifedVariableLists(result.ModifiedVarList, modifiedBulkEditReferences);
                {
                    //Update the local consolidated modified list
                    lock (_threadSemaphore)
                    {
                        // The entry is replaced and filled inside one lock, so
                        // IsConsolidateModifiedListChanged, which takes the same lock, never sees
                        // a half-filled list. The indexer adds the key on the first read for a
                        // device and overwrites it on later reads.
                        _lastConsolidatedModifiedList[elementNode.View.AccessControlNode.SystemId] = new List<Reference>();
                        foreach (var reference in consolidatedModifiedListLocal.ToList())
                        {
                            _lastConsolidatedModifiedList[elementNode.View.AccessControlNode.SystemId].Add(reference);
                        }
                    }
                }

                // Browse paths are built from the merged identifiers, so references known only to
                // the bulk edit service appear in the result too.
                var parameterPaths = _parameterBrowsePathBuilder.GetEditBrowsePaths(
                    elementNode.View,
                    elementNode.View.ConfigurationManager,
                    callContext,
                    consolidatedModifiedListLocal.Select(r => r.Identifier));

                modifiedVariableList = new ModifiedVariableList
                {
                    ModifiedVariableBrowsePaths = parameterPaths
                };

                status = result.Status;
            }
            else
            {
                // A failed configuration manager status is passed through unchanged, and the
                // stored list for the device stays as it was.
                status = result.Status;
            }
        }
        catch (StatusException e)
        {
            // A StatusException keeps its own status, and the node id, attribute name and
            // exception go to the log.
            status = e.Status;
            var logEntry = new LogEntry("Status exception occured in ReadCallback", LogCategories, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("NodeId", elementNode.NodeId);
            logEntry.ExtendedProperties.Add("AttributeName", ModifiedVariableListAttributeName);
            logEntry.ExtendedProperties.Add("Exception", e);
            Logger.Log(logEntry);
        }
        catch (Exception e)
        {
            // Any other exception maps to a new Status built from InformationModelStatus.None and
            // false; the exception itself reaches only the log.
            status = new Status(StatusCodes.InformationModelStatus.None, default(StatusType), false);
            var logEntry = new LogEntry("Unhandled exception occured in ReadCallback", LogCategories, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("NodeId", elementNode.NodeId);
            logEntry.ExtendedProperties.Add("AttributeName", ModifiedVariableListAttributeName);
            logEntry.ExtendedProperties.Add("Exception", e);
            Logger.Log(logEntry);
        }

        // Reached on every path out of the try block, so the caller always gets exactly one
        // AttributeReadResult named ModifiedVariableList.
        var readResult = new AttributeReadResult { AttributeName = ModifiedVariableListAttributeName, Status = status, AttributeValue = modifiedVariableList };
        var results = new List<AttributeReadResult> { readResult };
        asyncResult.SetAsCompleted(results, null, true);
    }


    /// <summary>
    /// See <see cref="IAttributeProvider.EndReadAttributes"/>.
    /// </summary>
    public IEnumerable<AttributeReadResult> EndReadAttributes(IAsyncResult asyncResult)
    {
        // The cast assumes the IAsyncResult came from BeginReadAttributes; EndInvoke returns the
        // list that ReadCallback set.
        return ((AsyncResult<IEnumerable<AttributeReadResult>>)asyncResult).EndInvoke();
    }

    /// <summary>
    /// Validates the attribute.
    /// </summary>
    /// <param name="attributeName">
    /// Name of the attribute.
    /// </param>
    /// <param name="component">
    /// The component.
    /// </param>
    /// <exception cref="System.ArgumentException">
    /// </exception>
    private static void ValidateAttribute(string attributeName, INode component)
    {
        // Null and empty names are rejected with their own message before the name comparison.
        if (string.IsNullOrEmpty(attributeName))
        {
            throw new ArgumentException($"Attribute can not be null or empty");
        }

        // Uses the ordinal, case-sensitive string equality operator, so a name such as
        // modifiedVariableList is rejected.
        if (attributeName != ModifiedVariableListAttributeName)
        {
            throw new ArgumentException($"Attribute {attributeName} does not exists for the ModifiedVariableList attribute provider for node {component.BrowsePath}");
        }
    }

    /// <summary>
    /// Begins the subscription to the modified variable list attribute.
    /// </summary>
    public IAsyncResult BeginSubscribe(INode node, NodeConfiguration subscribeRequest, AsyncCallback callback, object state)
    {
        // Completed in SubscribeCallback with a StatusEntry whose state is the OperationState that
        // BeginUnsubscribe later needs.
        var asyncResult = new AsyncResult<StatusEntry>(callback, state);
        // The attribute name comes from the subscribe request; a wrong name throws here, before
        // the node cast.
        ValidateAttribute(subscribeRequest.GetNodeAttribute(), node);
        var topologyElementNode = (ITopologyElementNode)node;
        // The publish callback, the client state, the context and the node are packed into one
        // tuple. Publish later unpacks it, and it relies on this exact order.
        var specifier = new SubscribeModifiedVarListSpecifier(subscribeRequest.GetSystemId(), subscribeRequest.GetIndex(), this, new Tuple<IConfigurationPublishing, object, CallContext, ITopologyElementNode>(subscribeRequest.GetPublishing(), subscribeRequest.GetTag(), subscribeRequest.GetCallContext(), topologyElementNode), subscribeRequest.GetCallContext());

        // SubscribeCallback reads the node, the AsyncResult and this specifier by position. The
        // specifier goes along so its publish target, state and context can be reused when
        // registering with the bulk edit service.
        topologyElementNode.View.ConfigurationManager.BeginSubscribeModifiedVarList(specifier, SubscribeCallback,
            new Tuple<ITopologyElementNode, AsyncResult<StatusEntry>, SubscribeModifiedVarListSpecifier>(topologyElementNode, asyncResult, specifier));

        return asyncResult;
    }

    /// <summary>
    /// Handles the completion of the subscription
    /// </summary>
    /// <param name="ar"> Contains the async callback</param>
    private void SubscribeCallback(IAsyncResult ar)
    {
        var tuple = (Tuple<ITopologyElementNode, AsyncResult<StatusEntry>, SubscribeModifiedVarListSpecifier>)ar.AsyncState;
        var elementNode = tuple.Item1;
        var asyncResult = tuple.Item2;
        // outBoundSubscription stays null unless both the configuration manager subscription and
        // the bulk edit registration succeed.
        OperationState outBoundSubscription = null;
        SubscriptionSet variableSubscribeResult = null;
        var specifier = tuple.Item3;
        Status status = null;

        try
        {
            var result = elementNode.View.ConfigurationManager.EndSubscribeModifiedVarList(ar);


            if (result.Status.IsSuccessful)
            {
                // ModifiedVarListPublishCallback, registered together with this specifier, takes a
                // SubscriptionSpecifier and reads its node, context, subscription id, payload and
                // publishing target.
                var registeredNode = new SubscriptionSpecifier(elementNode, result.SubscriptionId, specifier.PublishCallback, specifier.PublishState, specifier.Context);

                if (_bulkEditDataSourceAccess.RegisterNode(registeredNode, ModifiedVarListPublishCallback))
                {
                    variableSubscribeResult = new SubscriptionSet();
                    variableSubscribeResult.SetSubscriptionIds(new List<SubscriptionId> { result.SubscriptionId });
                    // The new status wraps the configuration manager's status as its inner status
                    // and is marked successful.
                    status = new Status(null, default(StatusType), result.Status, true);

                    // The publish handler is created for the subscribe request's call context and
                    // stored as the request of the OperationState.
                    var publishHandler = _publishHandlerFactory.CreatePublishHandler(typeof(PublishActivity), specifier.Context);
                    outBoundSubscription = new OperationState();
                    outBoundSubscription.SetResponse(variableSubscribeResult);
                    outBoundSubscription.SetRequest(publishHandler);
                    // The resulting OperationState carries the single subscription id, which
                    // BeginUnsubscribe later requires.
                    outBoundSubscription.SetIsComplete(false);
                }
                else
                {
                    // Reached when the configuration manager subscription succeeded but the bulk
                    // edit registration did not. The caller gets DeviceConnectionFailure wrapping
                    // the successful status, and no OperationState.
                    status = new Status(StatusCodes.InformationModelStatus.DeviceConnectionFailure, default(StatusType), result.Status, false);
                }
            }

            else
            {
                status = result.Status;
            }
        }
        catch (StatusException e)
        {
            // Exceptions are handled as in ReadCallback: a StatusException keeps its status,
            // anything else becomes the None status, and both are logged with the node id.
            status = e.Status;
            var logEntry = new LogEntry("Status exception occured in SubscribeCallback", LogCategories, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("NodeId", elementNode.NodeId);
            logEntry.ExtendedProperties.Add("AttributeName", ModifiedVariableListAttributeName);
            logEntry.ExtendedProperties.Add("Exception", e);
            Logger.Log(logEntry);
        }
        catch (Exception e)
        {
            status = new Status(StatusCodes.InformationModelStatus.None, default(StatusType), false);
            var logEntry = new LogEntry("Unhandled exception occured in SubscribeCallback", LogCategories, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("NodeId", elementNode.NodeId);
            logEntry.ExtendedProperties.Add("AttributeName", ModifiedVariableListAttributeName);
            logEntry.ExtendedProperties.Add("Exception", e);
            Logger.Log(logEntry);
        }

        // Always completes the caller's AsyncResult; the state is null on every failure path.
        var result1 = new StatusEntry();
        result1.SetState(outBoundSubscription);
        result1.SetStatus(status);
        asyncResult.SetAsCompleted(result1, null, true);
    }

    /// <summary>
    /// Ends the subscription to the modified variable list attribute.
    /// </summary>
    public StatusEntry EndSubscribe(IAsyncResult asyncResult)
    {
        // The cast assumes the IAsyncResult came from BeginSubscribe.
        return ((AsyncResult<StatusEntry>)asyncResult).EndInvoke();
    }

    /// <summary>
    /// Begins the unsubscription from the modified variable list attribute.
    /// </summary>
    public IAsyncResult BeginUnsubscribe(INode node, string attributeName, OperationState outBoundSubscription, CallContext context, AsyncCallback callback, object state)
    {
        var asyncResult = new AsyncResult<StatusHolder>(callback, state);
        // The OperationState must be the one SubscribeCallback built, whose response is a
        // SubscriptionSet of subscription ids.
        var outBoundSubscriptionValues = outBoundSubscription.GetResponse().GetSubscriptionIds().ToList();
        ValidateAttribute(attributeName, node);

        // Exactly one id is required, matching what SubscribeCallback stores; zero or several
        // throw synchronously.
        if (outBoundSubscriptionValues.Count != 1)
        {
            throw new ArgumentException($"Unsuscribe with count of subscriptions {outBoundSubscriptionValues.Count} is invalid. It should always be one", "outBoundSubscription");
        }

        var topologyElementNode = (ITopologyElementNode)node;
        var specifier = new UnsubscribeSpecifier(outBoundSubscriptionValues.First(), context);
        // Only the node and the AsyncResult travel to UnsubscribeCallback; the system to
        // unregister is taken from the node there.
        topologyElementNode.View.ConfigurationManager.BeginUnsubscribe(specifier, UnsubscribeCallback, new Tuple<ITopologyElementNode, AsyncResult<StatusHolder>>(topologyElementNode, asyncResult));

        return asyncResult;
    }

    private void UnsubscribeCallback(IAsyncResult ar)
    {
        var tuple = (Tuple<ITopologyElementNode, AsyncResult<StatusHolder>>)ar.AsyncState;
        var elementNode = tuple.Item1;
        var asyncResult = tuple.Item2;
        Status status = null;

        try
        {
            var result = elementNode.View.ConfigurationManager.EndUnsubscribe(ar);
            // Unregistering is attempted whenever EndUnsubscribe returns, whatever its status, and
            // it uses the node's SystemId rather than the subscription id.
            var isUnregistered = _bulkEditDataSourceAccess.UnregisterSystem(elementNode.View.AccessControlNode.SystemId);
            // There are three outcomes. Both steps succeeding gives a successful status wrapping
            // the configuration manager's; a successful unsubscribe with a failed unregister gives
            // BulkEditExists; a failed unsubscribe passes its own status through, even if
            // unregistering worked.
            if (result.Status.IsSuccessful && isUnregistered)
            {
                status = new Status(null, default(StatusType), result.Status, true);

            }
            else if (result.Status.IsSuccessful && !isUnregistered)
            {
                status = new Status(StatusCodes.InformationModelStatus.BulkEditExists, default(StatusType), false);
            }
            else
            {
                status = result.Status;
            }
        }
        catch (StatusException e)
        {
            status = e.Status;
            var logEntry = new LogEntry("Status exception occured in UnsubscribeCallback", LogCategories, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("NodeId", elementNode.NodeId);
            logEntry.ExtendedProperties.Add("AttributeName", ModifiedVariableListAttributeName);
            logEntry.ExtendedProperties.Add("Exception", e);
            Logger.Log(logEntry);
        }
        catch (Exception e)
        {
            status = new Status(StatusCodes.InformationModelStatus.None, default(StatusType), false);
            var logEntry = new LogEntry("Unhandled exception occured in UnsubscribeCallback", LogCategories, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("NodeId", elementNode.NodeId);
            logEntry.ExtendedProperties.Add("AttributeName", ModifiedVariableListAttributeName);
            logEntry.ExtendedProperties.Add("Exception", e);
            Logger.Log(logEntry);
        }

        // The caller's AsyncResult is always completed with a StatusHolder carrying whichever
        // status was set above.
        var result1 = new StatusHolder();
        result1.SetStatus(status);
        asyncResult.SetAsCompleted(result1, null, true);
    }

    /// <summary>
    /// Ends the unsubscription from the modified variable list attribute.
    /// </summary>
    public StatusHolder EndUnsubscribe(IAsyncResult asyncResult)
    {
        return ((AsyncResult<StatusHolder>)asyncResult).EndInvoke();
    }

    /// <summary>
    /// Checks to see if the CV List of the subscribed node's device is changed.
    /// </summary>
    private bool IsConsolidateModifiedListChanged(CallContext context, ITopologyElementNode topologyElementNode)
    {
        // False is the default, and it is also the result after a failed fetch or an exception, so
        // those cases never publish.
        var isChanged = false;
        try
        {
            var modifiedVariableService = topologyElementNode.View.ConfigurationManager;
            var specifier = new GetModifiedVarListSpecifier(context);
            // End is called straight after Begin with an empty callback and no state, so the
            // result is taken within this method rather than in a callback.
            var task = modifiedVariableService.BeginGetModifiedVarList(specifier, ar => { }, null);

            var result = modifiedVariableService.EndGetModifiedVarList(task);

            if (!result.Status.IsSuccessful)
            {
                var failureEntry = new LogEntry("Failed to getModifiedVarListResult in IsConsolidateModifiedListChanged", LogCategories, null, TraceEventType.Information);
                failureEntry.ExtendedProperties.Add("AttributeName", ModifiedVariableListAttributeName);
                Logger.Log(failureEntry);
            }
            else
            {
                // The fresh merged list is built the same way as in ReadCallback, so it is
                // comparable with the stored one.
                var modifiedBulkEditReferences = _bulkEditDataSourceAccess.GetModifiedReferences(topologyElementNode.View.AccessControlNode.SystemId);
                var consolidatedModifiedListLocal = ConsolidateModifedVariableLists(result.ModifiedVarList, modifiedBulkEditReferences);
                var listChanged = false;
                IList<Reference> lastConsolidatedModifiedList;
                // The lock makes reading the stored list and comparing against it one step
                // relative to a concurrent ReadCallback replacing it.
                lock (_threadSemaphore)
                {
                    // A device that no read has left a list for compares with an empty one.
                    lastConsolidatedModifiedList = _lastConsolidatedModifiedList.TryGetValue(topologyElementNode.View.AccessControlNode.SystemId, out var last) ? last : new List<Reference>();
                    // Different counts mean changed. With equal counts, each fresh reference is
                    // searched for in the stored list by ValueAccessKeyEquals. For example, stored
                    // [A, B] against fresh [A, C] finds no match for C and reports a change, while
                    // stored [B, A] against fresh [A, B] reports none, so order does not matter.
                    if (lastConsolidatedModifiedList.Count() == consolidatedModifiedListLocal.Count())
                    {
                        foreach (var reference in consolidatedModifiedListLocal.ToList())
                        {
                            if (!lastConsolidatedModifiedList.Any(a => a.Identifier.ValueAccessKeyEquals(reference.Identifier)))
                            {
                                listChanged = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        listChanged = true;
                    }
                }

                // The stored list is not replaced here; only ReadCallback updates it, so a
                // difference keeps being reported on each notification until the client reads
                // again.
                if (listChanged)
                {
                    isChanged = true;
                    var changedEntry = new LogEntry(
                        string.Format("ConsolidateModifedVariableLists count [{0}] is different than lastconsolidatedModifiedList Count [{1}]...", consolidatedModifiedListLocal.Count(), lastConsolidatedModifiedList.Count()),
                        LogCategories, TraceEventType.Information);
                    changedEntry.ExtendedProperties.Add("AttributeName", ModifiedVariableListAttributeName);
                    Logger.Log(changedEntry);
                }
            }
        }
        catch (Exception e)
        {
            // Any exception, including one from Begin or End, is logged and swallowed, leaving the
            // result false.
            var logEntry = new LogEntry("Unhandled exception occurred in IsConsolidateModifiedListChanged", LogCategories, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("AttributeName", ModifiedVariableListAttributeName);
            logEntry.ExtendedProperties.Add("Exception", e);
            Logger.Log(logEntry);
        }
        return isChanged;
    }

    /// <summary>
    /// See <see cref="IConfigurationPublishing.Publish"/>.
    /// </summary>
    public void Publish(PublishResult publishResult)
    {
        try
        {
            // PublishState must be the four-item tuple built in BeginSubscribe; any other state
            // makes this cast throw, and the catch below logs and swallows that.
            var clientState = (Tuple<IConfigurationPublishing, object, CallContext, ITopologyElementNode>)publishResult.PublishState;

            // The client's PublishResult is built before the check and reuses the incoming status
            // and subscription id.
            var publish = new PublishResult { PublishState = clientState.Item2, Status = publishResult.Status, SubscriptionId = publishResult.SubscriptionId };

            // Item1 to Item4 are the publish callback, the client state, the call context and the
            // subscribed node, packed in this order by BeginSubscribe. The client receives its own
            // PublishState back, not the tuple.
            if (IsConsolidateModifiedListChanged(clientState.Item3, clientState.Item4))
            {
                // Runs only when the merged list changed; otherwise the notification is dropped.
                clientState.Item1.Publish(publish);
            }

        }
        catch (Exception e)
        {
            var logEntry = new LogEntry("Unhandled exception occured in Publish", LogCategories, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("AttributeName", ModifiedVariableListAttributeName);
            logEntry.ExtendedProperties.Add("Exception", e);
            Logger.Log(logEntry);
        }
    }

    /// <summary>
    /// Publishes when the modified var list is updated.
    /// </summary>
    /// <param name="state">The state</param>      
    private void ModifiedVarListPublishCallback(SubscriptionSpecifier state)
    {
        // This bulk edit path always publishes a successful status, unlike Publish, which forwards
        // the incoming one. PublishState here is the specifier's payload.
        var result = new PublishResult { PublishState = state.Payload, SubscriptionId = state.SubscriptionId, Status = new Status(null, default(StatusType), true) };
        // The same change check gates this path, so a notification from either the configuration
        // manager or the bulk edit service reaches the client only when the merged list differs
        // from the stored one.
        if (IsConsolidateModifiedListChanged(state.Context, state.Node))
        {
            state.Publishing.Publish(result);
        }
    }

    /// <summary>
    /// Merge the vairables that are under edits (modifiedVariableList) with the variables that are queued (modifiedBulkEditList)
    /// </summary>
    /// <param name="modifiedVariableList">list of variables that are currently being modified</param>
    /// <param name="modifiedBulkEditList">list of variables that were queued for bulk download and will get downloaded</param>
    /// <returns>merged list of items what were in modifiedVariableList as weel as modifedBulkEditList</returns>
    private IEnumerable<Reference> ConsolidateModifedVariableLists(IEnumerable<Reference> modifiedVariableList, IEnumerable<Reference> modifiedBulkEditList)
    {
        // Count() is called on both inputs for this log line, so each sequence is enumerated here
        // and again below.
        var message = new LogEntry(
            string.Format("ConsolidateModifedVariableLists modifiedVariableList count [{0}]" +
                           "and modifiedBulkEditList Count [{1}]...", modifiedVariableList.Count(), modifiedBulkEditList.Count()),
            LogCategories, TraceEventType.Information);
        message.ExtendedProperties.Add("AttributeName", ModifiedVariableListAttributeName);
        Logger.Log(message);

        var combinedList = new List<Reference>();
        var tempList = new List<Reference>();

        // Each bulk edit reference is kept only if no reference in modifiedVariableList matches it
        // by ValueAccessKeyEquals, and that check scans the whole variable list for every entry.
        foreach (var r in modifiedBulkEditList.ToList())
        {
            var entryAlreadyExistsInModifiedVariableList = modifiedVariableList.Any(a => a.Identifier.ValueAccessKeyEquals(r.Identifier));

            if (!entryAlreadyExistsInModifiedVariableList)
            {
                tempList.Add(r); //if modifiedVariableList does not already have the variable, we can add it from BulkDownloadList                    
            }
        }

        // The variable list goes first, unfiltered, followed by the surviving bulk edit entries.
        // For example, variable list [A, B] and bulk list [B, C] give [A, B, C]. Duplicates within
        // either input are not removed.
        combinedList.AddRange(modifiedVariableList); //prepare to return the list (regardless something in modifiedBlkDnlList duplicates with modifiedVariableList)
        combinedList.AddRange(tempList);
        message = new LogEntry(
            string.Format("ConsolidateModifedVariableLists consolidatedModifiedList count [{0}]...", combinedList.Count()),
            LogCategories, TraceEventType.Information);
        message.ExtendedProperties.Add("AttributeName", ModifiedVariableListAttributeName);
        Logger.Log(message);
        // A new list is returned, so callers can enumerate it several times without touching the
        // inputs.
        return combinedList;
    }

}
