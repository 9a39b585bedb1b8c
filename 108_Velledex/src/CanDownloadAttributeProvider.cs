/*
 * Serves one boolean attribute, CanDownload, for configuration reference nodes, and lets callers
 * subscribe to changes in it. A read fetches the node's collection set and takes the first
 * collection whose name begins with no_download_. It then walks that collection's members and
 * reports false when the node's own identifier appears among them, either directly as a variable
 * or inside an array or record, and true otherwise. Read, subscribe and unsubscribe each follow a
 * Begin, private callback, End pattern: Begin packs the node and its AsyncResult into a Tuple
 * state, and the callback unpacks it, turns failures into a status, logs them and completes the
 * AsyncResult, which the End method then returns. A subscription watches member changes of the
 * no_download collection, and its single subscription id is what a later unsubscribe must hand
 * back.
 */
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.Common.Subscription.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Configuration.Interfaces.Items;
using Velledex.CCS.Configuration.Interfaces.Results;
using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;

/// <summary>
/// Provider for CanDownload Attribute
/// </summary>
public class CanDownloadAttributeProvider : IAttributeProvider, ISubscriptionProvider
{
    /// <summary>
    /// Constant representing name of no_downlod prefix
    /// </summary>
    private const string NO_DOWNLOAD = "no_download_";

    /// <summary>
    /// Publish handler factory
    /// </summary>
    private readonly IPublishHandlerFactory _publishHandlerFactory;

    /// <summary>
    /// Logger
    /// </summary>
    protected readonly ILogger logger;

    /// <summary>
    /// List of readable properties supported by this attribute provider
    /// </summary>
    private readonly List<string> _readableProperties = new List<string>();

    /// <summary>
    /// Initializes a new instance of the <see cref="CanDownloadAttributeProvider"/> class
    /// </summary>
    /// <param name="publishHandlerFactory"></param>
    /// <param name="logger"></param>
    public CanDownloadAttributeProvider(IPublishHandlerFactory publishHandlerFactory, ILogger logger)
    {
        // The readable list holds exactly this one name for the life of the provider, so
        // GetReadableAttributes always reports a single attribute.
        _readableProperties.Add("CanDownload");

        // Populate members
        _publishHandlerFactory = publishHandlerFactory;
        // Both dependencies are kept without checks; the publish handler factory is only used in
        // SubscribeCallback, while the logger is used by every callback and by
        // TryGetPropertyAuthorityIdentifier.
        this.logger = logger;
    }

    /// <summary>
    /// This method will return the list of attributes this provider has built in knowledge of how to handle
    /// </summary>
    /// <returns>Attributes which this attribute provider supports</returns>
    public IEnumerable<string> GetReadableAttributes()
    {
        // Returns the list built in the constructor rather than a new one, so every caller sees
        // the same instance.
        return _readableProperties;
    }

    /// <summary>
    /// This method will return the list of attributes this provider has built in knowledge of how to handle
    /// </summary>
    /// <returns>Attributes which this attribute provider supports</returns>
    public IEnumerable<string> GetSubscribableAttributes()
    {
        // A fresh list is built on each call; its single entry matches the name accepted by
        // ValidateAttributeName.
        return new List<string>
        {
            "CanDownload"
        };
    }

