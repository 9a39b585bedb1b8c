/*
 * Serves one attribute, "Units", for resource axis nodes, both as a read and as a subscription,
 * driven by the Units element of the node's axis XML. Inline text in that element is answered at
 * once. A Parameter child is translated to a reference, and the Units attribute is then fetched
 * from the configuration manager, with ReadCallback finishing the read. BeginSubscribe takes only
 * the Parameter path, handing the work to AttributeProviderHandler.BeginReadAttribute. Each Begin
 * method returns an AsyncResult that its matching End method casts back and ends, so it must come
 * from this provider's own Begin call.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data.Units;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Framework.Core.Subscription;

/// <summary>
/// The base class gets the same single name, "Units", and exposes it as SubscribedNames, which
/// BeginUnsubscribe checks against.
/// </summary>
public class ResourceAxisUnitsAttributeProvider : OutboundSubscriptionHandler, IAttributeProvider, ISubscriptionProvider
{
    /// <summary>
    /// Only used when subscribing, where it is passed on to BeginReadAttribute.
    /// </summary>
    private readonly IPublishHandlerFactory _publishHandlerFactory;
    /// <summary>
    /// Used by ReadCallback's error log. BeginSubscribe logs through the base class Logger instead.
    /// </summary>
    private readonly ILogger _logger;
    /// <summary>
    /// The same list is returned by both GetReadableAttributes and GetSubscribableAttributes. It also
    /// supplies the attribute name in ReadCallback results.
    /// </summary>
    private readonly List<string> _readableAttributes = new List<string>() {"Units"};
    /// <summary>
    /// The base list and _readableAttributes are separate lists, so a change to the attribute name
    /// must be made in both places.
    /// </summary>
    public ResourceAxisUnitsAttributeProvider(ISubscriptionManager subscriptionManager, IPublishHandlerFactory publishHandlerFactory, ILogger logger)
        : base(logger, subscriptionManager, new List<string>() {"Units"})
    {
        _publishHandlerFactory = publishHandlerFactory;
        _logger = logger;
    }

    /// <inheritdoc />
    public IEnumerable<string> GetReadableAttributes()
    {
        return _readableAttributes;
    }

    /// <inheritdoc />
    public IAsyncResult BeginReadAttributes(InternalReadSpecifier internalReadSpecifier, AsyncCallback callback, object state)
    {
        AttributeProviderHandler.VisitAttributeNames(internalReadSpecifier.AttributeNames, internalReadSpecifier.Node, _readableAttributes);
        // The attribute names are visited before this cast, so a bad name is dealt with before the
        // node type is checked.
        var node = internalReadSpecifier.Node as ResourceAxisNode;

        // A wrong node type throws from the Begin call itself rather than completing the async
        // result with a failure.
        if (node == null)
        {
            throw new StatusException(
                new Status(StatusCodes.InformationModelStatus.BadBlockConfigurationLost),
                "Resource Axis Units Attribute provider must be attached to a ResourceAxisNode.");
        }

        // Single throws if the specifier holds no names or more than one, so each read serves
        // exactly one attribute.
        var attributeName = internalReadSpecifier.AttributeNames.Single();
        var readResults = new List<AttributeReadResult>();
        // Every path below returns this object; the Parameter path completes it later in
        // ReadCallback.
        var asyncResult = new AsyncResult<IEnumerable<AttributeReadResult>>(callback, state);

        // The XML is parsed on every read. If the Units element is missing, unitsElement is null
        // and the next line throws a NullReferenceException.
        var unitsElement = XElement.Parse(node.AxisXml).Element("Units");
        var groupElement = unitsElement.Element("Parameter");

        // With no Parameter child, the units are written inline as the element's text.
        if (groupElement == null)
        {
            // Value joins all descendant text, so an empty or whitespace-free blank element reads
            // as no units: the status is Good and the value is null.
            if (string.IsNullOrEmpty(unitsElement.Value))
            {
                readResults.Add(new AttributeReadResult()
                {
                    AttributeName = attributeName,
                    Status = new Status(StatusCodes.CommonStatus.Good),
                    AttributeValue = null
                });
                // Completed before returning, so EndReadAttributes does not wait on this path.
                asyncResult.SetAsCompleted(readResults, null, true);
                return asyncResult;
            }

            var units = new ArithmeticUnits(false, unitsElement.Value);

            // The inline case wraps the units with a fresh, empty read info, since there is no
            // reference to record.
            readResults.Add(new AttributeReadResult()
            {
                AttributeName = attributeName, Status = new Status(null, StatusType.None, true), AttributeValue = new AttributeValueBox(units, new AttributeReadInfo())
            });
            asyncResult.SetAsCompleted(readResults, null, true);
            return asyncResult;
        }

        // Passed by ref, so TranslateMoniker can fill or replace it before it travels into the
        // result.
        var readInfo = new AttributeReadInfo();
        // The cast throws InvalidCastException if the ResourceAxisNode is not also a
        // ConfigurationNode3.
        var translateResult = ModelXmlExtensions.TranslateMoniker((ConfigurationNode3) node, groupElement, ref readInfo, internalReadSpecifier.CallContext);

        // A failed translation becomes the result's status instead of an exception, with a null
        // value.
        if (!translateResult.Status.IsSuccessful)
        {
            readResults.Add(new AttributeReadResult()
            {
                AttributeName = attributeName, Status = translateResult.Status, AttributeValue = null
            });
            asyncResult.SetAsCompleted(readResults, null, true);
            return asyncResult;
        }

        var reference = translateResult.Reference;
        // Only the Units attribute of the referenced identifier is requested, in the node's
        // workspace. ReadCallback relies on this by taking First() of the attribute results.
        var specifier = new GetAttributesSpecifier(reference.Identifier, ((IConfigurationNode) node).WorkspaceHandle,
            new List<AttributeSpecifier>() {new AttributeSpecifier(AttributeNameEnum.Units)}, internalReadSpecifier.CallContext);
        // Records an EngineeringUnits failure entry against the referenced identifier before the
        // fetch starts. The entry travels with readInfo into the AttributeValueBox built in
        // ReadCallback.
        readInfo.Add(new AttributeFailure(AttributeNameEnum.Units, reference.Identifier));
        // ReadCallback casts AsyncState back to exactly this tuple type, so both sides must change
        // together.
        var readState = Tuple.Create(node, asyncResult, readInfo);
        ((IConfigurationNode) node).ConfigurationManager.BeginGetAttributes(specifier, ReadCallback, readState);
        // Still pending here; ReadCallback completes it once the fetch returns.
        return asyncResult;
    }

    /// <summary>
    /// Completes the read once the configuration attributes have been fetched.
    /// </summary>
    private void ReadCallback(IAsyncResult asyncResult)
    {
        var exceptionPropertyName = "Exception";
        try
        {
            // deconstruct state from the begin
            var state = (Tuple<ResourceAxisNode, AsyncResult<IEnumerable<AttributeReadResult>>, AttributeReadInfo>) asyncResult.AsyncState;
            var node = state.Item1;
            var asyncResultToComplete = state.Item2;
            var readInfo = state.Item3;

            var readResults = new List<AttributeReadResult>();

            // This may throw; the catch below completes the pending result with the exception.
            var goGetAttributesResult = ((IConfigurationNode) node).ConfigurationManager.EndGetAttributes(asyncResult);

            // There are three outcomes, and each yields one result named "Units": the whole fetch
            // failed, the attribute read succeeded, or only the attribute read failed.
            if (!goGetAttributesResult.Status.IsSuccessful)
            {
                readResults.Add(new AttributeReadResult()
                {
                    AttributeName = _readableAttributes.First(), Status = goGetAttributesResult.Status
                });
            }
            else if (goGetAttributesResult.AttributeResults.First().Status.IsSuccessful)
            {
                // The fetched value is boxed together with the readInfo built in
                // BeginReadAttributes, including the failure entry added there.
                readResults.Add(new AttributeReadResult()
                {
                    AttributeName = _readableAttributes.First(),
                    Status = new Status(null, StatusType.None, true),
                    AttributeValue = new AttributeValueBox(goGetAttributesResult.AttributeResults.First().Value, readInfo)
                });
            }
            else
            {
                readResults.Add(new AttributeReadResult()
                {
                    AttributeName = _readableAttributes.First(), Status = goGetAttributesResult.AttributeResults.First().Status
                });
            }

            asyncResultToComplete.SetAsCompleted(readResults, null, false);
        }
        catch (Exception exception)
        {
            var logEntry = new LogEntry("Unhandled exception in ReadCallback for Resource Axis Units AttributeProvider",
                                        AttributeProviderHandler.ReadPath, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add(exceptionPropertyName, exception);
            _logger.Log(logEntry);

            // The 'as' cast keeps a state of the wrong type from throwing again inside the catch.
            // The IsCompleted check avoids completing twice when the exception came after
            // SetAsCompleted above.
            var pending = asyncResult.AsyncState as Tuple<ResourceAxisNode, AsyncResult<IEnumerable<AttributeReadResult>>, AttributeReadInfo>;
            if (pending != null && !pending.Item2.IsCompleted)
            {
                // The exception is handed to the pending result in place of a value, so the caller
                // learns of the failure through EndReadAttributes.
                pending.Item2.SetAsCompleted(null, exception, false);
            }
        }
    }


    /// <inheritdoc />
    public IEnumerable<AttributeReadResult> EndReadAttributes(IAsyncResult asyncResult)
    {
        // The cast throws if the result did not come from BeginReadAttributes.
        return ((AsyncResult<IEnumerable<AttributeReadResult>>) asyncResult).EndInvoke();
    }

    /// <inheritdoc />
    public IEnumerable<string> GetSubscribableAttributes()
    {
        return _readableAttributes;
    }

    /// <inheritdoc />
    public IAsyncResult BeginSubscribe(INode node, NodeConfiguration subscribeRequest, AsyncCallback callback, object state)
    {
        // A subscription names its single attribute through the request's node attribute.
        AttributeProviderHandler.VisitAttributeNames(new[] { subscribeRequest.GetNodeAttribute() }, node, _readableAttributes);
        var frameworkNode = node as ResourceAxisNode;

        if (frameworkNode == null)
        {
            throw new StatusException(
                new Status(StatusCodes.InformationModelStatus.BadBlockConfigurationLost),
                "Resource Axis Units Attribute provider must be attached to a ResourceAxisNode.");
        }

        var asyncResult = new AsyncResult<StatusEntry>(callback, state);
        // Unlike a read, there is no inline-text branch here. The chained Element calls throw a
        // NullReferenceException if the Units element is missing.
        var groupElement = XElement.Parse(frameworkNode.AxisXml).Element("Units").Element("Parameter");

        // Inline or empty units cannot be subscribed to, so the subscription completes at once
        // with a Bad status.
        if (groupElement == null)
        {
            var badResult = AttributeProviderHandler.CreateReadResult(new Status(StatusCodes.CommonStatus.Bad));
            asyncResult.SetAsCompleted(badResult, null, true);
            return asyncResult;
        }

        var readInfo = new AttributeReadInfo();
        var translateResult = ModelXmlExtensions.TranslateMoniker((ConfigurationNode3) frameworkNode, groupElement, ref readInfo, subscribeRequest.GetCallContext());

        if (!translateResult.Status.IsSuccessful)
        {
            var failedResult = AttributeProviderHandler.CreateReadResult(translateResult.Status);
            asyncResult.SetAsCompleted(failedResult, null, true);
            return asyncResult;
        }

        // Exceptions from starting the read become a completed result. A StatusException keeps its
        // own status, and anything else maps to BadBlockConfigurationLost.
        try
        {
            var reference = translateResult.Reference;
            readInfo.Add(new AttributeFailure(AttributeNameEnum.Units, reference.Identifier));
            // This replaces the result created earlier with the handler's, and the earlier one is
            // dropped. EndSubscribe casts to AsyncResult<StatusEntry>, so that is the type that
            // must come back.
            asyncResult = AttributeProviderHandler.BeginReadAttribute(subscribeRequest, readInfo, ((IConfigurationNode) frameworkNode).WorkspaceHandle,
                ((IConfigurationNode) frameworkNode).ConfigurationManager, _publishHandlerFactory, callback, state);
        }
        catch (Exception exception)
        {
            var status = new Status(StatusCodes.InformationModelStatus.BadBlockConfigurationLost);
            var statusException = exception as StatusException;
            if (statusException != null)
            {
                status = statusException.Status;
            }

            var subscribeResult = AttributeProviderHandler.CreateReadResult(status);
            // A fresh result is completed with the chosen status, so the caller gets a finished
            // result rather than an exception.
            asyncResult = new AsyncResult<StatusEntry>(callback, state);
            asyncResult.SetAsCompleted(subscribeResult, null, true);

            var logEntry = new LogEntry("Status Exception Subscribing to Resource File Axis Attribute" + _readableAttributes.First(),
                                        new List<string>() {"Information Model", "ResourceFiles"}, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", exception);
            Logger.Log(logEntry);
        }

        return asyncResult;
    }

    /// <inheritdoc />
    public StatusEntry EndSubscribe(IAsyncResult asyncResult)
    {
        // The cast throws if the result did not come from BeginSubscribe.
        return ((AsyncResult<StatusEntry>) asyncResult).EndInvoke();
    }

    /// <inheritdoc />
    public IAsyncResult BeginUnsubscribe(INode node, string attributeName, OperationState subscription, CallContext callContext, AsyncCallback callback, object state)
    {
        // Checked against the base class SubscribedNames, not _readableAttributes, though both
        // hold only "Units".
        AttributeProviderHandler.CheckAttributeExists(attributeName, node, SubscribedNames);
        // No units value is stored. The handles carried in the subscription name the
        // subscriptions to release, and the unsubscribe status becomes the result status.
        var status = AttributeProviderHandler.UnsubscribeAll(((IConfigurationNode) (ResourceAxisNode) node).ConfigurationManager, subscription.GetResponse().GetSubscriptionIds(), callContext);
        var unsubscribeResult = new StatusHolder();
        unsubscribeResult.SetStatus(status);
        var asyncResult = new AsyncResult<StatusHolder>(callback, state);
        // Completes before returning, so EndUnsubscribe never blocks.
        asyncResult.SetAsCompleted(unsubscribeResult, null, true);
        return asyncResult;
    }

    /// <inheritdoc />
    public StatusHolder EndUnsubscribe(IAsyncResult asyncResult)
    {
        // The result is always completed by BeginUnsubscribe, so this returns the stored status
        // without waiting.
        return ((AsyncResult<StatusHolder>) asyncResult).EndInvoke();
    }
}
