using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.DotNet.Interfaces;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Framework.Core.Subscription;
using Velledex.CCS.InformationModel.Fdi.Interfaces;

/// <summary>
/// Provides the Subscription for the Axis Attributes
/// </summary>
public abstract class ResourceAxisAttributeProvider : OutboundSubscriptionHandler, IAttributeProvider, ISubscriptionProvider
{
    /// <summary>
    /// Logger for the ResourceAxisAttributeProvider.
    /// </summary>
    private readonly ILogger logger;

    /// <summary>
    /// Attribute Name
    /// </summary>
    private readonly List<string> attributes;

    /// <summary>
    /// Parameter Node Name
    /// </summary>
    protected readonly string ElementName;

    /// <summary>
    /// The Publish Handler Factory
    /// </summary>
    private readonly IPublishHandlerFactory publishHandlerFactory;

    /// <summary>
    /// Initializes a new instance of the <see cref="ResourceAxisAttributeProvider"/> class.
    /// </summary>
    /// <param name="attributeName">Name of the attribute.</param>
    /// <param name="parameterXmlNodeName">Name of the parameter XML node.</param>
    /// <param name="subscriptionManager">The subscription manager.</param>
    /// <param name="publishHandlerFactory">The publish handler factory.</param>
    /// <param name="logger">The logger.</param>
    protected ResourceAxisAttributeProvider(
        string attributeName, 
        string parameterXmlNodeName, 
        ISubscriptionManager subscriptionManager, 
        IPublishHandlerFactory publishHandlerFactory,
        ILogger logger)
        : base(logger, subscriptionManager, new List<string> { attributeName })
    {
        // The same single-name list is given to the base class for subscriptions; this copy
        // answers the readable and writable attribute queries.
        this.attributes = new List<string> { attributeName };
        this.ElementName = parameterXmlNodeName;
        this.publishHandlerFactory = publishHandlerFactory;
        this.logger = logger;
    }

    /// <summary>
    /// Gets the readable attributes.
    /// </summary>
    /// <returns>List of attribute names</returns>
    public IEnumerable<string> GetReadableAttributes()
    {
        return this.attributes;
    }

    /// <summary>
    /// Begins the read attributes.
    /// </summary>
    /// <param name="internalReadSpecifier">The internal read specifier.</param>
    /// <param name="callback">The callback.</param>
    /// <param name="state">The state.</param>
    /// <returns>Async Result</returns>
    public IAsyncResult BeginReadAttributes(
        InternalReadSpecifier internalReadSpecifier, 
        AsyncCallback callback, 
        object state)
    {
        // Attribute names are checked against this provider's single attribute before the node
        // type is checked.
        AttributeProviderHandler.VisitAttributeNames(internalReadSpecifier.AttributeNames, internalReadSpecifier.Node, this.attributes);