    /// <summary>
    /// Begin the read attributes
    /// </summary>
    /// <param name="internalReadSpecifier">Internal Read specifier</param>
    /// <param name="callback">Async call back</param>
    /// <param name="state">Async state</param>
    /// <returns>AsyncResult representing this query</returns>
    public IAsyncResult BeginReadAttributes(InternalReadSpecifier internalReadSpecifier, AsyncCallback callback, object state)
    {
        // The requested names are normalised to an IList so they can be counted and their first
        // entry taken without enumerating the source more than needed.
        IList<string> attributeNames;
        // When the specifier already holds an IList it is reused as is; any other sequence is
        // copied once with ToList.
        if (internalReadSpecifier.AttributeNames is IList<string> attribNames)
        {
            attributeNames = attribNames;
        }
        else
        {
            attributeNames = internalReadSpecifier.AttributeNames.ToList();
        }

        // This AsyncResult is what the caller waits on; ReadCallback completes it once the
        // collection lookup and the member walk are done.
        AsyncResult<IEnumerable<AttributeReadResult>> readCompleteAsyncResult = new AsyncResult<IEnumerable<AttributeReadResult>>(callback, state);

        // Exactly one name must be requested; for example two names, or none, throw here on the
        // caller's thread before any configuration call starts.
        if (attributeNames.Count() != 1)
        {
            throw new ArgumentException("Invalid attribute count requested.  This provider only supports one attribute i.e. CanDownload");
        }

        // Validation throws for any name other than CanDownload, so everything below can assume
        // the requested attribute is CanDownload.
        ValidateAttributeName(attributeNames.First(), internalReadSpecifier.Node);
        // The node must be a configuration reference node; any other INode fails this cast with an
        // InvalidCastException.
        IConfigurationReferenceNode referenceNode = (IConfigurationReferenceNode)internalReadSpecifier.Node;
        CallContext context = internalReadSpecifier.CallContext;
        // The collection set is looked up by the node's own configuration reference identifier,
        // the same identifier later matched against the no_download members.
        GetCollectionSetSpecifier collectionSetSpesifier = new GetCollectionSetSpecifier(referenceNode.ConfigurationReference.Identifier, internalReadSpecifier.CallContext);

        // The Tuple order (node, context, result) must match the positional unpacking in
        // ReadCallback, which reads Item1 to Item3 by type.
        referenceNode.ConfigurationManager.BeginGetCollectionSet(
            collectionSetSpesifier,
            ReadCallback,
            new Tuple<IConfigurationReferenceNode, CallContext, AsyncResult<IEnumerable<AttributeReadResult>>>(
                referenceNode,
                context,
                readCompleteAsyncResult));

        // Returned before the lookup necessarily finishes; callers pass it to EndReadAttributes to
        // get the single read result.
        return readCompleteAsyncResult;
    }

