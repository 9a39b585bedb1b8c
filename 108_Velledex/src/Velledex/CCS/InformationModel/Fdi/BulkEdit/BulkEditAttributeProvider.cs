/*
 * Serves one attribute, "IsMarkedForBulkTransfer", for configuration reference nodes, with read,
 * write and subscribe operations in the Begin/End async style. Each Begin method does all its work
 * on the calling thread and completes its AsyncResult before returning. A read asks the caching
 * service first and falls back to the bulk-edit data source access. A write checks the device lock
 * and then hands the parsed boolean to the caching service. A subscription is registered both in
 * this instance's list and with the caching service, whose change callback publishes back through
 * this provider's Publish, which unwraps the client's own publishing target and tag and forwards
 * the result.
 */
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.ExternalServices.BulkEditDataSourceAccess.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using System;
using PublishResult = Velledex.CCS.Configuration.Interfaces.Results.PublishResult;
using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Velledex.CCS.InformationModel.Fdi.BulkEdit
{
    /// <summary>
    /// One instance serves all four interfaces, and its subscription list is shared state between
    /// BeginSubscribe and BeginUnsubscribe.
    /// </summary>
    public class BulkEditAttributeProvider : IAttributeProvider, IAttributeWriter, ISubscriptionProvider, IConfigurationPublishing
    {
        #region Property
        /// <summary>
        /// Used only in BeginSubscribe, to build the handler that is stored in a successful
        /// subscription's unsubscribe state.
        /// </summary>
        private readonly IPublishHandlerFactory publishHandlerFactory;
        /// <summary>
        /// Holders are added in BeginSubscribe and are removed in BeginUnsubscribe only when the
        /// caching service also confirms removal of the same id.
        /// </summary>
        private readonly List<CallbackHolder> outboundSubscriptions;
        public ILogger Logger { get; set; }
        /// <summary>
        /// Serves as the cache for reads and writes and as the registry for change notifications;
        /// because it is settable, it can be replaced after construction without the constructor's
        /// null check.
        /// </summary>
        public ISystemReferenceService CachingService { get; set; }
        private readonly IBulkEditDataSourceAccess bulkEditDataSourceAccess;

        public IBulkEditDataSourceAccess DataSourceAccess
        {
            get { return this.bulkEditDataSourceAccess; }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Bulk Edit IsMarkedForTransfer - Constructor for the class
        /// </summary>
        /// <param name="bulkEditCachingService">Bulk Edit Caching Service</param>
        /// <param name="bulkEditDataSourceAccess">Bulk Edit Data Source Access</param>
        /// <param name="publishHandlerFactory">Publish Handler Factory</param>
        /// <param name="logger">Logger</param>
        public BulkEditAttributeProvider(ISystemReferenceService bulkEditCachingService, IBulkEditDataSourceAccess bulkEditDataSourceAccess, IPublishHandlerFactory publishHandlerFactory, ILogger logger)
        {
            // All four dependencies are required, and a null argument stops construction before
            // any field is set.
            if (bulkEditCachingService == null)
            {
                throw new ArgumentNullException("bulkEditCachingService");
            }

            if (bulkEditDataSourceAccess == null)
            {
                throw new ArgumentNullException("bulkEditDataSourceAccess");
            }

            if (publishHandlerFactory == null)
            {
                throw new ArgumentNullException("publishHandlerFactory");
            }

            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            this.CachingService = bulkEditCachingService;
            this.bulkEditDataSourceAccess = bulkEditDataSourceAccess;
            this.publishHandlerFactory = publishHandlerFactory;
            this.Logger = logger;
            // Each instance starts with an empty subscription list of its own.
            this.outboundSubscriptions = new List<CallbackHolder>();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Wrapper to get attributes that are readable from a Node with this IAttributeProvider
        /// </summary>
        /// <returns>An attribute names enumeration</returns>
        public IEnumerable<string> GetReadableAttributes()
        {
            // A new list is built on each call, so a caller that changes the returned list does
            // not affect later calls.
            return new List<string>() { "IsMarkedForBulkTransfer" };
        }

        /// <summary>
        /// Helps to cast a reference to the proper object type
        /// </summary>
        /// <param name="reference">The Reference type </param>
        /// <returns>An item reference without Bit</returns>
        private Reference GetItemReferenceFromReference(Reference reference)
        {
            // The type tests run in order, so an object that matches more than one of these types
            // gets the first matching conversion; any other type is returned unchanged, and a null
            // reference matches no test and comes back as null.
            if (reference is ParameterReference)
            {
                return ((ParameterReference)reference).GetParameterReferenceWithoutBit();
            }
            else if (reference is MemberReference)
            {
                return ((MemberReference)reference).GetMemberReferenceWithoutBit();
            }
            else if (reference is ItemReference)
            {
                return ((ItemReference)reference).GetItemReferenceWithoutBit();
            }

            return reference;
        }

        /// <summary>
        /// Asynchronous read method
        /// </summary>
        /// <param name="internalReadSpecifier">Internal Read Specifier</param>
        /// <param name="asyncCallback">Async Callback</param>
        /// <param name="state">State</param>
        /// <returns>An Async Result</returns>
        public IAsyncResult BeginReadAttributes(InternalReadSpecifier internalReadSpecifier, AsyncCallback asyncCallback, object state)
        {
            // On return this list always holds exactly one entry, either the value that was read
            // or a failure entry.
            List<AttributeReadResult> attributeReadResults = new List<AttributeReadResult>();

            string attributeName = null;
            object markedAttributeValue = null;
            IConfigurationReferenceNode configurationNode = null;
            Reference reference = null;
            Variable variable = null;

            try
            {
                // The cast reuses the names when they are already a list; otherwise ToList copies
                // them. Null names make ToList throw, and the catch below turns that into a
                // generic failure entry.
                IList<string> attributeNames = internalReadSpecifier.AttributeNames as IList<string>;

                if (attributeNames == null)
                {
                    attributeNames = internalReadSpecifier.AttributeNames.ToList();
                }

                // Exactly one name is accepted; a request for two names, for example, throws here
                // and ends as a single failure entry with status InformationModelGeneric.
                if (attributeNames.Count != 1)
                {
                    throw new ArgumentException("Invalid attribute count requested.  This provider only supports one attribute i.e. IsMarkedForBulkTransfer");
                }
                else
                {
                    attributeName = attributeNames.First();
                    // Throws for any name other than the exact attribute name, which sends the
                    // read to the catch block.
                    this.ValidateAttributeName(attributeName, internalReadSpecifier.Node);

                    if (attributeName == "IsMarkedForBulkTransfer")
                    {
                        // A node that does not implement IConfigurationReferenceNode throws
                        // InvalidCastException here, and the read ends as a failure entry.
                        configurationNode = (IConfigurationReferenceNode)internalReadSpecifier.Node;
                        {
                            // This will happen when the node is cached and bulk edit data has been retrieved
                            if (this.CachingService.GetReferenceValue(((IConfigurationNode)configurationNode).AccessControlNode.SystemId, configurationNode.ConfigurationReference) != null)
                            {
                                LogEntry logEntry = new LogEntry(string.Format("Retrieving parameter {0} from local cache...", configurationNode.ConfigurationReference.Identifier), new List<string> { "BulkEdit", ((IConfigurationNode)configurationNode).AccessControlNode.SystemId.ToString() }, TraceEventType.Information);
                                this.Logger.Log(logEntry);
                                // On the cache path the value reported is whether the cache holds
                                // a value for the reference, as returned by HasValueForReference,
                                // and not the cached value itself.
                                markedAttributeValue = this.CachingService.HasValueForReference(((IConfigurationNode)configurationNode).AccessControlNode.SystemId, configurationNode.ConfigurationReference);
                            }
                            else
                            {
                                LogEntry logEntry = new LogEntry(string.Format("Retrieving parameter {0} from the BulkEdit DataSource access...", configurationNode.ConfigurationReference.Identifier), new List<string> { "BulkEdit", ((IConfigurationNode)configurationNode).AccessControlNode.SystemId.ToString() }, TraceEventType.Information);
                                this.Logger.Log(logEntry);
                                // The bit-free reference is used only to reach its DdItem. The
                                // data source is then queried with the node's original
                                // ConfigurationReference and with the Variable's Name.
                                reference = this.GetItemReferenceFromReference(configurationNode.ConfigurationReference);
                                variable = reference.DdItem as Variable;

                                if (variable != null)
                                {
                                    markedAttributeValue = this.bulkEditDataSourceAccess.GetValue(((IConfigurationNode)configurationNode).AccessControlNode.SystemId, configurationNode.ConfigurationReference, variable.Name);
                                }
                                else
                                {
                                    // The catch below handles this StatusException like any other
                                    // exception, so the caller sees a generic failure entry and
                                    // not this specific status.
                                    throw new StatusException(new Status(StatusCodes.InformationModelStatus.InformationModelInvalidType), string.Format("Invalid type attempting to cast {0} to Variable : Items reference for Node {1}", reference.DdItem.GetType(), ((INode)configurationNode).BrowseName));
                                }
                            }
                        }
                    }
                    else
                    {
                        throw new ArgumentException(string.Format("Attribute {0} does exists for this node {1}", attributeName, internalReadSpecifier.Node.BrowseName));
                    }
                }

                // A success entry carries the single requested name and the value from either the
                // cache path or the data source path.
                AttributeReadResult attributeReadResult = new AttributeReadResult()
                {
                    AttributeName = attributeName,
                    AttributeValue = markedAttributeValue,
                    Status = new Status(null, default(StatusType), true),
                };

                attributeReadResults.Add(attributeReadResult);
            }
            catch (Exception exception)
            {

                // The failure entry is always named "IsMarkedForBulkTransfer" with a null value,
                // whatever name was requested and wherever the failure happened.
                AttributeReadResult attributeReadResult = new AttributeReadResult()
                {
                    AttributeName = "IsMarkedForBulkTransfer",
                    AttributeValue = null,
                    Status = new Status(StatusCodes.InformationModelStatus.InformationModelGeneric)
                };

                attributeReadResults.Add(attributeReadResult);

                LogEntry logEntry = new LogEntry("Exception reading IsMarkedForBulkTransfer Attribute.", new List<string>() { "General", "Information Model", "BulkEdit" }, null, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", exception);
                this.Logger.Log(logEntry);
            }
   
            // Return the results of the read
            AsyncResult<IEnumerable<AttributeReadResult>> returnResult = new AsyncResult<IEnumerable<AttributeReadResult>>(asyncCallback, state);
            // The result is completed before it is returned, so the read has already run on the
            // calling thread.
            returnResult.SetAsCompleted(attributeReadResults, null, true);
            return returnResult;
        }

        /// <summary>
        /// Asynchronous read end
        /// </summary>
        /// <param name="asyncResult">The Async Result</param>
        /// <returns>Enumeration of Attribute Read Result</returns>
        public IEnumerable<AttributeReadResult> EndReadAttributes(IAsyncResult asyncResult)
        {
            // The argument must be the object returned by BeginReadAttributes, because any other
            // IAsyncResult type fails this cast with InvalidCastException.
            return ((AsyncResult<IEnumerable<AttributeReadResult>>)asyncResult).EndInvoke();
        }

        /// <summary>
        /// Wrapper to get attributes that can be subscribed to from a Node with this IAttributeProvider
        /// </summary>
        /// <returns>An attribute names enumeration</returns>
        public IEnumerable<string> GetSubscribableAttributes()
        {
            return new List<string>() { "IsMarkedForBulkTransfer" };
        }

        /// <summary>
        /// Subscribes to receive value change notifications
        /// </summary>
        /// <param name="node">The Node</param>
        /// <param name="subscribeRequest">Subscribe Request</param>
        /// <param name="asyncCallback">Async Callback</param>
        /// <param name="state">State</param>
        /// <returns>An Async result</returns>
        public IAsyncResult BeginSubscribe(INode node, NodeConfiguration subscribeRequest, AsyncCallback asyncCallback, object state)
        {
            // This result is completed exactly once, either at the end of the try block or in the
            // catch block.
            AsyncResult<StatusEntry> returnValue = new AsyncResult<StatusEntry>(asyncCallback, state);
            StatusEntry outBoundSubscription = null;

            try
            {
                // The node must be a configuration reference node; any other node throws, is
                // logged and fails the subscription.
                IConfigurationReferenceNode configurationNode = (IConfigurationReferenceNode)node;
                // The attribute name comes from the subscribe request and not from the node.
                this.ValidateAttributeName(subscribeRequest.GetNodeAttribute(), node);
                // The id is built from the request's system id. The same id goes into the holder
                // and, on success, into the unsubscribe state that BeginUnsubscribe later reads.
                var subscriptionId = new SubscriptionId(subscribeRequest.GetSystemId());

                // At first the setup carries the client's own publishing target and tag; the two
                // assignments below replace them, so that change notifications pass through this
                // provider first.
                var outSubscription = new CallbackHolder()
                {
                    Payload = new ConfigurationPublishingSetup(configurationNode, false, subscriptionId, subscribeRequest.GetPublishing(), subscribeRequest.GetTag(), subscribeRequest.GetCallContext())
                };

                // The holder is added before registration with the caching service, and it stays
                // in the list whatever SubscribeMarked returns.
                this.outboundSubscriptions.Add(outSubscription);

                outBoundSubscription = new StatusEntry();

                // Publish later casts PublishState back to exactly this tuple type in order to
                // reach the client's target and tag.
                var clientState = new Tuple<IConfigurationPublishing, object>(subscribeRequest.GetPublishing(), subscribeRequest.GetTag());

                outSubscription.Payload.Publishing = this;
                outSubscription.Payload.Tag = clientState;

                // A true result means the caching service registered the setup and will call
                // OnIsMarkedForBulkTransferValueChanged when the value changes.
                if (this.CachingService.SubscribeMarked(outSubscription.Payload, this.OnIsMarkedForBulkTransferValueChanged) == true)
                {
                    // The unsubscribe state holds exactly one id, which matches BeginUnsubscribe's
                    // check that GetSubscriptionIds yields exactly one.
                    var unsubscribeState = new SubscriptionSet();
                    unsubscribeState.SetSubscriptionIds(new List<SubscriptionId>()
                            {
                                subscriptionId
                            });

                    // The handler is created for PublishActivity with the caller's context and is
                    // stored as the request of the returned operation state.
                    IAttributeUpdater unsubscribeHandler = this.publishHandlerFactory.CreatePublishHandler(typeof(PublishActivity), subscribeRequest.GetCallContext());
                    outBoundSubscription.SetStatus(new Status(null, default(StatusType), true));
                    var unsubscribeRequest = new OperationState();
                    unsubscribeRequest.SetResponse(unsubscribeState);
                    unsubscribeRequest.SetRequest(unsubscribeHandler);
                    outBoundSubscription.SetState(unsubscribeRequest);
                }
                else
                {
                    // If registration fails, the entry has no state, so the caller gets no
                    // unsubscribe handle to pass back later.
                    outBoundSubscription.SetStatus(new Status(StatusCodes.InformationModelStatus.InformationModelSubscriptionInvalid));
                    outBoundSubscription.SetState(null);
                }

                // On the success path the result is completed here; the catch below completes it
                // with a failed status.
                returnValue.SetAsCompleted(outBoundSubscription, null, true);
            }
            catch (Exception exception)
            {
                // The check keeps the result from being completed a second time if the exception
                // came after the success path had already completed it.
                if (!returnValue.IsCompleted)
                {
                    StatusEntry failedSubscription = new StatusEntry();
                    failedSubscription.SetStatus(new Status(StatusCodes.InformationModelStatus.InformationModelGeneric));
                    failedSubscription.SetState(null);
                    returnValue.SetAsCompleted(failedSubscription, null, true);
                }

                LogEntry logEntry = new LogEntry("Exception subscribing to IsMarkedForBulkTransfer Attribute.", new List<string>() { "General", "Information Model", "BulkEdit" }, null, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", exception);
                this.Logger.Log(logEntry);
            }

            return returnValue;
        }

        /// <summary>
        /// Ends subscription to receive value change notificiations.
        /// </summary>
        /// <param name="asyncResult">IAsyncResult</param>
        /// <returns>The subscribe result</returns>
        public StatusEntry EndSubscribe(IAsyncResult asyncResult)
        {
            // The argument must be the object returned by BeginSubscribe, or the cast throws.
            return ((AsyncResult<StatusEntry>)asyncResult).EndInvoke() as StatusEntry;
        }

        /// <summary>
        /// Unsubscribe to the async pattern which can occur on a background thread
        /// </summary>
        /// <param name="node">Configuration Node</param>
        /// <param name="attributeName">Attribute Name</param>
        /// <param name="unsubscribeRequest">The request holding the SubscriptionIds</param>
        /// <param name="callContext">Call Context</param>
        /// <param name="asyncCallback">AsyncCallback</param>
        /// <param name="state">State</param>
        /// <returns>An Async result</returns>
        public IAsyncResult BeginUnsubscribe(INode node, string attributeName, OperationState unsubscribeRequest, CallContext callContext, AsyncCallback asyncCallback, object state)
        {
            // This cast runs outside the try block, so a node of the wrong type throws to the
            // caller directly instead of producing a status result.
            IConfigurationReferenceNode configurationNode = (IConfigurationReferenceNode)node;
            AsyncResult<StatusHolder> returnValue = new AsyncResult<StatusHolder>(asyncCallback, state);
            StatusHolder returnResult = new StatusHolder();

            try
            {
                // A null request or response throws here, and the catch block reports it as
                // InformationModelRequestFailed.
                var subscriptionIds = unsubscribeRequest.GetResponse().GetSubscriptionIds().ToList();

                this.ValidateAttributeName(attributeName, node);

                // BeginSubscribe always puts a single id into the state, so any other count means
                // the state did not come from a successful subscribe.
                if (subscriptionIds.Count != 1)
                {
                    throw new ArgumentException(string.Format("Unsubscribe with count of subscriptions {0} is invalid. It should always be one", subscriptionIds.Count), "outBoundSubscription");
                }

                // Both checks always run. The caching service is asked to remove the id even when
                // no local holder has it, so a remote registration can be dropped for a stale
                // local entry.
                bool isSubscribed = this.outboundSubscriptions.Any(s => s.Payload.SubscriptionId == subscriptionIds.First());
                bool isRemoved = this.CachingService.UnsubscribeMarked(configurationNode, subscriptionIds.First());

                // With both checks true, the result is success and the local holder is dropped.
                // With only the cache removal true, the result is RequestFailed. When the cache
                // removal fails, the result is SubscriptionNotFound and any local holder stays in
                // the list.
                if (isSubscribed && isRemoved)
                {
                    // Only the local holder matching the id is dropped here.
                    this.outboundSubscriptions.RemoveAll(s => s.Payload.SubscriptionId == subscriptionIds.First());
                    returnResult.SetStatus(new Status(null, default(StatusType), true));
                }
                else if (isRemoved)
                {
                    returnResult.SetStatus(new Status(StatusCodes.InformationModelStatus.InformationModelRequestFailed));
                }
                else
                {
                    returnResult.SetStatus(new Status(StatusCodes.InformationModelStatus.InformationModelSubscriptionNotFound));
                }

                returnValue.SetAsCompleted(returnResult, null, true);
            }
            catch (Exception exception)
            {
                // Any exception, for example an invalid attribute name or a wrong id count,
                // completes the result with RequestFailed instead of throwing to the caller.
                StatusHolder failedResult = new StatusHolder();
                failedResult.SetStatus(new Status(StatusCodes.InformationModelStatus.InformationModelRequestFailed));
                returnResult = failedResult;
                returnValue.SetAsCompleted(returnResult, null, true);

                LogEntry logEntry = new LogEntry("Exception unsubscribing to IsMarkedForBulkTransfer Attribute.", new List<string>() { "General", "Information Model", "BulkEdit" }, null, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", exception);
                this.Logger.Log(logEntry);
            }
            return returnValue;
        }

        /// <summary>
        /// End an unsubcribe request
        /// </summary>
        /// <param name="asyncResult">The Async Result</param>
        /// <returns>An Unsubscribe Result</returns>
        public StatusHolder EndUnsubscribe(IAsyncResult asyncResult)
        {
            // The argument must be the object returned by BeginUnsubscribe, or the cast throws.
            return ((AsyncResult<StatusHolder>)asyncResult).EndInvoke() as StatusHolder;
        }

        /// <summary>
        /// Wrapper to get attributes that are writable from a Node with this IAttributeProvider
        /// </summary>
        /// <returns>An attribute names enumeration</returns>
        public IEnumerable<string> GetWritableAttributes()
        {
            // A new list is returned on each call, just as for the readable attributes.
            return new List<string>() { "IsMarkedForBulkTransfer" };
        }

        /// <summary>
        /// Wrapper to write in asynchronous process
        /// </summary>
        /// <param name="internalWriteSpecifier">Write Specifier</param>
        /// <param name="callback">Async back</param>
        /// <param name="state">State</param>
        /// <returns>An Async result</returns>
        public IAsyncResult BeginWriteAttribute(NodeRequest internalWriteSpecifier, AsyncCallback callback, object state)
        {
            AttributeWriteResult attributeWriteResult = null;
            IConfigurationReferenceNode configurationNode = null;
            LockStatus deviceLockStatus = null;

            try
            {
                // An invalid name throws ArgumentException, which the general catch block turns
                // into a generic failure result.
                this.ValidateAttributeName(internalWriteSpecifier.GetName(), internalWriteSpecifier.GetNode());
                configurationNode = (IConfigurationReferenceNode)internalWriteSpecifier.GetNode();

                // Lock and user checks apply only outside the Edit workspace; writes in the Edit
                // workspace skip both checks.
                if (((IConfigurationNode)configurationNode).WorkspaceHandle.WorkspaceId != Configuration.Interfaces.WorkspaceIdentifier.WorkspaceId.Edit)
                {
                    deviceLockStatus = ((IConfigurationNode)configurationNode).AccessControlNode.GetLockStatus();

                    // The device must be locked, and it must be locked by the same user context as
                    // the caller. Both failures are StatusExceptions that propagate out of this
                    // method.
                    if (!deviceLockStatus.IsLocked)
                    {
                        throw new StatusException(new Status(StatusCodes.InformationModelStatus.InformationModelInvalidOperation), string.Format("Cannot edit Attribute {0} , device is not locked ", internalWriteSpecifier.GetName()));
                    }

                    if (!internalWriteSpecifier.GetCallContext().UserContext.IsEqual(deviceLockStatus.UserContext))
                    {
                        throw new StatusException(new Status(StatusCodes.InformationModelStatus.InformationModelInvalidOperation), string.Format("Cannot edit Attribute {0} , UserContext is invalid", internalWriteSpecifier.GetName()));
                    }
                }

                bool isIsMarkedForBulkTransfer;

                // The payload is converted with ToString and then parsed, so a boolean true gives
                // "True" and parses, while an integer 1 gives "1" and fails. A null payload throws
                // NullReferenceException and becomes a generic failure.
                if (bool.TryParse(internalWriteSpecifier.GetPayload().ToString(), out isIsMarkedForBulkTransfer))
                {
                    LogEntry writeLogEntry = new LogEntry(string.Format("Setting Attribute IsMarkedForTransfer attributeValue for {0} to Cache with a value of {1}.", configurationNode, isIsMarkedForBulkTransfer), new List<string>() { "General", "Information Model", "BulkEdit" }, null, TraceEventType.Information);
                    this.Logger.Log(writeLogEntry);

                    bool value = isIsMarkedForBulkTransfer;
                    // The write changes only the caching service; the bulk-edit data source access
                    // is not called on this path.
                    this.CachingService.ReadAttributesAndCache(configurationNode, value, internalWriteSpecifier.GetCallContext());

                    attributeWriteResult = new AttributeWriteResult()
                    {
                        AttributeName = internalWriteSpecifier.GetName(),
                        Status = new Status(null, default(StatusType), true)
                    };
                }
                else
                {
                    // A value that is not a boolean comes back as an InvalidAttributeValue result,
                    // not as an exception.
                    attributeWriteResult = new AttributeWriteResult()
                    {
                        AttributeName = internalWriteSpecifier.GetName(),
                        Status = new Status(StatusCodes.InformationModelStatus.InformationModelInvalidAttributeValue)
                    };

                    LogEntry logEntry = new LogEntry("Value to be set for IsMarkedForBulkTransfer Attribute is not Boolean.", new List<string>() { "General", "Information Model", "BulkEdit" }, null, TraceEventType.Error);
                    this.Logger.Log(logEntry);
                }
            }
            catch (StatusException statusException)
            {
                // StatusExceptions, from the lock checks or from the caching service, are logged
                // and then rethrown, so the caller gets the exception and no IAsyncResult.
                LogEntry logEntry = new LogEntry("A StatusException was caught while writing the IsMarkedForBulkTransfer Attribute.", new List<string>() { "General", "Information Model", "BulkEdit" }, null, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", statusException);
                this.Logger.Log(logEntry);

                throw;
            }
            catch (Exception exception)
            {
                // All other failures return a result with the fixed attribute name and a generic
                // status.
                attributeWriteResult = new AttributeWriteResult()
                {
                    AttributeName = "IsMarkedForBulkTransfer",
                    Status = new Status(StatusCodes.InformationModelStatus.InformationModelGeneric)
                };

                LogEntry logEntry = new LogEntry("Exception writing IsMarkedForBulkTransfer Attribute.", new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", exception);
                this.Logger.Log(logEntry);
            }

            AsyncResult<AttributeWriteResult> returnResult = new AsyncResult<AttributeWriteResult>(callback, state);
            // The write result is completed before it is returned, after the cache has already
            // been updated or the failure recorded.
            returnResult.SetAsCompleted(attributeWriteResult, null, true);

            return returnResult;
        }

        /// <summary>
        /// Ends a write attribute method
        /// </summary>
        /// <param name="asyncResult">The Async Result</param>
        /// <returns>An Attribute Write result</returns>
        public AttributeWriteResult EndWriteAttribute(IAsyncResult asyncResult)
        {
            // The argument must be the object returned by BeginWriteAttribute, or the cast throws.
            return ((AsyncResult<AttributeWriteResult>)asyncResult).EndInvoke() as AttributeWriteResult;
        }

        /// <summary>
        /// Publish Method
        /// </summary>
        /// <param name="publishResult">The publish result</param>
        public void Publish(PublishResult publishResult)
        {
            try
            {
                // PublishState must be the tuple built in BeginSubscribe. Any other value fails
                // the cast and is only logged, so nothing reaches a client.
                Tuple<IConfigurationPublishing, object> clientState = (Tuple<IConfigurationPublishing, object>)publishResult.PublishState;
                // The forwarded result keeps the status and subscription id but replaces the state
                // with the tag the client supplied, so the client receives its own tag back.
                var result = new PublishResult()
                {
                    PublishState = clientState.Item2,
                    Status = publishResult.Status,
                    SubscriptionId = publishResult.SubscriptionId
                };

                // Exceptions thrown by the client's Publish are caught below and logged, so they
                // do not reach the notifying caller.
                clientState.Item1.Publish(result);
            }
            catch (Exception exception)
            {
                LogEntry logEntry = new LogEntry("Unhandled exception occured in Publish", new List<string> { "General", "Information Model", "BulkEdit" }, null, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("AttributeName", "IsMarkedForBulkTransfer");
                logEntry.ExtendedProperties.Add("Exception", exception);
                this.Logger.Log(logEntry);
            }
        }

        /// <summary>
        /// Validate Attribute
        /// </summary>
        /// <param name="attributeName">Attribute Name</param>
        /// <param name="Node">Configuration Node</param>
        private void ValidateAttributeName(string attributeName, INode Node)
        {
            // Every Begin method calls this check and depends on it throwing for a null or empty
            // name.
            if (string.IsNullOrEmpty(attributeName))
            {
                throw new ArgumentException("Attribute can not be null or empty");
            }

            // The comparison is exact and case-sensitive, so a name such as
            // "ismarkedforbulktransfer" is rejected.
            if (attributeName != "IsMarkedForBulkTransfer")
            {
                throw new ArgumentException(string.Format("Attribute {0} does not exists for the IsMarkedForBulkTransfer attribute provider for node {1}", attributeName, Node.BrowseName));
            }
        }

        /// <summary>
        /// OnIsMarkedForBulkTransferValueChanged. Value has been changed, publish it to clients that have subscribed.
        /// </summary>
        /// <param name="markedForTransferPublisher">The subscribed node whose value changed</param>
        private void OnIsMarkedForBulkTransferValueChanged(ConfigurationPublishingSetup markedForTransferPublisher)
        {
            // The caching service calls this method for a setup registered in BeginSubscribe.
            // There, Tag holds the client tuple and Publishing is this provider, so the publish
            // below reaches this class's Publish, which unwraps the tuple. The status sent is
            // always success.
            PublishResult publishResult = new PublishResult()
            {
                PublishState = markedForTransferPublisher.Tag,
                SubscriptionId = markedForTransferPublisher.SubscriptionId,
                Status = new Status(null, default(StatusType), true),
            };

            LogEntry logEntry = new LogEntry(string.Format("OnIsMarkedForBulkTransferValueChanged... Publishing the value {0} to subscribed client...", markedForTransferPublisher.IsEnabled), new List<string>() { "General", "Information Model", "BulkEdit" }, null, TraceEventType.Information);
            this.Logger.Log(logEntry);
            // No try block is needed for the call through this provider, because Publish catches
            // and logs its own exceptions.
            markedForTransferPublisher.Publishing.Publish(publishResult);
        }
        #endregion
    }
}