        var node = internalReadSpecifier.Node as ResourceAxisNode;
        if (node == null)
        {
            throw new StatusException(new Status(StatusCodes.InformationModelStatus.InternalError, StatusType.None, false), "Resource Axis Attribute provider must be attached to a ResourceAxisNode.");
        }
        // Single throws unless exactly one name was requested; this provider serves only one
        // attribute.
        string attributeName = internalReadSpecifier.AttributeNames.Single();
        var results = new List<AttributeReadResult>();
        var result = new AsyncResult<IEnumerable<AttributeReadResult>>(callback, state);
        // get the parameter xml node out of the node.
        var parameterNode = XElement.Parse(node.AxisXml).Element(this.ElementName);
        var parameter = parameterNode.Element("Parameter");
        if (null != parameter)
        {
            // get the Reference from the parameter.
            var moniker = new AttributeReadInfo();
            // TranslateMoniker fills the moniker by ref; that same instance is passed to the
            // callback, so the subscription added below travels with the returned value.
            var translateMonikerResult = ModelXmlExtensions.TranslateMoniker((ConfigurationNode3)node, parameter, ref moniker, internalReadSpecifier.CallContext);
            if (translateMonikerResult.Status.IsSuccessful)
            {
                var reference = translateMonikerResult.Reference;
                var getValueSpecifier = new GetValueSpecifier(reference.Identifier, ((IConfigurationNode)node).WorkspaceHandle, internalReadSpecifier.CallContext);
                // Attaching the value subscription to the moniker lets a client holding the
                // AttributeValueBox subscribe to changes of the linked device parameter.
                moniker.Add(new IValueSubscription(reference.Identifier));

                // Get the parameter value from the device.
                ((IConfigurationNode)node).ConfigurationManager.BeginGetValue(getValueSpecifier, new AsyncCallback(ReadCallback), Tuple.Create(node, result, moniker));
            }
            else
            {
                // Return the error result from the Translate Moniker.
                results.Add(new AttributeReadResult { AttributeName = attributeName, Status = translateMonikerResult.Status, AttributeValue = null });
                // The moniker could not be resolved, so its status is returned at once and no
                // device read is started.
                result.SetAsCompleted(results, null, true);
            }
        }
        else if (!String.IsNullOrEmpty(parameterNode.Value))
        {
            // Return the value held in the configuration.
            var value = new AttributeValueBox(double.Parse(parameterNode.Value), new AttributeReadInfo());
            // A configured constant carries an empty AttributeReadInfo, so there is nothing to
            // subscribe to; the result is completed synchronously.
            results.Add(new AttributeReadResult { AttributeName = attributeName, Status = new Status(null, StatusType.None, true), AttributeValue = value });
            result.SetAsCompleted(results, null, true);
        }
        else
        {
            // Neither a parameter link nor a stored value, so the read reports Unknown rather than
            // a number.
            results.Add(new AttributeReadResult { AttributeName = attributeName, Status = new Status(StatusCodes.CommonStatus.Unknown, StatusType.None, false), AttributeValue = null });
            result.SetAsCompleted(results, null, true);
        }

        return result;
    }