    /// <summary>
    /// This method handles the Begin Read Call
    /// </summary>
    /// <param name="asyncResult"></param>
    private void ReadCallback(IAsyncResult asyncResult)
    {
        // One result object is filled in by either the success path or one of the catch blocks,
        // and is always completed below.
        AttributeReadResult readResult = new AttributeReadResult();
        Tuple<IConfigurationReferenceNode, CallContext, AsyncResult<IEnumerable<AttributeReadResult>>> state =
            (Tuple<IConfigurationReferenceNode, CallContext, AsyncResult<IEnumerable<AttributeReadResult>>>)asyncResult.AsyncState;
        IConfigurationReferenceNode node = state.Item1;
        CallContext context = state.Item2;
        AsyncResult<IEnumerable<AttributeReadResult>> readCompleteAsyncResult = state.Item3;

        try
        {
            // This flag becomes true when the node is found inside the no_download collection, so
            // the attribute value reported later is its negation.
            bool isCanDownloadTrue = false;

            // Ends the lookup started in BeginReadAttributes; any exception thrown here is caught
            // below and becomes an error result instead of escaping the callback.
            GetCollectionSetResult noDownloadCollectionSetResult = node.ConfigurationManager.EndGetCollectionSet(asyncResult);

            // A failing lookup status is raised as a StatusException so the catch below copies
            // that exact status into the read result.
            if (!noDownloadCollectionSetResult.Status.IsSuccessful)
            {
                throw new StatusException(
                    noDownloadCollectionSetResult.Status,
                    $"Bad status attempting to GetCollectionSet for Node {node.BrowsePath}, with status {noDownloadCollectionSetResult.Status}");
            }

            // Only the first collection whose name starts with no_download_ is examined; the
            // predicate casts each item to Collection, and an item that is not one throws, which
            // lands in the general catch below.
            Reference noDownloadReference = noDownloadCollectionSetResult.Collections.FirstOrDefault(IsNoDownloadCollection);
            // With no matching collection the flag stays false, so the attribute reads true: a
            // node is downloadable unless a no_download collection lists it.
            if (noDownloadReference != default(Reference))
            {
                // Fetches the Members attribute of the no_download collection; its child is the
                // container whose children are walked next.
                GetChildResult getNoDownloadResult =
                    ConfigurationSynchronousWrapper.GetChildByAttributeKeyword(node, noDownloadReference.Identifier, AttributeKeyword.Members, context);
                if (!getNoDownloadResult.Status.IsSuccessful)
                {
                    throw new StatusException(
                        getNoDownloadResult.Status,
                        $"Bad status attempting to GetChildByAttributeKeyword: {AttributeKeyword.Members} for Node {node.BrowsePath}, with status {getNoDownloadResult.Status}");
                }

                // Each reference under the members container is a Variable, ValueArray or Record
                // entry to be compared with the node.
                GetChildrenResult getChildrenResult = ConfigurationSynchronousWrapper.GetChildren(node, getNoDownloadResult.Child, context);
                if (!getChildrenResult.Status.IsSuccessful)
                {
                    throw new StatusException(
                        getChildrenResult.Status,
                        $"Bad status attempting to GetChildren: for Node {node.BrowsePath}, with status {getChildrenResult.Status}");
                }

                // The loop stops at the first match; example: members [record R, variable V] where
                // R's members include the node's identifier, so R matches, the flag is set and V
                // is never visited.
                foreach (Reference child in getChildrenResult.Children)
                {
                    if (child.DdItem is Variable)
                    {
                        if (getChildrenResult.Children.Any(reference => reference.Identifier.ValueAccessKeyEquals(node.ConfigurationReference.Identifier)))
                        {
                            isCanDownloadTrue = true;
                            break;
                        }
                    }
                    else if (child.DdItem is ValueArray)
                    {
                        // Arrays are searched one level down through their Elements attribute; a
                        // failing lookup there throws a StatusException that is caught below.
                        if (TryGetPropertyAuthorityIdentifier(node, context, child, AttributeKeyword.Elements))
                        {
                            isCanDownloadTrue = true;
                            break;
                        }
                    }
                    else if (child.DdItem is Record)
                    {
                        // Records are searched one level down through their Members attribute,
                        // with the same rules as arrays.
                        if (TryGetPropertyAuthorityIdentifier(node, context, child, AttributeKeyword.Members))
                        {
                            isCanDownloadTrue = true;
                            break;
                        }
                    }
                    else
                    {
                        // Any other item type is logged as a warning and skipped, so it neither
                        // sets the flag nor fails the read.
                        LogEntry logEntry = new LogEntry($"Type not supported under no_download collection: {child.DdItem.GetType()}.", new List<string>() { "General", "Information Model" }, null, System.Diagnostics.TraceEventType.Warning);
                        logger.Log(logEntry);
                    }
                }
            }

            // Reached only when every lookup succeeded, so the status is good whatever the flag's
            // value.
            readResult.Status = new Status(null, StatusType.Good, true);
            // Example: the node appears under no_download_x, so the flag is true and CanDownload
            // reads false; with no match it reads true.
            readResult.AttributeValue = !isCanDownloadTrue;
        }
        catch (StatusException statusException)
        {
            // The failing configuration status is passed back unchanged, and the attribute value
            // falls back to false.
            readResult.Status = statusException.Status;
            readResult.AttributeValue = false;

            LogEntry logEntry = new LogEntry("Status exception occured in ReadCallback", new List<string>() { "General", "Information Model" }, null, System.Diagnostics.TraceEventType.Error);
            logEntry.ExtendedProperties.Add("NodeId", node.NodeId);
            logEntry.ExtendedProperties.Add("AttributeName", "CanDownload");
            logEntry.ExtendedProperties.Add("Exception", statusException);
            logger.Log(logEntry);
        }
        catch (Exception exception)
        {
            // Any other exception, such as a failed cast, is reported with the UnexpectedError
            // code and a false attribute value.
            readResult.Status = new Status(StatusCodes.InformationModelStatus.UnexpectedError, StatusType.Good, false);
            readResult.AttributeValue = false;

            LogEntry logEntry = new LogEntry("Unhandled exception occured in ReadCallback", new List<string>() { "General", "Information Model" }, null, System.Diagnostics.TraceEventType.Error);
            logEntry.ExtendedProperties.Add("NodeId", node.NodeId);
            logEntry.ExtendedProperties.Add("AttributeName", "CanDownload");
            logEntry.ExtendedProperties.Add("Exception", exception);
            logger.Log(logEntry);
        }

        // The name is set after the try and catch blocks so success and error results both carry
        // it.
        readResult.AttributeName = "CanDownload";
        List<AttributeReadResult> readResults = new List<AttributeReadResult>()
        {
            readResult
        };

        // Completion happens last, after the result is fully populated; EndReadAttributes then
        // returns this one-item list.
        readCompleteAsyncResult.SetAsCompleted(readResults, null, false);
    }

