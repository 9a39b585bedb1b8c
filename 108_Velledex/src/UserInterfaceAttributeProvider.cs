/*
 * Serves the single "Value" attribute of a configuration reference node as a user-interface
 * description. GenerateMenu has the reference resolver turn the node's configuration reference
 * into an AttributeValueBox, then lets the UI element builder work on the XML inside it. Reads
 * return that box with a Good status in an already completed result, and subscriptions pass the
 * box's read info to AttributeProviderHandler.BeginReadAttribute. Errors while generating the menu
 * become Bad-status results plus a log entry, not exceptions. Unsubscribing releases every
 * subscription ID held in the operation state.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Framework.Core.Subscription;

public class UserInterfaceAttributeProvider : OutboundSubscriptionHandler, IAttributeProvider, ISubscriptionProvider
{
    #region Fields

    /// <summary>
    /// Resolves a node's configuration reference into the boxed XML and read info that both reads
    /// and subscriptions depend on.
    /// </summary>
    private readonly IReferenceResolver ReferenceResolver;
    private readonly IUiElementBuilder UiElementBuilder;
    private readonly IPublishHandlerFactory PublisherFactory;

    #endregion

    #region Construction

    /// <summary>
    /// "Value" is the only subscribed name. The logger goes only to the base class, so this.Logger
    /// in the catch blocks is the inherited member.
    /// </summary>
    public UserInterfaceAttributeProvider(
        IReferenceResolver referenceResolver,
        IUiElementBuilder uiElementBuilder,
        IPublishHandlerFactory publisherFactory,
        ILogger logger,
        ISubscriptionManager subManager) :
        base(logger, subManager, new List<string>() { "Value" })
    {
        this.UiElementBuilder = uiElementBuilder;
        this.ReferenceResolver = referenceResolver;
        this.PublisherFactory = publisherFactory;
    }

    #endregion


    #region IAttributeProvider Members

    /// <see cref="IAttributeProvider.GetReadableAttributes"/>
    public IEnumerable<string> GetReadableAttributes()
    {
        return this.SubscribedNames;
    }

    /// <see cref="ISubscriptionProvider.GetSubscribableAttributes"/>
    public IEnumerable<string> GetSubscribableAttributes()
    {
        return this.SubscribedNames;
    }

    /// <see cref="IAttributeProvider.BeginReadAttributes"/>
    public IAsyncResult BeginReadAttributes(
        InternalReadSpecifier internalReadSpecifier,
        AsyncCallback callback,
        object state)
    {
        List<AttributeReadResult> readResults = new List<AttributeReadResult>();

        // Validates the requested names outside the try, so whatever it throws reaches the caller
        // rather than a Bad result.
        AttributeProviderHandler.VisitAttributeNames(internalReadSpecifier.AttributeNames, internalReadSpecifier.Node, this.GetReadableAttributes());

        // The cast and the context are built before the try, so a node that is not a
        // ConfigNodeAdapter throws to the caller.
        ConfigNodeAdapter container = (ConfigNodeAdapter)internalReadSpecifier.Node;

        NodeContext nodeContext = new NodeContext(container, internalReadSpecifier.CallContext, internalReadSpecifier.Protocol);

        // Each path adds exactly one "Value" result, so callers always get one entry back.
        try
        {
            AttributeValueBox menuElement = this.GenerateMenu(container, nodeContext);

            readResults.Add(
                new AttributeReadResult()
                {
                    AttributeName = "Value",
                    AttributeValue = menuElement,
                    Status = new Status(null, StatusType.Good, true),
                });
        }
        catch (StatusException sex)
        {
            // Keeps sex.Status as the inner status of EmuGenerationError. The generic catch below
            // reports the same code without a cause.
            readResults.Add(
                new AttributeReadResult()
                {
                    AttributeName = "Value",
                    AttributeValue = null,
                    Status = new Status(StatusCodes.InformationModelStatus.EmuGenerationError, StatusType.Bad, sex.Status, false),
                });

            // The exception itself goes only into the log entry's extended properties, because the
            // result carries just a status.
            LogEntry le = new LogEntry("Status Exception generating User Interface Definition.", new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
            le.ExtendedProperties.Add("Exception", sex);
            this.Logger.Log(le);
        }
        catch (Exception ex)
        {
            readResults.Add(
                new AttributeReadResult()
                {
                    AttributeName = "Value",
                    AttributeValue = null,
                    Status = new Status(StatusCodes.InformationModelStatus.EmuGenerationError, StatusType.Bad, false),
                });

            LogEntry le = new LogEntry("Exception generating User Interface Definition.", new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
            le.ExtendedProperties.Add("Exception", ex);
            this.Logger.Log(le);
        }

        // Completed before returning, with all work done on the calling thread.
        AsyncResult<IEnumerable<AttributeReadResult>> asyncResult = new AsyncResult<IEnumerable<AttributeReadResult>>(callback, state);
        asyncResult.SetAsCompleted(readResults, null, true);
        return asyncResult;
    }


    /// <see cref="IAttributeProvider.EndReadAttributes"/>
    public IEnumerable<AttributeReadResult> EndReadAttributes(IAsyncResult asyncResult)
    {
        // Throws InvalidCastException for an IAsyncResult not created by BeginReadAttributes.
        return ((AsyncResult<IEnumerable<AttributeReadResult>>)asyncResult).EndInvoke();
    }

    #endregion

    #region ISubscriptionProvider Members

    /// <see cref="ISubscriptionProvider.BeginSubscribe"/>
    public IAsyncResult BeginSubscribe(
        INode node,
        NodeConfiguration request,
        AsyncCallback callback,
        object state)
    {
        AsyncResult<StatusEntry> asyncResult;

        // Runs outside the try, so an unknown attribute name is not converted into a Bad
        // StatusEntry.
        AttributeProviderHandler.CheckAttributeExists(request.GetNodeAttribute(), node, this.SubscribedNames);

        ConfigNodeAdapter configNode = (ConfigNodeAdapter)node;
        // The same context is used both to resolve the reference and to build the UI element.
        NodeContext nodeContext = new NodeContext(configNode, request.GetCallContext(), request.GetProtocol());

        try
        {
            AttributeValueBox menuElement = this.GenerateMenu(configNode, nodeContext);
            // Only the read info from the generated menu is used here. The handler starts the real
            // read and supplies the returned async result.
            asyncResult = AttributeProviderHandler.BeginReadAttribute(
                request,
                menuElement.ReadInfo,
                ((IConfigurationNode)configNode).WorkspaceHandle,
                ((IConfigurationNode)configNode).ConfigurationManager,
                this.PublisherFactory,
                callback,
                state);
        }
        catch (StatusException sex)
        {
            // Uses the default InformationModelStatus code with type Bad and wraps sex.Status. It
            // is completed at once so that EndSubscribe can return it.
            StatusEntry result = AttributeProviderHandler.CreateReadResult(
                new Status(default(StatusCodes.InformationModelStatus), StatusType.Bad, sex.Status, false));
            asyncResult = new AsyncResult<StatusEntry>(callback, state);
            asyncResult.SetAsCompleted(result, null, true);

            LogEntry le = new LogEntry("Status Exception generating User Interface Definition.", new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
            le.ExtendedProperties.Add("Exception", sex);
            this.Logger.Log(le);
        }
        catch (Exception ex)
        {
            StatusEntry result = AttributeProviderHandler.CreateReadResult(
                new Status(default(StatusCodes.InformationModelStatus), StatusType.Bad, false));
            asyncResult = new AsyncResult<StatusEntry>(callback, state);
            asyncResult.SetAsCompleted(result, null, true);

            LogEntry le = new LogEntry("Exception generating User Interface Definition.", new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
            le.ExtendedProperties.Add("Exception", ex);
            this.Logger.Log(le);
        }

        return asyncResult;
    }

    /// <see cref="ISubscriptionProvider.EndSubscribe"/>
    public StatusEntry EndSubscribe(IAsyncResult asyncResult)
    {
        // Both the handler's result and the locally built failure result are
        // AsyncResult<StatusEntry>, so one cast covers both.
        return ((AsyncResult<StatusEntry>)asyncResult).EndInvoke();
    }

    /// <see cref="ISubscriptionProvider.BeginUnsubscribe"/>
    public IAsyncResult BeginUnsubscribe(INode node, string attributeName, OperationState subscription, CallContext callContext, AsyncCallback callback, object state)
    {
        AttributeProviderHandler.CheckAttributeExists(attributeName, node, this.SubscribedNames);

        ConfigNodeAdapter configNode = (ConfigNodeAdapter)node;
        // No value is set. It unsubscribes every ID carried in the subscription.
        Status status = AttributeProviderHandler.UnsubscribeAll(((IConfigurationNode)configNode).ConfigurationManager, subscription.GetResponse().GetSubscriptionIds(), callContext);

        // No reference is resolved on unsubscribe. The status from UnsubscribeAll is wrapped and
        // returned through an already completed result.
        StatusHolder unsubscribeResult = new StatusHolder();
        unsubscribeResult.SetStatus(status);

        AsyncResult<StatusHolder> asyncResult = new AsyncResult<StatusHolder>(callback, state);
        asyncResult.SetAsCompleted(unsubscribeResult, null, true);
        return asyncResult;
    }

    /// <see cref="ISubscriptionProvider.EndUnsubscribe"/>
    public StatusHolder EndUnsubscribe(IAsyncResult asyncResult)
    {
        return ((AsyncResult<StatusHolder>)asyncResult).EndInvoke();
    }

    #endregion

    #region Internal Methods

    /// <summary>
    /// The container must also implement IConfigurationReferenceNode, or the cast throws. Both
    /// callers call this inside their try, so that becomes a Bad result.
    /// </summary>
    private AttributeValueBox GenerateMenu(ConfigNodeAdapter container, NodeContext nodeContext)
    {
        AttributeValueBox menuElement = this.ReferenceResolver.ResolveReference(((IConfigurationReferenceNode)container).ConfigurationReference, nodeContext);

        // The builder works on the XML inside the resolved box for the container itself, so its
        // changes appear in the returned menuElement.
        this.UiElementBuilder.BuildUiElement(container, (XElement)menuElement.Value, nodeContext.CallContext);

        return menuElement;
    }

    #endregion
}