    /// <summary>
    /// Read call back
    /// </summary>
    /// <param name="asyncResult">Async Result</param>
    private void ReadCallback(IAsyncResult asyncResult)
    {
        try
        {
            // AsyncState is the tuple built in BeginReadAttributes, so this cast must keep the
            // same order: node, pending result, moniker.
            var tupleItems = (Tuple<ResourceAxisNode, AsyncResult<IEnumerable<AttributeReadResult>>, AttributeReadInfo>)asyncResult.AsyncState;
            var node = tupleItems.Item1;
            var result = tupleItems.Item2;
            var moniker = tupleItems.Item3;

            // Get the Actual Read Value.
            var attributeValue = new List<AttributeReadResult>();
            var value = ((IConfigurationNode)node).ConfigurationManager.EndGetValue(asyncResult);
            if (value.Status.IsSuccessful)
            {
                // A device value is returned only when its quality is usable and not default; a
                // default quality means the device has not supplied a real value, so it counts as
                // not available.
                if (!value.Value.Quality.IsDefault && value.Value.Quality.IsUsable)
                {
                    // Return the actual value if its quality is usable but not set to default.
                    attributeValue.Add(
                            new AttributeReadResult
                            {
                                AttributeName = this.attributes.First(), 
                                Status = new Status(null, StatusType.None, true), 
                                AttributeValue = new AttributeValueBox(value.Value.Data, moniker)
                            });
                }
                else
                {
                    // Function failed internally so device value is not available.
                    var logEntry = new LogEntry(
                        $"Error reading device variable value: Axis Value attribute {this.ElementName}.  Device: {node.BrowsePath}",
                        AttributeProviderHandler.ReadPath, null, TraceEventType.Error);
                    // The failure is logged with the device path, and the caller gets
                    // InternalError with no value.
                    this.logger.Log(logEntry);

                    // Return Device Value Not Available.
                    attributeValue.Add(new AttributeReadResult
                    {
                        AttributeName = this.attributes.First(),
                        Status = new Status(StatusCodes.InformationModelStatus.InternalError, StatusType.None, false)
                    });
                }
            }
            else
            {
                // A failed device read passes its own status through unchanged.
                attributeValue.Add(new AttributeReadResult { AttributeName = this.attributes.First(), Status = value.Status });
            }

            // Completed with completedSynchronously false because this runs in the device access
            // callback, after BeginReadAttributes has already returned.
            result.SetAsCompleted(attributeValue, null, false);
        }
        catch (Exception exception)
        {
            // Exceptions in the callback are logged and do not escape onto the device access
            // thread; the pending read is completed with InternalError so the caller is released.
            var pending = asyncResult.AsyncState as Tuple<ResourceAxisNode, AsyncResult<IEnumerable<AttributeReadResult>>, AttributeReadInfo>;
            if (pending != null && !pending.Item2.IsCompleted)
            {
                pending.Item2.SetAsCompleted(
                    new List<AttributeReadResult>
                    {
                        new AttributeReadResult
                        {
                            AttributeName = this.attributes.First(),
                            Status = new Status(StatusCodes.InformationModelStatus.InternalError, StatusType.None, false)
                        }
                    },
                    null,
                    false);
            }

            var logEntry = new LogEntry(
                "Unhandled exception in ReadCallback for Resource Axis AttributeProvider",
                AttributeProviderHandler.ReadPath, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", exception);
            this.logger.Log(logEntry);
        }
    }

    /// <summary>
    /// ends the read attributes.
    /// </summary>
    /// <param name="asyncResult">The async result.</param>
    /// <returns>
    /// Attribute Read Results
    /// </returns>
    public IEnumerable<AttributeReadResult> EndReadAttributes(IAsyncResult asyncResult)
    {
        // The cast requires the result returned by BeginReadAttributes of this provider.
        return ((AsyncResult<IEnumerable<AttributeReadResult>>)asyncResult).EndInvoke();
    }

    /// <summary>
    /// Gets the writable attributes.
    /// </summary>
    /// <returns>Attribute Names</returns>
    public IEnumerable<string> GetSubscribableAttributes()
    {
        return this.attributes;
    }

    /// <summary>
    /// Begins the subscribe.
    /// </summary>
    /// <param name="node">The node.</param>
    /// <param name="internalSubscribeSpecifier">The internal subscribe specifier.</param>
    /// <param name="asyncCallback">The async callback.</param>
    /// <param name="asyncState">Optional state object that is passed in when the asynchronous operation completes.</param>
    /// <returns>
    /// IAsyncResult
    /// </returns>
    public IAsyncResult BeginSubscribe(
        INode node, 
        NodeConfiguration internalSubscribeSpecifier, 
        AsyncCallback asyncCallback,
        object asyncState)
    {
        AttributeProviderHandler.VisitAttributeNames(new[] { internalSubscribeSpecifier.GetNodeAttribute() }, node, this.attributes);

        var configurationNode = node as ResourceAxisNode;
        if (configurationNode == null)
        {
            throw new StatusException(new Status(StatusCodes.InformationModelStatus.InternalError, StatusType.None, false), "Resource Axis Attribute provider must be attached to a ResourceAxisNode.");
        }

        var result = new AsyncResult<StatusEntry>(asyncCallback, asyncState);
        // Unlike a read, a subscribe needs the Parameter link; a constant stored as text has
        // nothing to subscribe to.
        var parameterNode = XElement.Parse(configurationNode.AxisXml).Element(this.ElementName).Element("Parameter");
        if (null != parameterNode)
        {
            var moniker = new AttributeReadInfo();
            var translateMonikerResult = ModelXmlExtensions.TranslateMoniker(
                (ConfigurationNode3)configurationNode, 
                parameterNode, 
                ref moniker, 
                internalSubscribeSpecifier.GetCallContext());
            if (translateMonikerResult.Status.IsSuccessful)
            {
                try
                {
                    var reference = translateMonikerResult.Reference;
                    moniker.Add(new IValueSubscription(reference.Identifier));
                    // The handler's async result replaces the one created above, so on success the
                    // caller waits on the handler's completion.
                    result = AttributeProviderHandler.BeginReadAttribute(
                            internalSubscribeSpecifier, 
                            moniker, 
                            ((IConfigurationNode)configurationNode).WorkspaceHandle,
                            ((IConfigurationNode)configurationNode).ConfigurationManager,
                            this.publishHandlerFactory, 
                            asyncCallback, 
                            asyncState);
                }
                catch (Exception exception)
                {
                    var status = new Status(StatusCodes.InformationModelStatus.InternalError, StatusType.None, false);
                    // A StatusException keeps its own status; any other exception is reported as
                    // InternalError.
                    if (exception is StatusException)
                    {
                        status = ((StatusException)exception).Status;
                    }

                    var subscriptionResults = AttributeProviderHandler.CreateReadResult(status);
                    // A fresh result is built so the failure is completed on an instance the
                    // failed call never touched.
                    result = new AsyncResult<StatusEntry>(asyncCallback, asyncState);
                    result.SetAsCompleted(subscriptionResults, null, true);
                    var logEntry = new LogEntry(
                        "Status Exception Subscribing to Resource File Axis Attribute" + this.attributes.First(),
                        new List<string> { "Information Model", "ResourceFiles" },
                        null,
                        TraceEventType.Error);
                    logEntry.ExtendedProperties.Add("Exception", exception);
                    this.logger.Log(logEntry);
                }
            }
            else
            {
                // A moniker that cannot be resolved is returned as the subscribe result instead of
                // being thrown.
                var status = AttributeProviderHandler.CreateReadResult(translateMonikerResult.Status);
                result.SetAsCompleted(status, null, true);
            }
        }
        else
        {
            // Without a Parameter element there is no device value to follow, so the subscribe
            // reports NotFound.
            var value = new Status(StatusCodes.CommonStatus.NotFound, StatusType.None, false);
            var status = AttributeProviderHandler.CreateReadResult(value);
            result.SetAsCompleted(status, null, true);
        }

        return result;
    }

    /// <summary>
    /// Ends the subscribe.
    /// </summary>
    /// <param name="asyncResult">The async result.</param>
    /// <returns>
    /// Async Result
    /// </returns>
    /// <exception cref="StatusException"><c>StatusException</c>.</exception>
    public StatusEntry EndSubscribe(IAsyncResult asyncResult)
    {
        // The cast requires the result returned by BeginSubscribe, including the handler's result
        // when that replaced the local one.
        return ((AsyncResult<StatusEntry>)asyncResult).EndInvoke();
    }

    /// <summary>
    /// Begins the write attributes.
    /// </summary>
    /// <param name="node">The node.</param>
    /// <param name="attributeName">Name of the attribute.</param>
    /// <param name="subscription">The subscription to end.</param>
    /// <param name="context">The context.</param>
    /// <param name="callback">The callback.</param>
    /// <param name="asyncState">The async state.</param>
    /// <returns>
    /// Async Result
    /// </returns>
    public IAsyncResult BeginUnsubscribe(
        INode node, 
        string attributeName, 
        OperationState subscription,
        CallContext context, 
        AsyncCallback callback, 
        object asyncState)
    {
        // The name is checked against SubscribedNames from the base class, which holds the same
        // single attribute name.
        AttributeProviderHandler.CheckAttributeExists(attributeName, node, this.SubscribedNames);
        // A write stores no value. It releases the device subscriptions for the identifiers
        // carried in the request, and the status of that release becomes the write status.
        var status = AttributeProviderHandler.UnsubscribeAll(
            ((IConfigurationNode)(ResourceAxisNode)node).ConfigurationManager,
            subscription.GetResponse().GetSubscriptionIds(),
            context);

        var result = new StatusHolder();
        result.SetStatus(status);

        var asyncResult = new AsyncResult<StatusHolder>(callback, asyncState);
        // The write is always completed synchronously, before the method returns.
        asyncResult.SetAsCompleted(result, null, true);
        return asyncResult;
    }

    /// <summary>
    /// Ends the write attributes.
    /// </summary>
    /// <param name="asyncResult">The async result.</param>
    /// <returns>
    /// Write Result
    /// </returns>
    /// <exception cref="StatusException"><c>StatusException</c>.</exception>
    public StatusHolder EndUnsubscribe(IAsyncResult asyncResult)
    {
        // The cast requires the result returned by BeginUnsubscribe.
        return ((AsyncResult<StatusHolder>)asyncResult).EndInvoke();
    }
}