    /// <summary>
    /// End the read attributes for this provider
    /// </summary>
    /// <param name="asyncResult">Async result</param>
    /// <returns>Attributes read results</returns>
    public IEnumerable<AttributeReadResult> EndReadAttributes(IAsyncResult asyncResult)
    {
        // Only AsyncResult objects returned by BeginReadAttributes can be passed here; any other
        // IAsyncResult fails the cast.
        return ((AsyncResult<IEnumerable<AttributeReadResult>>)asyncResult).EndInvoke();
    }

    /// <summary>
    /// Subscribe to this attribute asynchronously
    /// </summary>
    /// <param name="node">node on which subscribe is called</param>
    /// <param name="subscribeRequest">subscribe request details</param>
    /// <param name="callback">callback method to be called after publish is complete</param>
    /// <param name="state">state to be passed to the callback method as state</param>
    /// <returns>async result</returns>
    public IAsyncResult BeginSubscribe(INode node, NodeConfiguration subscribeRequest, AsyncCallback callback, object state)
    {
        // Created first because the no-collection branch below completes it before this method
        // returns.
        AsyncResult<StatusEntry> subscribeCompleteAsyncResult = new AsyncResult<StatusEntry>(callback, state);

        // The requested attribute comes from the subscribe request; anything but CanDownload
        // throws on the caller's thread.
        ValidateAttributeName(subscribeRequest.GetNodeAttribute(), node);
        IConfigurationReferenceNode referenceNode = (IConfigurationReferenceNode)node;
        GetCollectionSetSpecifier collectionSetSpecifier = new GetCollectionSetSpecifier(
            referenceNode.ConfigurationReference.Identifier,
            subscribeRequest.GetCallContext());
        // This call blocks: Begin is invoked with an empty callback, and End is called at once on the
        // calling thread. A failing status or a throw here reaches the caller of BeginSubscribe
        // directly instead of going through the returned async result.
        IAsyncResult getNoDownloadCollectionSetResult = referenceNode.ConfigurationManager.BeginGetCollectionSet(collectionSetSpecifier, ar => { }, null);
        // From here on the no_download lookup repeats the read path, but a failure is thrown to
        // the caller instead of being stored in the async result.
        GetCollectionSetResult noDownloadCollectionSetResult = ((IConfigurationReferenceNode)node).ConfigurationManager.EndGetCollectionSet(getNoDownloadCollectionSetResult);

        if (!noDownloadCollectionSetResult.Status.IsSuccessful)
        {
            throw new StatusException(
                noDownloadCollectionSetResult.Status,
                $"Bad status attempting to GetCollectionSet for Node {node.BrowsePath}, with status {noDownloadCollectionSetResult.Status}");
        }

        // Uses the same first-match rule as the read, so a subscription watches the same
        // collection a read examines.
        Reference noDownloadReference = noDownloadCollectionSetResult.Collections.FirstOrDefault(IsNoDownloadCollection);

        // When the node has no no_download collection there is nothing to watch, so the subscribe
        // completes without creating a subscription.
        if (noDownloadReference == default(Reference))
        {
            StatusEntry noDownloadCollectionNotFoundResult = new StatusEntry();
            // NoData with a false flag tells the caller that no subscription exists; EndSubscribe
            // then returns a result whose state holds no subscription id.
            noDownloadCollectionNotFoundResult.SetStatus(new Status(StatusCodes.CommonStatus.NoData, StatusType.Good, false));
            // Marked as completed synchronously because completion happens on the caller's thread
            // before BeginSubscribe returns.
            subscribeCompleteAsyncResult.SetAsCompleted(noDownloadCollectionNotFoundResult, null, true);
        }
        else
        {
            // The subscription targets the Members attribute of the no_download collection, so
            // adding or removing entries there is what gets published; the other arguments are
            // copied from the request.
            SubscribeCollectionChangeSpecifier specifier = new SubscribeCollectionChangeSpecifier(
                subscribeRequest.GetSystemId(),
                noDownloadReference.Identifier,
                referenceNode.WorkspaceHandle,
                AttributeKeyword.Members,
                subscribeRequest.GetIndex(),
                subscribeRequest.GetPublishing(),
                subscribeRequest.GetTag(),
                subscribeRequest.GetCallContext());
            // The specifier travels in the Tuple so SubscribeCallback can reuse its call context
            // for the publish handler; the Tuple order must match that callback's unpacking.
            referenceNode.ConfigurationManager.BeginSubscribeCollectionChange(
                specifier,
                SubscribeCallback,
                new Tuple<IConfigurationReferenceNode, AsyncResult<StatusEntry>, SubscribeCollectionChangeSpecifier>(
                    referenceNode,
                    subscribeCompleteAsyncResult,
                    specifier));
        }

        return subscribeCompleteAsyncResult;
    }

