/*
 * Bridges attribute reads and subscriptions on configuration-reference nodes to each node's
 * configuration manager, translating between string attribute names and ValueAttributeNameEnum
 * values through two lookup maps. Each Begin method validates the requested names, builds a
 * specifier and creates the AsyncResult the caller keeps. It then passes that result, the node and
 * the specifier as a state tuple to the manager's matching Begin call. The private callback
 * unpacks the tuple, ends the manager call and completes the caller's AsyncResult. Errors inside a
 * callback become failed statuses instead of being thrown, so the caller sees them through the
 * matching End method. The maps start empty and can be replaced through the protected setters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;

public abstract class ValueAttributeProvider : SubscriptionProviderBase, IAttributeProvider, ISubscriptionProvider
{
    protected readonly IPublishHandlerFactory publishHandlerFactory;
    protected readonly ILogger logger;

    /// <summary>
    /// Maps the public string names to enum values; its keys decide which names are readable,
    /// subscribable and valid.
    /// </summary>
    private IDictionary<string, ValueAttributeNameEnum> nameToEnumMap;
    /// <summary>
    /// Reverse map, used to turn enum values returned by the configuration manager back into public
    /// names.
    /// </summary>
    private IDictionary<ValueAttributeNameEnum, string> enumToNameMap;

    protected IDictionary<string, ValueAttributeNameEnum> GetNameToEnumMap()
    {
        return nameToEnumMap;
    }

    /// <summary>
    /// This overload sets the string-to-enum map; the one below with the same name sets the reverse
    /// map, and overload resolution picks one by the dictionary's type.
    /// </summary>
    protected void SetEnumToNameMap(IDictionary<string, ValueAttributeNameEnum> map)
    {
        nameToEnumMap = map;
    }

    protected IDictionary<ValueAttributeNameEnum, string> GetEnumToNameMap()
    {
        return enumToNameMap;
    }

    protected void SetEnumToNameMap(IDictionary<ValueAttributeNameEnum, string> map)
    {
        enumToNameMap = map;
    }

    protected ValueAttributeProvider(IPublishHandlerFactory publishFactory, ILogger log)
        : base(log)
    {
        // Until these empty maps are replaced, GetReadableAttributes returns nothing and
        // ValidateAttributeName rejects every name.
        SetEnumToNameMap(new Dictionary<string, ValueAttributeNameEnum>());
        SetEnumToNameMap(new Dictionary<ValueAttributeNameEnum, string>());
        publishHandlerFactory = publishFactory;
        logger = log;
    }

    /// <summary>
    /// Returns the same key set as GetSubscribableAttributes, so any readable name can also be
    /// subscribed.
    /// </summary>
    public IEnumerable<string> GetReadableAttributes()
    {
        return GetNameToEnumMap().Keys;
    }

    public virtual IAsyncResult BeginReadAttributes(InternalReadSpecifier internalReadSpecifier, AsyncCallback callback, object state)
    {
        // The cast throws InvalidCastException for nodes that are not configuration-reference
        // nodes, before any asynchronous work starts.
        IConfigurationReferenceNode parentNode = (IConfigurationReferenceNode)internalReadSpecifier.Node;
        
        var attributes = new List<ValueAttributeSpecifier>();

        foreach (var attributeName in internalReadSpecifier.AttributeNames)
        {
            // Runs before the indexer below, so an unknown name throws ArgumentException here
            // instead of KeyNotFoundException. Either way the exception leaves BeginReadAttributes
            // synchronously, and later names in the list are not sent.
            ValidateAttributeName(attributeName, internalReadSpecifier.Node);
            attributes.Add(new ValueAttributeSpecifier(GetNameToEnumMap()[attributeName], internalReadSpecifier.CallContext));
        }

        var readValueAttributeSpecifier = new GetValueAttributesSpecifier(parentNode.ConfigurationReference.Identifier, parentNode.WorkspaceHandle, attributes, internalReadSpecifier.CallContext);

        var result = new AsyncResult<IEnumerable<AttributeReadResult>>(callback, state);

        // ReadCallback gets this tuple back as AsyncState and casts it to exactly this type, so
        // the element order and types must match there.
        var inputData = new Tuple<AsyncResult<IEnumerable<AttributeReadResult>>, IConfigurationReferenceNode, GetValueAttributesSpecifier>(result, parentNode, readValueAttributeSpecifier);
        
        parentNode.ConfigurationManager.BeginGetValueAttributes(readValueAttributeSpecifier, ReadCallback, inputData);

        return result;
    }

    private void ReadCallback(IAsyncResult asyncResult)
    {
        try
        {
            // If this cast fails, the outer catch only logs, and the caller's AsyncResult is never
            // completed.
            var inputData = (Tuple<AsyncResult<IEnumerable<AttributeReadResult>>, IConfigurationReferenceNode, GetValueAttributesSpecifier>)asyncResult.AsyncState;
            var callback = inputData.Item1;
            var node = inputData.Item2;
            var parameters = inputData.Item3;

            List<AttributeReadResult> attributesResult = new List<AttributeReadResult>();

            try
            {
                var result = node.ConfigurationManager.EndGetValueAttributes(asyncResult);
                
                if (!result.Status.IsSuccessful)
                {
                    throw new StatusException(result.Status, "Fail to read value attribute from configuration manager");
                }

                // Requested enum values minus returned ones. For example, asking for {A, B} and
                // getting back only {A} leaves {B}; the throw below then sends the call to the
                // StatusException handler.
                ValueAttributeNameEnum[] attributesNotRead = parameters.Attributes.Select(x => x.AttributeName).Except(result.AttributeResults.Select(x => x.AttributeName)).ToArray();

                if (attributesNotRead.Any())
                {
                    // Thrown before the loop below adds anything, so the catch starts from an
                    // empty list and marks every requested attribute as failed.
                    throw new StatusException(new Status(StatusCodes.InformationModelStatus.GeneralFailure, StatusType.None, false), $"Value Attribute received from Config is not one we asked.  {string.Join(",", attributesNotRead)}");
                }                         


                foreach (var attributeReadResult in result.AttributeResults)
                {
                    // A returned enum that has no public name is logged and dropped, so the result
                    // list can be shorter than the request.
                    if (!GetEnumToNameMap().ContainsKey(attributeReadResult.AttributeName))
                    {
                        var logEntry = new LogEntry($"Received an unknown value attribute from Configuration:  {attributeReadResult.AttributeName}", new List<string> { "Configuration", "AttributeProvider", "General", "Information Model" }, null, System.Diagnostics.TraceEventType.Error);
                        logger.Log(logEntry);
                        continue;
                    }

                    string attributeName = GetEnumToNameMap()[attributeReadResult.AttributeName];
                    object attributeValue = null;

                    // A failed entry keeps its status, but its value is left null instead of
                    // taking whatever the manager sent.
                    if (attributeReadResult.Status.IsSuccessful)
                    {
                        attributeValue = attributeReadResult.Value;
                    }

                    attributesResult.Add(new AttributeReadResult { AttributeName = attributeName, Status = attributeReadResult.Status, AttributeValue = attributeValue });

                }
            }
            catch(StatusException exception)
            {
                // Reports the manager's own failure status once for each requested attribute, so
                // the caller gets one entry per attribute it asked for.
                AddFailedReads(parameters, exception.Status, ref attributesResult);
                var logEntry = new LogEntry($"Status Exception reading Configuration attributes", AttributeProviderHandler.ReadPath, null, System.Diagnostics.TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", exception);
                logEntry.ExtendedProperties.Add("Status", exception.Status);
                logEntry.ExtendedProperties.Add("ReferenceIdentifier", node.ConfigurationReference.Identifier);
                logger.Log(logEntry);
            }
            catch (Exception exception)
            {
                // Any other exception is reported as a GeneralFailure status on every requested
                // attribute.
                AddFailedReads(parameters, new Status(StatusCodes.InformationModelStatus.GeneralFailure, StatusType.None, false), ref attributesResult);
                var logEntry = new LogEntry($"Exception reading Configuration Value attributes", AttributeProviderHandler.ReadPath, null, System.Diagnostics.TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", exception);
                logEntry.ExtendedProperties.Add("ReferenceIdentifier", node.ConfigurationReference.Identifier);
                logger.Log(logEntry);
            }

            // Reached on success and after either inner catch, so the caller's AsyncResult
            // completes with a result list even when the read failed.
            callback.SetAsCompleted(attributesResult, null, false);
        }
        catch(Exception exception)
        {
            var logEntry = new LogEntry($"Unhandled exception in ReadCallback for Configuration Value AttributeProvider", AttributeProviderHandler.ReadPath, null, System.Diagnostics.TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", exception);
            logger.Log(logEntry);
        }
    }

    /// <summary>
    /// Adds one failed entry with the given status for each requested attribute that has a public
    /// name; requested values without one are logged and skipped.
    /// </summary>
    protected void AddFailedReads(GetValueAttributesSpecifier getAttributes, Status status, ref List<AttributeReadResult> results)
    {
        foreach (ValueAttributeSpecifier valueAttribute in getAttributes.Attributes)
        {
            if (!GetEnumToNameMap().ContainsKey(valueAttribute.AttributeName))
            {
                var logEntry = new LogEntry($"Received an unknown value attribute from Configuration:  {valueAttribute.AttributeName}", AttributeProviderHandler.ReadPath, null, System.Diagnostics.TraceEventType.Error);
                logger.Log(logEntry);
                continue;
            }

            var attributeName = GetEnumToNameMap()[valueAttribute.AttributeName];
            results.Add(new AttributeReadResult { AttributeName = attributeName, Status = status });
        }
    }

    public virtual IEnumerable<AttributeReadResult> EndReadAttributes(IAsyncResult asyncResult)
    {
        // The cast only works for an IAsyncResult returned by BeginReadAttributes, which creates
        // this exact AsyncResult type.
        return ((AsyncResult<IEnumerable<AttributeReadResult>>)asyncResult).EndInvoke();
    }

    public IEnumerable<string> GetSubscribableAttributes()
    {
        return GetNameToEnumMap().Keys;
    }

    public virtual IAsyncResult BeginSubscribe(INode node, NodeConfiguration subscribeRequest, AsyncCallback callback, object state)
    {
        // Validated before the cast and the indexer below, so an unknown or empty name throws
        // ArgumentException synchronously.
        ValidateAttributeName(subscribeRequest.GetNodeAttribute(), node);

        IConfigurationReferenceNode parentNode = (IConfigurationReferenceNode)node;
        var readValueAttributeSpecifier = new SubscribeValueAttributeSpecifier(subscribeRequest.GetSystemId(), parentNode.ConfigurationReference.Identifier, parentNode.WorkspaceHandle, GetNameToEnumMap()[subscribeRequest.GetNodeAttribute()], subscribeRequest.GetIndex(), subscribeRequest.GetPublishing(), subscribeRequest.GetTag(), subscribeRequest.GetCallContext());

        var result = new AsyncResult<StatusEntry>(callback, state);

        // Same pattern as the read path: SubscribeCallback casts AsyncState back to this exact
        // tuple type.
        var inputData = new Tuple<AsyncResult<StatusEntry>, IConfigurationReferenceNode, SubscribeValueAttributeSpecifier>(result, parentNode, readValueAttributeSpecifier);

        parentNode.ConfigurationManager.BeginSubscribeValueAttribute(readValueAttributeSpecifier, SubscribeCallback, inputData);

        return result;
    }

    private void SubscribeCallback(IAsyncResult asyncResult)
    {
        // Declared outside the inner try so that each branch, including the catch, sets the entry
        // passed to SetAsCompleted.
        StatusEntry success = null;

        try
        {
            var inputData = (Tuple<AsyncResult<StatusEntry>, IConfigurationReferenceNode, SubscribeValueAttributeSpecifier>)asyncResult.AsyncState;
            var callback = inputData.Item1;
            var node = inputData.Item2;

            try
            {
                var result = node.ConfigurationManager.EndSubscribeValueAttribute(asyncResult);

                if(result.Status.IsSuccessful)
                {
                    // The returned subscription id is wrapped in a one-element set that becomes
                    // the response of the OperationState.
                    SubscriptionSet ids = new SubscriptionSet();
                    ids.SetSubscriptionIds(new List<SubscriptionId> { result.SubscriptionId });

                    // The publish handler is created from the call context of the subscribe
                    // specifier, which was kept in the state tuple for this purpose.
                    IAttributeUpdater publishHandler = publishHandlerFactory.CreatePublishHandler(typeof(PublishActivity), inputData.Item3.Context);

                    var request = new OperationState();
                    request.SetResponse(ids);
                    request.SetRequest(publishHandler);
                    success = new StatusEntry();
                    success.SetStatus(new Status(null, StatusType.None, result.Status, true));
                    success.SetState(request);
                }
                else
                {
                    // On a failed status the entry carries only that status and no operation
                    // state.
                    success = new StatusEntry();
                    success.SetStatus(result.Status);
                }
            }
            catch (Exception exception)
            {
                // Any exception while ending the call or building the handler is reported as a
                // GeneralFailure status and logged.
                success = new StatusEntry();
                success.SetStatus(new Status(StatusCodes.InformationModelStatus.GeneralFailure, StatusType.None, false));
                var logEntry = new LogEntry("Exception subscribing Configuration value attribute", AttributeProviderHandler.SubscribePath, null, System.Diagnostics.TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", exception);
                logger.Log(logEntry);
            }

            // Completes the caller's AsyncResult in every inner path; only an exception before
            // this point, such as a bad state cast, leaves it incomplete.
            callback.SetAsCompleted(success, null, false);
        }
        catch (Exception exception)
        {
            var logEntry = new LogEntry($"Unhandled exception in SubscribeCallback for Configuration Value AttributeProvider", AttributeProviderHandler.SubscribePath, null, System.Diagnostics.TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", exception);
            logger.Log(logEntry);
        }
    }

    /// <summary>
    /// Expects the IAsyncResult returned by BeginSubscribe; any other type fails the cast.
    /// </summary>
    public StatusEntry EndSubscribe(IAsyncResult asyncResult)
    {
        return ((AsyncResult<StatusEntry>)asyncResult).EndInvoke();
    }

    /// <summary>
    /// Shared check for both paths: null or empty names fail first, then any name that is not a key
    /// in the name-to-enum map.
    /// </summary>
    protected override void ValidateAttributeName(string attributeName, INode node)
    {
        if (string.IsNullOrEmpty(attributeName))
        {
            throw new ArgumentException("Attribute can not be null or empty");
        }

        if (!this.GetNameToEnumMap().ContainsKey(attributeName))
        {
            throw new ArgumentException($"Attribute {attributeName} does not exists for the attribute provider for node {node.BrowseName}");
        }
    }
}
