using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data.ScanDeviceProgress;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;

using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;

using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Interfaces;
using Velledex.CCS.InformationModel.Implementation;
using Velledex.CCS.Configuration.Interfaces;
using PublishResult = Velledex.CCS.Configuration.Interfaces.Results.PublishResult;

/// <summary>
/// This class provides the ScanDeviceProgress attribute for an Fdi Server.
/// </summary>
public class ScanDeviceProgressProvider : IAttributeProvider, ISubscriptionProvider, IConfigurationPublishing
{
    private const string ScanDeviceProgressAttributeName = "ScanDeviceProgress";

    private ILogger logger;

    private readonly IPublishHandlerFactory publishHandlerFactory;

    /// <summary>
    /// Gets the logger.
    /// </summary>
    /// <returns>Logger interface to log information</returns>
    public ILogger GetLogger()
    {
        return logger;
    }

    /// <summary>
    /// Sets the logger.
    /// </summary>
    /// <param name="value">Logger interface to log information</param>
    public void SetLogger(ILogger value)
    {
        logger = value;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ScanDeviceProgressProvider"/> class.
    /// </summary>
    /// <param name="publishHandlerFactory">Publish handler factory used to register notification callbacks</param>
    /// <param name="logger">Logger interface to log information</param>
    public ScanDeviceProgressProvider(IPublishHandlerFactory publishHandlerFactory, ILogger logger)
    {
        this.publishHandlerFactory = publishHandlerFactory;
        SetLogger(logger);
    }

    /// <summary>
    /// Returns a list of attributes that can be read from this provider.
    /// </summary>
    /// <returns>List of readable attributes</returns>
    public IEnumerable<string> GetReadableAttributes()
    {
        // A new list is returned on each call, so callers may modify it without affecting this
        // provider.
        return new List<string> { ScanDeviceProgressAttributeName };
    }

    /// <summary>
    /// Return a list of attributes that can be subscribed to from this provider.
    /// </summary>
    /// <returns>List of subscribable attributes</returns>
    public IEnumerable<string> GetSubscribableAttributes()
    {
        return new List<string> { ScanDeviceProgressAttributeName };
    }

    /// <summary>
    /// Verifies that the specified attribute is supported by this provider.
    /// </summary>
    /// <param name="attribute">Attribute name</param>
    /// <param name="node">Node instance to read the attribute from</param>
    private static void VerifyAttributeIsReadable(string attribute, INode node)
    {
        // Null and empty names are rejected before the comparison so callers get a clearer message
        // than the not-found error.
        if (string.IsNullOrEmpty(attribute))
        {
            throw new ArgumentException("Attribute can not be null or empty");
        }

        // The comparison is ordinal and case-sensitive, so any other casing of the name is
        // rejected.
        if (attribute != ScanDeviceProgressAttributeName)
        {
            throw new ArgumentException(string.Format(
                "Attribute {0} does not exists for the ScanDeviceProgress attribute provider for node {1}", attribute, node.BrowsePath));
        }
    }

    /// <summary>
    /// Read attributes asynchronously
    /// </summary>
    /// <param name="internalReadSpecifier">Attribute read specifier</param>
    /// <param name="callback">Asynchronous callback to be executed upon read completion</param>
    /// <param name="state">Custom state object</param>
    /// <returns>Asynchronous result object used for tracking read state</returns>
    /// <exception cref="ArgumentException">
    /// Invalid attribute count requested.  This provider only supports one attribute i.e. ScanDeviceProgress.
    /// </exception>
    /// <exception cref="ArgumentException">Attribute can not be null or empty.</exception>
    public IAsyncResult BeginReadAttributes(InternalReadSpecifier internalReadSpecifier, AsyncCallback callback, object state)
    {
        var asyncResult = new AsyncResult<IEnumerable<AttributeReadResult>>(callback, state);

        // Reuses the sequence when it is already a list, so it is enumerated only once, then
        // counts it. Both an empty request and a multi-attribute request are rejected.
        var attributes = internalReadSpecifier.AttributeNames as IList<string> ?? internalReadSpecifier.AttributeNames.ToList();
        // This provider serves exactly one attribute per request, so any other count is invalid.
        if (attributes.Count != 1)
        {
            throw new ArgumentException(
                "Invalid attribute count requested.  This provider only supports one attribute i.e. ScanDeviceProgress.");
        }

        // The attribute name is checked after the count, so an empty request reports the count
        // error rather than a name error.
        VerifyAttributeIsReadable(attributes.First(), internalReadSpecifier.Node);

        // The node must implement both IConfigurationOperations and IViewNode; otherwise these
        // casts throw synchronously from Begin rather than through the callback.
        var internalNode = (IConfigurationOperations)internalReadSpecifier.Node;
        var context = internalReadSpecifier.CallContext;
        var getScanDeviceProgressSpecifier = new GetScanDeviceProgressSpecifier(internalReadSpecifier.CallContext);
        
        ((IViewNode)internalNode).ConfigurationManager.BeginGetScanDeviceProgress(getScanDeviceProgressSpecifier, ReadCallback, Tuple.Create(internalNode, context, asyncResult));

        return asyncResult;
    }

    /// <summary>
    /// Callback to be executed when an asynchronous read operation is completed.
    /// </summary>
    /// <param name="asyncResult">Asynchronous result object</param>
    private void ReadCallback(IAsyncResult asyncResult)
    {
        Status status;

        // The tuple shape must match the one built in BeginReadAttributes; changing one side alone
        // makes this cast throw outside the try block.
        var requestParameters = (Tuple<IConfigurationOperations, CallContext, AsyncResult<IEnumerable<AttributeReadResult>>>)asyncResult.AsyncState;
        var internalNode = requestParameters.Item1;
        var appRequestAsyncResult = requestParameters.Item3;
        // Stays null unless the view reports success, so failed or thrown reads still complete
        // with a single result that has a status and no value.
        ScanDeviceProgress scanDeviceProgress = null;
        
        // Every path below falls through to SetAsCompleted, so the caller's EndReadAttributes
        // always completes, with either a value or a failure status.
        try
        {
            var result = ((IViewNode)internalNode).ConfigurationManager.EndGetScanDeviceProgress(asyncResult);
            status = result.Status;

            if (result.Status.IsSuccessful)
            {
                scanDeviceProgress = result.ScanDeviceProgress;
            }
        }
        catch (StatusException dmException)
        {
            status = dmException.Status;
            var logEntry = new LogEntry("Status exception occured in ReadCallback", new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("NodeId", ((INode)internalNode).NodeId);
            logEntry.ExtendedProperties.Add("AttributeName", ScanDeviceProgressAttributeName);
            logEntry.ExtendedProperties.Add("Exception", dmException);
            GetLogger().Log(logEntry);
        }
        catch (Exception ex)
        {
            // Any exception that is not a StatusException is mapped to a generic Bad status so the
            // client still gets a result instead of a hanging request.
            status = new Status(StatusCodes.InformationModelStatus.Bad, StatusType.ConfigurationService, false);
            var logEntry = new LogEntry("Unhandled exception occured in ReadCallback", new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("NodeId", ((INode)internalNode).NodeId);
            logEntry.ExtendedProperties.Add("AttributeName", ScanDeviceProgressAttributeName);
            logEntry.ExtendedProperties.Add("Exception", ex);
            GetLogger().Log(logEntry);
        }

        var attributeReadResult = new AttributeReadResult { AttributeName = ScanDeviceProgressAttributeName, Status = status, AttributeValue = scanDeviceProgress };
        var returnResult = new List<AttributeReadResult> { attributeReadResult };
        // Completes the client's async result. The exception argument is null because errors are
        // reported through Status rather than rethrown from EndInvoke.
        appRequestAsyncResult.SetAsCompleted(returnResult, null, true);
    }

    /// <summary>
    /// End read operation invoked to retrieve the read result.
    /// </summary>
    /// <param name="asyncResult">Asynchronous result object</param>
    /// <returns>Read result object</returns>
    public IEnumerable<AttributeReadResult> EndReadAttributes(IAsyncResult asyncResult)
    {
        return ((AsyncResult<IEnumerable<AttributeReadResult>>)asyncResult).EndInvoke();
    }
    
    /// <summary>
    /// Begins the subscribing to ScanDeviceProgress attribute changes of the node instance. 
    /// </summary>
    /// <param name="parentNode">The node for which to get the subscribeable data from.</param>
    /// <param name="inboundSubscription">The inbound subscription.</param>
    /// <param name="callback">Optional <see cref="AsyncCallback"/> to invoke the completion of subscription.</param>
    /// <param name="state">Optional client-defined state.</param>
    /// <returns>An <see cref="IAsyncResult" /> that references the asynchronous operation</returns>
    public IAsyncResult BeginSubscribe(INode parentNode, NodeConfiguration inboundSubscription, AsyncCallback callback, object state)
    {
        var asyncResult = new AsyncResult<StatusEntry>(callback, state);

        // The attribute is checked before anything is sent to the view, so an invalid name throws
        // synchronously and SubscribeCallback never runs.
        VerifyAttributeIsReadable(inboundSubscription.GetNodeAttribute(), parentNode);

        var internalNode = (IConfigurationOperations)parentNode;

        var subscribeSpecifier = new SubscribeScanDeviceProgressSpecifier(
            inboundSubscription.GetSystemId(),
            inboundSubscription.GetIndex(),
            inboundSubscription.GetPublishing(),
            inboundSubscription.GetTag(),
            inboundSubscription.GetCallContext());
        ((IViewNode)internalNode).ConfigurationManager.BeginSubscribeScanDeviceProgress(subscribeSpecifier, SubscribeCallback, Tuple.Create(internalNode, asyncResult, subscribeSpecifier));

        return asyncResult;
    }

    /// <summary>
    /// Callback to be executed when an asynchronous subscribe operation is completed.
    /// </summary>
    /// <param name="asyncResult">Asynchronous result object</param>
    private void SubscribeCallback(IAsyncResult asyncResult)
    {
        // The tuple shape must match the one built in BeginSubscribe, or this cast throws
        // before the try block and the request never completes.
        var callbackState = (Tuple<IConfigurationOperations, AsyncResult<StatusEntry>, SubscribeScanDeviceProgressSpecifier>)asyncResult.AsyncState;
        var appRequestAsyncResult = callbackState.Item2;
        OperationState outBoundSubscription = null;
        Status status;

        try
        {
            var subscriptionResult = ((IViewNode)callbackState.Item1).ConfigurationManager.EndSubscribeScanDeviceProgress(asyncResult);

            if (subscriptionResult.Status.IsSuccessful)
            {
                // The view returns exactly one subscription id, and BeginUnsubscribe
                // later requires the list built here to hold exactly one entry.
                var subIDs = new List<SubscriptionId> { subscriptionResult.SubscriptionId };
                var inSub = new SubscriptionSet();
                inSub.SetSubscriptionIds(subIDs);
                // The publish handler is registered with the call context taken from the subscribe
                // specifier passed through the state tuple, so notifications for this subscription
                // are tied to the original subscribe call.
                var publishHandler = publishHandlerFactory.CreatePublishHandler(typeof(PublishActivity), callbackState.Item3.Context);
                // The view's successful status is wrapped as the inner status of a
                // ConfigurationService status instead of being passed through as is. The failure
                // branch below returns the view's status unwrapped.
                status = new Status(null, StatusType.ConfigurationService, subscriptionResult.Status, true);

                outBoundSubscription = new OperationState();
                outBoundSubscription.SetResponse(inSub);
                outBoundSubscription.SetRequest(publishHandler);
            }
            else
            {
                status = subscriptionResult.Status;
            }
        }
        catch (StatusException dmException)
        {
            status = dmException.Status;
            var logEntry = new LogEntry("Status exception occured in SubscribeCallback", new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("NodeId", ((INode)callbackState.Item1).NodeId);
            logEntry.ExtendedProperties.Add("AttributeName", ScanDeviceProgressAttributeName);
            logEntry.ExtendedProperties.Add("Exception", dmException);
            GetLogger().Log(logEntry);
        }
        catch (Exception ex)
        {
            status = new Status(StatusCodes.InformationModelStatus.Bad, StatusType.ConfigurationService, false);
            var logEntry = new LogEntry("Unhandled exception occured in SubscribeCallback", new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("NodeId", ((INode)callbackState.Item1).NodeId);
            logEntry.ExtendedProperties.Add("AttributeName", ScanDeviceProgressAttributeName);
            logEntry.ExtendedProperties.Add("Exception", ex);
            GetLogger().Log(logEntry);
        }

        var subscribeAttributeResult = new StatusEntry();
        subscribeAttributeResult.SetStatus(status);
        subscribeAttributeResult.SetState(outBoundSubscription);
        appRequestAsyncResult.SetAsCompleted(subscribeAttributeResult, null, true);
    }
    
    /// <summary>
    /// End invoked for the asynchronous Subscribe operation to retrieve the subscribe result.
    /// </summary>
    /// <param name="asyncResult">Asynchronous result object</param>
    /// <returns>Subscribe result object</returns>
    public StatusEntry EndSubscribe(IAsyncResult asyncResult)
    {
        return ((AsyncResult<StatusEntry>)asyncResult).EndInvoke();
    }
    
    /// <summary>
    /// Begins the unsubscribing to ScanDeviceProgress attribute changes of the node instance. 
    /// </summary>
    /// <param name="parentNode">The node for which to get the subscribeable data from.</param>
    /// <param name="attribute">The attribute name.</param>
    /// <param name="outBoundSubscription">The outbound subscription.</param>
    /// <param name="callContext">The call context.</param>
    /// <param name="callback">Optional <see cref="AsyncCallback"/> to invoke the completion of subscription.</param>
    /// <param name="state">Optional client-defined state.</param>
    /// <returns>An <see cref="IAsyncResult" /> that references the asynchronous operation</returns>
    public IAsyncResult BeginUnsubscribe(INode parentNode, string attribute, OperationState outBoundSubscription, CallContext callContext, AsyncCallback callback, object state)
    {
        var asyncResult = new AsyncResult<StatusHolder>(callback, state);
        // The id list is enumerated before the attribute is checked, so a null InboundSubscription
        // or id list throws here rather than producing the attribute error.
        var subs = outBoundSubscription.GetResponse().GetSubscriptionIds().ToList();

        VerifyAttributeIsReadable(attribute, parentNode);

        // Each outbound subscription created by this provider wraps one subscription id, so any
        // other count, including zero, is rejected before the view is called.
        if (subs.Count != 1)
        {
            throw new ArgumentException(string.Format("Unsuscribe with count of subscriptions {0} is invalid. It should always be one", subs.Count), "outBoundSubscription");
        }

        var internalNode = (IConfigurationOperations)parentNode;

        var unsubscribeSpecifier = new UnsubscribeSpecifier(subs.First(), callContext);
        ((IViewNode)internalNode).ConfigurationManager.BeginUnsubscribe(unsubscribeSpecifier, UnsubscribeCallback, Tuple.Create(internalNode, asyncResult));

        return asyncResult;
    }

    /// <summary>
    /// Callback to be executed when an asynchronous unsubscribe operation is completed.
    /// </summary>
    /// <param name="asyncResult">Asynchronous result object</param>
    private void UnsubscribeCallback(IAsyncResult asyncResult)
    {
        // The tuple shape must match the one built in BeginUnsubscribe, or this cast
        // throws before the try block and the request never completes.
        var callbackState = (Tuple<IConfigurationOperations, AsyncResult<StatusHolder>>)asyncResult.AsyncState;
        var appRequestAsyncResult = callbackState.Item2;
        Status status;

        try
        {
            var result = ((IViewNode)callbackState.Item1).ConfigurationManager.EndUnsubscribe(asyncResult);

            if (result.Status.IsSuccessful)
            {
                // A successful unsubscribe status is wrapped in the same way as a successful
                // subscribe. A failed status is returned unchanged.
                status = new Status(null, StatusType.ConfigurationService, result.Status, true);
            }
            else
            {
                status = result.Status;
            }
        }
        catch (StatusException dmException)
        {
            status = dmException.Status;
            var logEntry = new LogEntry("Status exception occured in UnsubscribeCallback", new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("NodeId", ((INode)callbackState.Item1).NodeId);
            logEntry.ExtendedProperties.Add("AttributeName", ScanDeviceProgressAttributeName);
            logEntry.ExtendedProperties.Add("Exception", dmException);
            GetLogger().Log(logEntry);
        }
        catch (Exception ex)
        {
            status = new Status(StatusCodes.InformationModelStatus.Bad, StatusType.ConfigurationService, false);
            var logEntry = new LogEntry("Unhandled exception occured in UnsubscribeCallback", new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("NodeId", ((INode)callbackState.Item1).NodeId);
            logEntry.ExtendedProperties.Add("AttributeName", ScanDeviceProgressAttributeName);
            logEntry.ExtendedProperties.Add("Exception", ex);
            GetLogger().Log(logEntry);
        }

        var unsubscribeAttributeResult = new StatusHolder();
        unsubscribeAttributeResult.SetStatus(status);
        appRequestAsyncResult.SetAsCompleted(unsubscribeAttributeResult, null, true);
    }

    /// <summary>
    /// End invoked for the asynchronous Unsubscribe operation to retrieve the unsubscribe result.
    /// </summary>
    /// <param name="asyncResult">Asynchronous result object</param>
    /// <returns>Unsubscribe result object</returns>
    public StatusHolder EndUnsubscribe(IAsyncResult asyncResult)
    {
        return ((AsyncResult<StatusHolder>)asyncResult).EndInvoke();
    }
    
    /// <summary>
    /// Asynchronously invoked when the publish is received for the subscription.
    /// </summary>
    /// <param name="publishResult">The publish result.</param>
    public void Publish(PublishResult publishResult)
    {
        try
        {
            // PublishState must be a tuple of the next publisher and that publisher's own state.
            // Any other shape throws an InvalidCastException, which is logged below and the
            // notification is dropped.
            var clientState = (Tuple<IConfigurationPublishing, object>)publishResult.PublishState;
            // A new PublishResult is built so the downstream publisher sees its own state object
            // in PublishState, while status and subscription id are passed through unchanged.
            var ddPublishResult = new PublishResult
            {
                PublishState = clientState.Item2,
                Status = publishResult.Status,
                SubscriptionId = publishResult.SubscriptionId
            };

            clientState.Item1.Publish(ddPublishResult);
        }
        catch (Exception ex)
        {
            var logEntry = new LogEntry("Unhandled exception occured in Publish", new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("AttributeName", ScanDeviceProgressAttributeName);
            logEntry.ExtendedProperties.Add("Exception", ex);

            GetLogger().Log(logEntry);
        }
    }
}