    /// <summary>
    /// Selects collections by a case-sensitive name prefix; the cast assumes every reference in the
    /// collection set wraps a Collection item.
    /// </summary>
    private static bool IsNoDownloadCollection(Reference parameterDescriptorReference)
    {
        return ((Collection)parameterDescriptorReference.DdItem).Name.StartsWith(NO_DOWNLOAD);
    }

    /// <summary>
    /// This method handles the Subscribe Asynchronous call
    /// </summary>
    /// <param name="asyncResult"></param>
    private void SubscribeCallback(IAsyncResult asyncResult)
    {
        // Starts as an empty entry so a failing status or an exception can be recorded on it and
        // still completed below.
        StatusEntry subscribeResult = new StatusEntry();
        Tuple<IConfigurationReferenceNode, AsyncResult<StatusEntry>, SubscribeCollectionChangeSpecifier> state =
            (Tuple<IConfigurationReferenceNode, AsyncResult<StatusEntry>, SubscribeCollectionChangeSpecifier>)asyncResult.AsyncState;
        IConfigurationReferenceNode node = state.Item1;
        AsyncResult<StatusEntry> subscribeCompleteAsyncResult = state.Item2;

        try
        {
            // Ends the collection-change subscription started in BeginSubscribe; exceptions here
            // are caught and turned into a status.
            var noDownloadSubscribeCollectionResult = node.ConfigurationManager.EndSubscribeCollectionChange(asyncResult);
            if (noDownloadSubscribeCollectionResult.Status.IsSuccessful)
            {
                var canDownloadSubscription = new SubscriptionSet();
                // The response holds exactly one subscription id, the one BeginUnsubscribe later
                // passes to the configuration manager.
                canDownloadSubscription.SetSubscriptionIds(new List<SubscriptionId>() { noDownloadSubscribeCollectionResult.SubscriptionId });

                // The publish handler is created for PublishActivity using the call context of the
                // original subscribe specifier.
                var publishHandler = _publishHandlerFactory.CreatePublishHandler(typeof(PublishActivity), ((SubscribeSpecifier)state.Item3).Context);
                StatusEntry result = new StatusEntry();
                // The good status wraps the configuration manager's own status as an inner status,
                // so both stay visible to the caller.
                result.SetStatus(new Status(null, StatusType.Good, noDownloadSubscribeCollectionResult.Status, true));
                OperationState subscribeDetail = new OperationState();
                subscribeDetail.SetResponse(canDownloadSubscription);
                subscribeDetail.SetRequest(publishHandler);
                // The publish handler and the single collection-change subscription id travel back
                // in SubscribeDetail. BeginUnsubscribe later expects exactly this one id.
                subscribeDetail.SetIsComplete(false);
                result.SetState(subscribeDetail);
                subscribeResult = result;
            }
            else
            {
                // A failing status is passed through unchanged and no operation state is attached,
                // so the caller gets no subscription id.
                subscribeResult.SetStatus(noDownloadSubscribeCollectionResult.Status);
            }
        }
        catch (StatusException statusException)
        {
            // Status exceptions keep their own status; the entry carries no operation state in
            // this case.
            subscribeResult.SetStatus(statusException.Status);

            LogEntry logEntry = new LogEntry("Status exception occured in SubscribeCallback", new List<string>() { "General", "Information Model" }, null, System.Diagnostics.TraceEventType.Error);
            logEntry.ExtendedProperties.Add("NodeId", node.NodeId);
            logEntry.ExtendedProperties.Add("AttributeName", "CanDownload");
            logEntry.ExtendedProperties.Add("Exception", statusException);
            logger.Log(logEntry);
        }
        catch (Exception exception)
        {
            // Any other exception is reported with the UnexpectedError code and logged with the
            // node id.
            subscribeResult.SetStatus(new Status(StatusCodes.InformationModelStatus.UnexpectedError, StatusType.Good, false));

            LogEntry logEntry = new LogEntry("Unhandled exception occured in SubscribeCallback", new List<string>() { "General", "Information Model" }, null, System.Diagnostics.TraceEventType.Error);
            logEntry.ExtendedProperties.Add("NodeId", node.NodeId);
            logEntry.ExtendedProperties.Add("AttributeName", "CanDownload");
            logEntry.ExtendedProperties.Add("Exception", exception);
            logger.Log(logEntry);
        }

        // Always reached, so EndSubscribe never waits on a subscription whose callback ran.
        subscribeCompleteAsyncResult.SetAsCompleted(subscribeResult, null, false);
    }

