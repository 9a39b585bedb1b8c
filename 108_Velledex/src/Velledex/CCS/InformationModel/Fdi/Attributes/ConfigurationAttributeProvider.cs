/*
 * Forwards attribute reads and subscriptions on configuration reference nodes to the node's
 * configuration manager, translating between text attribute names and AttributeNameEnum values in
 * both directions. Each Begin method validates names against the text-to-enum mapping and builds a
 * manager specifier. It then passes a tuple of its own AsyncResult, the node and that specifier as
 * async state. The matching private callback unpacks the tuple, calls the manager's End method,
 * maps the results back to text names and completes the AsyncResult. Derived classes must fill
 * both mappings, which start empty; until they do, every name fails validation.
 */
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Velledex.CCS.InformationModel.Fdi.Attributes
{
    /// <summary>
    /// Abstract base whose behaviour depends entirely on the mapping contents supplied by
    /// subclasses. Every Begin call must be paired with its own End method, because each End casts
    /// the IAsyncResult back to the exact AsyncResult type its Begin created.
    /// </summary>
    public abstract class ConfigurationAttributeProvider : SubscriptionProviderBase, IAttributeProvider, ISubscriptionProvider
    {
        private readonly IPublishHandlerFactory publishHandlerFactory;
        private readonly ILogger logger;
        /// <summary>
        /// The two mappings are independent dictionaries. Outgoing requests use only the
        /// text-to-enum side, while results coming back use only the enum-to-text side. An enum
        /// missing from the reverse mapping is logged and dropped rather than failing the call.
        /// </summary>
        private IDictionary<string, AttributeNameEnum> stringToEnumAttributeMapping;
        private IDictionary<AttributeNameEnum, string> enumToStringAttributeMapping;

        protected IDictionary<string, AttributeNameEnum> StringToEnumAttributeMapping
        {
            get { return stringToEnumAttributeMapping; }
            set { stringToEnumAttributeMapping = value; }
        }

        protected IDictionary<AttributeNameEnum, string> EnumToStringAttributeMapping
        {
            get { return enumToStringAttributeMapping; }
            set { enumToStringAttributeMapping = value; }
        }

        #region Construction
        protected ConfigurationAttributeProvider(IPublishHandlerFactory publishHandlerFactory, ILogger logger)
            : base(logger)
        {
            // Both mappings start empty so a subclass can add entries in its own constructor.
            // Replacing them through the properties is also possible.
            StringToEnumAttributeMapping = new Dictionary<string, AttributeNameEnum>();
            EnumToStringAttributeMapping = new Dictionary<AttributeNameEnum, string>();
            this.publishHandlerFactory = publishHandlerFactory;
            this.logger = logger;
        }
        #endregion Construction

        /// <summary>
        /// Returns the key view of whatever mapping is currently assigned, not a copy, so the
        /// readable and subscribable names are exactly the names validation accepts.
        /// </summary>
        public virtual IEnumerable<string> GetReadableAttributes()
        {
            return stringToEnumAttributeMapping.Keys;
        }

        #region Read
        public virtual IAsyncResult BeginReadAttributes(InternalReadSpecifier internalReadSpecifier, AsyncCallback callback, object state)
        {
            // The cast throws synchronously if the node is not a configuration reference node.
            // This happens before any request is sent, so the caller sees the exception directly
            // instead of through the callback.
            var configurationReferenceNode = (IConfigurationReferenceNode)internalReadSpecifier.Node;
            var attributes = new List<AttributeSpecifier>();
            // Every name is validated before anything is sent, so one unknown or empty name aborts
            // the whole read with an ArgumentException. A duplicated name is added twice to the
            // request.
            foreach (var attribute in internalReadSpecifier.AttributeNames)
            {
                ValidateAttributeName(attribute, internalReadSpecifier.Node);
                attributes.Add(new AttributeSpecifier(stringToEnumAttributeMapping[attribute]));
            }
            var getAttributeSpecifier = new GetAttributesSpecifier(configurationReferenceNode.ConfigurationReference.Identifier,
                configurationReferenceNode.WorkspaceHandle, attributes, internalReadSpecifier.CallContext);

            // Returned to the caller at once; ReadAttributesCallback completes it later with the
            // translated results.
            var result = new AsyncResult<IEnumerable<AttributeReadResult>>(callback, state);
            // ReadAttributesCallback casts AsyncState to exactly this tuple type, so the element
            // types and order here must match that cast.
            Tuple<AsyncResult<IEnumerable<AttributeReadResult>>, IConfigurationReferenceNode, GetAttributesSpecifier> asyncState = new Tuple<AsyncResult<IEnumerable<AttributeReadResult>>, IConfigurationReferenceNode, GetAttributesSpecifier>(result, configurationReferenceNode, getAttributeSpecifier);
            configurationReferenceNode.ConfigurationManager.BeginGetAttributes(getAttributeSpecifier, ReadAttributesCallback, asyncState);

            return result;
        }

        private void ReadAttributesCallback(IAsyncResult ar)
        {
            try
            {
                // A wrong AsyncState type throws here and is caught only by the outer handler,
                // which logs it.
                var asyncState = (Tuple<AsyncResult<IEnumerable<AttributeReadResult>>, IConfigurationReferenceNode, GetAttributesSpecifier>)ar.AsyncState;
                var result = asyncState.Item1;
                var configurationReferenceNode = asyncState.Item2;
                var getAttributesSpecifier = asyncState.Item3;

                var attributeReadResults = new List<AttributeReadResult>();
                try
                {
                    var readResults = configurationReferenceNode.ConfigurationManager.EndGetAttributes(ar);
                    // A failed overall status is turned into a StatusException so the handler
                    // below reports that status once for every requested attribute.
                    if (!readResults.Status.IsSuccessful)
                    {
                        throw new StatusException(readResults.Status, "Fail to read attribute from configuration manager");
                    }
                    var readAttributes = getAttributesSpecifier.Attributes.Select(a => a.AttributeName);
                    var receivedAttributes = readResults.AttributeResults.Select(a => a.AttributeName);
                    // Except is one-directional and set-based. Requested {A, B} with received {A}
                    // gives missing [B], and the whole read is then reported as an error for both
                    // A and B. Received attributes that were never requested do not trigger this
                    // branch.
                    AttributeNameEnum[] missingAttributes = readAttributes.Except(receivedAttributes).ToArray();
                    if (missingAttributes.Any())
                    {
                        throw new StatusException(new Status(StatusCodes.InformationModelStatus.Unknown, StatusType.Information, false),
                            string.Format("Attribute received from Config is not one we asked.  {0}", string.Join(",", missingAttributes)));
                    }

                    // Only results the manager actually returned are translated. An enum value
                    // without a text name is logged and skipped, so the output can hold fewer
                    // entries than were requested.
                    foreach (var readResult in readResults.AttributeResults)
                    {
                        if (!EnumToStringAttributeMapping.ContainsKey(readResult.AttributeName))
                        {
                            var logLine = new LogEntry(string.Format("Received an unknown attribute from Configuration:  {0}", readResult.AttributeName),
                                new List<string> { "Configuration", "AttributeProvider", "General", "Information Model" }, null,
                                TraceEventType.Error);
                            logger.Log(logLine);
                            continue;
                        }
                        string attribute = EnumToStringAttributeMapping[readResult.AttributeName];
                        // The value is copied only for a successful entry; a failed entry keeps
                        // its own status with a null value.
                        object value = null;
                        if (readResult.Status.IsSuccessful)
                        {
                            value = readResult.Value;
                        }
                        attributeReadResults.Add(new AttributeReadResult { AttributeName = attribute, Status = readResult.Status, AttributeValue = value });
                    }
                }
                catch (StatusException exception)
                {
                    // Adds one error entry per requested attribute, carrying the exception's
                    // status. Entries already added before the exception stay in the list, so the
                    // list can hold both kinds.
                    AddUniqueAttributeErrors(getAttributesSpecifier, exception.Status, ref attributeReadResults);
                    var logLine = new LogEntry("Status Exception reading Configuration attributes", AttributeProviderHandler.ReadPath, null, TraceEventType.Error);
                    logLine.ExtendedProperties.Add("Exception", exception);
                    logLine.ExtendedProperties.Add("Status", exception.Status);
                    logger.Log(logLine);
                }
                catch (Exception exception)
                {
                    // Any other exception is reported as an Unknown status for every requested
                    // attribute.
                    AddUniqueAttributeErrors(getAttributesSpecifier,
                      new Status(StatusCodes.InformationModelStatus.Unknown, StatusType.Information, false), ref attributeReadResults);
                    var logLine = new LogEntry("Exception reading Configuration attributes", AttributeProviderHandler.ReadPath, null, TraceEventType.Error);
                    logLine.ExtendedProperties.Add("Exception", exception);
                    logger.Log(logLine);
                }

                // Runs after both the success path and the handled-error paths, so the caller gets
                // a list in either case. Passing false records that completion did not happen
                // synchronously.
                result.SetAsCompleted(attributeReadResults, null, false);
            }
            catch (Exception e)
            {
                // Reached only if unpacking the state or completing the result itself throws. The
                // exception is logged and not rethrown.
                var logLine = new LogEntry("Unhandled exception in ReadCallback for Configuration AttributeProvider", AttributeProviderHandler.ReadPath, null, TraceEventType.Error);
                logLine.ExtendedProperties.Add("Exception", e);
                logger.Log(logLine);
            }
        }

        /// <summary>
        /// Builds value-less error entries from the original request, not from the manager's reply.
        /// A requested enum without a text name is logged and skipped, and a duplicated request
        /// entry yields a duplicated error entry.
        /// </summary>
        private void AddUniqueAttributeErrors(GetAttributesSpecifier specifier, Status status, ref List<AttributeReadResult> attributeReadResults)
        {
            foreach (var attribute in specifier.Attributes)
            {
                if (!EnumToStringAttributeMapping.ContainsKey(attribute.AttributeName))
                {
                    var logLine = new LogEntry(string.Format("Received an unknown attribute from Configuration:  {0}", attribute.AttributeName),
                        AttributeProviderHandler.ReadPath, null,
                        TraceEventType.Error);
                    logger.Log(logLine);
                    continue;
                }
                var attr = EnumToStringAttributeMapping[attribute.AttributeName];
                attributeReadResults.Add(new AttributeReadResult { AttributeName = attr, Status = status });
            }
        }

        /// <summary>
        /// The cast requires the IAsyncResult returned by BeginReadAttributes.
        /// </summary>
        public virtual IEnumerable<AttributeReadResult> EndReadAttributes(IAsyncResult asyncResult)
        {
            return ((AsyncResult<IEnumerable<AttributeReadResult>>)asyncResult).EndInvoke();
        }
        #endregion Read

        #region Subscribe
        public IEnumerable<string> GetSubscribableAttributes()
        {
            return stringToEnumAttributeMapping.Keys;
        }

        /// <summary>
        /// Forwards a subscription for one attribute named in the NodeConfiguration. The caller
        /// receives a StatusEntry through EndSubscribe.
        /// </summary>
        public virtual IAsyncResult BeginSubscribe(INode node, NodeConfiguration subscribeSpecifier, AsyncCallback callback, object state)
        {
            // Validation runs before the node cast. A null node therefore fails here only when the
            // name is unknown, because only that message reads BrowsePath.
            ValidateAttributeName(subscribeSpecifier.GetNodeAttribute(), node);

            var configurationReferenceNode = (IConfigurationReferenceNode)node;
            // Combines the node's reference identifier and workspace handle with the mapped enum
            // and the remaining subscription settings taken from the NodeConfiguration.
            var configurationSubscribeSpecifier = new SubscribeAttributeSpecifier(subscribeSpecifier.GetSystemId(),
               configurationReferenceNode.ConfigurationReference.Identifier, configurationReferenceNode.WorkspaceHandle,
               stringToEnumAttributeMapping[subscribeSpecifier.GetNodeAttribute()], subscribeSpecifier.GetIndex(), subscribeSpecifier.GetPublishing(),
               subscribeSpecifier.GetTag(), subscribeSpecifier.GetCallContext());

            var result = new AsyncResult<StatusEntry>(callback, state);
            Tuple<AsyncResult<StatusEntry>, IConfigurationReferenceNode, SubscribeAttributeSpecifier> asyncState = new Tuple<AsyncResult<StatusEntry>, IConfigurationReferenceNode, SubscribeAttributeSpecifier>(result, configurationReferenceNode, configurationSubscribeSpecifier);
            // SubscribeCallback expects this exact tuple layout in AsyncState.
            configurationReferenceNode.ConfigurationManager.BeginSubscribeAttribute(configurationSubscribeSpecifier, SubscribeCallback, asyncState);

            return result;
        }

        private void SubscribeCallback(IAsyncResult ar)
        {
            try
            {
                var asyncState = (Tuple<AsyncResult<StatusEntry>, IConfigurationReferenceNode, SubscribeAttributeSpecifier>)ar.AsyncState;
                var result = asyncState.Item1;
                var configurationReferenceNode = asyncState.Item2;

                StatusEntry subscribeResponse;
                try
                {
                    var subscribeResultsSpecifier = configurationReferenceNode.ConfigurationManager.EndSubscribeAttribute(ar);
                    // On success, the response state pairs the manager's single subscription id,
                    // wrapped in a SubscriptionSet, with a publish handler created from the
                    // request's context.
                    if (subscribeResultsSpecifier.Status.IsSuccessful)
                    {
                        var subscribeResults = new SubscriptionSet();
                        subscribeResults.SetSubscriptionIds(new List<SubscriptionId> { subscribeResultsSpecifier.SubscriptionId });

                        var publishHandler = publishHandlerFactory.CreatePublishHandler(typeof(PublishActivity), asyncState.Item3.Context);

                        var successResponse = new StatusEntry();
                        // The returned status is built from the manager's status rather than being
                        // that object itself.
                        successResponse.SetStatus(new Status(null, StatusType.Information, subscribeResultsSpecifier.Status, true));
                        var subscriptionInfo = new OperationState();
                        subscriptionInfo.SetResponse(subscribeResults);
                        subscriptionInfo.SetRequest(publishHandler);
                        successResponse.SetState(subscriptionInfo);
                        subscribeResponse = successResponse;
                    }
                    else
                    {
                        // On failure, the manager's status is passed through unchanged and the
                        // state is null, so callers must check the status before using the state.
                        subscribeResponse = new StatusEntry();
                        subscribeResponse.SetStatus(subscribeResultsSpecifier.Status);
                        subscribeResponse.SetState(null);
                    }
                }
                catch (Exception exception)
                {
                    // Any exception, including one from the publish handler factory, becomes an
                    // Unknown status with no state.
                    subscribeResponse = new StatusEntry();
                    subscribeResponse.SetStatus(new Status(StatusCodes.InformationModelStatus.Unknown, StatusType.Information, false));
                    subscribeResponse.SetState(null);
                    var logLine = new LogEntry("Exception subscribing Configuration attribute", AttributeProviderHandler.SubscribePath, null, TraceEventType.Error);
                    logLine.ExtendedProperties.Add("Exception", exception);
                    logger.Log(logLine);
                }
                // Completes the result whichever path produced subscribeResponse.
                result.SetAsCompleted(subscribeResponse, null, false);
            }
            catch (Exception e)
            {
                var logLine = new LogEntry("Unhandled exception in SubscribeCallback for Configuration AttributeProvider", AttributeProviderHandler.SubscribePath, null, TraceEventType.Error);
                logLine.ExtendedProperties.Add("Exception", e);
                logger.Log(logLine);
            }
        }

        /// <summary>
        /// The cast requires the IAsyncResult returned by BeginSubscribe.
        /// </summary>
        public virtual StatusEntry EndSubscribe(IAsyncResult asyncResult)
        {
            return ((AsyncResult<StatusEntry>)asyncResult).EndInvoke();
        }
        #endregion Subscribe

        /// <summary>
        /// Rejects null or empty names and any name missing from the text-to-enum mapping. The
        /// message for an unknown name includes the node's BrowsePath, so node must not be null
        /// for that check.
        /// </summary>
        protected override void ValidateAttributeName(string attribute, INode node)
        {
            if (string.IsNullOrEmpty(attribute))
            {
                throw new ArgumentException("Attribute can not be null or empty");
            }
            if (!stringToEnumAttributeMapping.ContainsKey(attribute))
            {
                throw new ArgumentException(string.Format("Attribute {0} does not exists for the attribute provider for node {1}", attribute, node.BrowsePath));
            }
        }
    }
}