    /// <summary>
    /// End the Subscribe property for this provider
    /// </summary>
    /// <param name="asyncResult">Async result</param>
    /// <returns>StatusEntry</returns>
    public StatusEntry EndSubscribe(IAsyncResult asyncResult)
    {
        // Only results returned by BeginSubscribe can be passed here; any other IAsyncResult fails
        // the cast.
        return ((AsyncResult<StatusEntry>)asyncResult).EndInvoke();
    }


    /// <summary>
    /// Unsubscribe from this attribute asynchronously
    /// </summary>
    /// <param name="node">node on which subscribe is called</param>
    /// <param name="attributeName">name of the attribute to be subscribed</param>
    /// <param name="subscription">subscription details</param>
    /// <param name="context">context in which the request is sent</param>
    /// <param name="callback">callback method to be called after publish is complete</param>
    /// <param name="state">state to be passed to the callback method as state</param>
    /// <returns>async result</returns>
    public IAsyncResult BeginUnsubscribe(INode node, string attributeName, OperationState subscription, CallContext context, AsyncCallback callback, object state)
    {
        // Completed by UnsubscribeCallback; the argument checks below throw on the caller's thread
        // before any call is made.
        AsyncResult<StatusHolder> unsubscribeCompleteAsyncResult = new AsyncResult<StatusHolder>(callback, state);
        
        ValidateAttributeName(attributeName, node);
        // The ids come from the operation state that SubscribeCallback built, whose response holds
        // the collection-change subscription id.
        List<SubscriptionId> canDownloadSubscribedPropertyIds = subscription.GetResponse().GetSubscriptionIds().ToList();
        // Exactly one id is accepted; example: a state holding two ids throws with a message
        // reporting 2.
        if (canDownloadSubscribedPropertyIds.Count() != 1)
        {
            throw new ArgumentException($"Unsuscribe with count of subscriptions {canDownloadSubscribedPropertyIds.Count()} is invalid. It should always be one", "outBoundSubscription");
        }

        IConfigurationReferenceNode referenceNode = (IConfigurationReferenceNode)node;
        // The single id and the caller's context are all the configuration manager needs to end
        // the subscription.
        UnsubscribeSpecifier unsubscribeSpecifier = new UnsubscribeSpecifier(
            canDownloadSubscribedPropertyIds.First(),
            context);
        // The Tuple order (node, result) must match the positional unpacking in
        // UnsubscribeCallback.
        referenceNode.ConfigurationManager.BeginUnsubscribe(
            unsubscribeSpecifier,
            UnsubscribeCallback,
            new Tuple<IConfigurationReferenceNode, AsyncResult<StatusHolder>>(
                referenceNode,
                unsubscribeCompleteAsyncResult));
        // Callers pass this to EndUnsubscribe to read the final status.
        return unsubscribeCompleteAsyncResult;
    }

    /// <summary>
    /// This method handles the unsubscribe asynchronous call
    /// </summary>
    /// <param name="asyncResult"></param>
    private void UnsubscribeCallback(IAsyncResult asyncResult)
    {
        StatusHolder unsubscribeResult = new StatusHolder();
        Tuple<IConfigurationReferenceNode, AsyncResult<StatusHolder>> state =
                (Tuple<IConfigurationReferenceNode, AsyncResult<StatusHolder>>)asyncResult.AsyncState;
        IConfigurationReferenceNode node = state.Item1;
        AsyncResult<StatusHolder> unsubscribeCompleteAsyncResult = state.Item2;

        try
        {
            // Ends the unsubscribe request; exceptions here are caught below instead of escaping
            // the callback.
            var noDownloadChangeUnsubscribeResult = node.ConfigurationManager.EndUnsubscribe(asyncResult);
            if (noDownloadChangeUnsubscribeResult.Status.IsSuccessful)
            {
                // On success the configuration manager's status is kept as the inner status of a
                // good status, as in SubscribeCallback.
                unsubscribeResult.SetStatus(new Status(null, StatusType.Good, noDownloadChangeUnsubscribeResult.Status, true));
            }
            else
            {
                // A failing status is handed back unchanged.
                unsubscribeResult.SetStatus(noDownloadChangeUnsubscribeResult.Status);
            }
        }
        catch (StatusException statusException)
        {
            // Status exceptions keep their own status and are logged with the node id and
            // attribute name.
            unsubscribeResult.SetStatus(statusException.Status);
            
            LogEntry logEntry = new LogEntry("Status exception occured in UnsubscribeCallback", new List<string>() { "General", "Information Model" }, null, System.Diagnostics.TraceEventType.Error);
            logEntry.ExtendedProperties.Add("NodeId", node.NodeId);
            logEntry.ExtendedProperties.Add("AttributeName", "CanDownload");
            logEntry.ExtendedProperties.Add("Exception", statusException);
            logger.Log(logEntry);
        }
        catch (Exception exception)
        {
            // Any other exception is reported with the UnexpectedError code.
            unsubscribeResult.SetStatus(new Status(StatusCodes.InformationModelStatus.UnexpectedError, StatusType.Good, false));

            LogEntry logEntry = new LogEntry("Unhandled exception occured in UnsubscribeCallback", new List<string>() { "General", "Information Model" }, null, System.Diagnostics.TraceEventType.Error);
            logEntry.ExtendedProperties.Add("NodeId", node.NodeId);
            logEntry.ExtendedProperties.Add("AttributeName", "CanDownload");
            logEntry.ExtendedProperties.Add("Exception", exception);
            logger.Log(logEntry);
        }

        // Always completes the result, whether the unsubscribe succeeded or failed.
        unsubscribeCompleteAsyncResult.SetAsCompleted(unsubscribeResult, null, false);
    }

    /// <summary>
    /// End the Unsubscribe for this provider
    /// </summary>
    /// <param name="asyncResult">Async result</param>
    /// <returns>StatusHolder</returns>
    public StatusHolder EndUnsubscribe(IAsyncResult asyncResult)
    {
        // Only results returned by BeginUnsubscribe can be passed here; any other IAsyncResult
        // fails the cast.
        return ((AsyncResult<StatusHolder>)asyncResult).EndInvoke();
    }

    /// <summary>
    /// Verifies that the attribute name is valid for this attribute provider
    /// </summary>
    /// <param name="attributeName">name of the attribute</param>
    /// <param name="node">node which was passed for read</param>
    private void ValidateAttributeName(string attributeName, INode node)
    {
        // The match is exact and case-sensitive, so for example candownload is rejected.
        switch (attributeName)
        {
            case "CanDownload":
                return;
            default:
                // A null name falls through to this default branch and gets the null or empty
                // message rather than the not-found message.
                if (string.IsNullOrEmpty(attributeName))
                {
                    throw new ArgumentException("Attribute can not be null or empty");
                }
                else
                {
                    // The message names the node's browse name so the failing request can be
                    // traced.
                    throw new ArgumentException($"Attribute {attributeName} does not exists for the CanDownload attribute provider for node {node.BrowseName}");
                }
        }
    }

    /// <summary>
    /// Checks to see if the identifier is a property authority identifier
    /// </summary>
    /// <param name="node">Node whose attribute is being read.  NO_DOWNLOAD variable should be a child of this</param>
    /// <param name="context">calling context</param>
    /// <param name="child">child identifier to check its type</param>
    /// <param name="attributeKeyword">AttributeKeyword to read</param>
    /// <returns>return false if it is not property authority identifier</returns>
    private bool TryGetPropertyAuthorityIdentifier(IConfigurationReferenceNode node, CallContext context, Reference child, AttributeKeyword attributeKeyword)
    {
        // Stays false unless a matching variable is found, so an empty child list returns false.
        bool isPropertyAuthorityIdentifier = false;
        // Reads the given attribute (Elements for arrays, Members for records) of the child; the
        // call returns a status rather than throwing.
        Status getChildrenResult = ConfigurationSynchronousWrapper.TryGetChildren(node, context, child, attributeKeyword, out IEnumerable<Reference> children);
        if (getChildrenResult.IsSuccessful)
        {
            foreach (Reference childSubChild in children)
            {
                // Only variables can match the node; any other nested item is logged as an error
                // and skipped without stopping the search.
                if (!(childSubChild.DdItem is Variable))
                {
                    LogEntry logEntry = new LogEntry($"Type not supported under no_download collection: {childSubChild.DdItem.GetType()}.", new List<string>() { "General", "Information Model" }, null, System.Diagnostics.TraceEventType.Error);
                    logger.Log(logEntry);
                    continue;
                }

                // Uses the same identifier comparison as the direct variable case in ReadCallback,
                // so a nested variable counts exactly like a top-level one.
                if (childSubChild.Identifier.ValueAccessKeyEquals(node.ConfigurationReference.Identifier))
                {
                    isPropertyAuthorityIdentifier = true;
                    break;
                }
            }
        }
        else
        {
            // A failing lookup becomes a StatusException, which ReadCallback catches and turns
            // into a failed read with a false value.
            throw new StatusException(getChildrenResult, $"Bad status finding NoDownload variable - attempting to GetChildren: for Node {node.BrowsePath}");
        }
        return isPropertyAuthorityIdentifier;
    }
}
