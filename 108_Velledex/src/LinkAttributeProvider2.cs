/*
 * Serves the single "Value" attribute of a link node by building an XML user-interface description
 * for the configuration that the node's UidNode references. Reads and subscriptions both go
 * through GenerateMenu. It has the Dialog menu style writer fill a "UidRequest" element under a
 * fresh layout root, flattens the root's first child element into the root, and passes the result
 * to the UI element builder. Reads complete at once with one "Value" result, and subscriptions
 * pass the read info gathered while building the menu to
 * AttributeProviderHandler.BeginReadAttribute. Errors while building the menu become a Bad status
 * in an already completed result and are logged, not thrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Framework.Core.Subscription;

/// <summary>
/// Class that implements generating the UID when the link node is read.
/// </summary>
public class LinkAttributeProvider2 : OutboundSubscriptionHandler, IAttributeProvider, ISubscriptionProvider
{
    #region Fields

    /// <summary>
    /// Hides the inherited Logger and receives the same logger instance that the constructor hands
    /// to the base class. Reads log through this field, while BeginSubscribe logs through
    /// base.Logger.
    /// </summary>
    private readonly ILogger Logger;
    private readonly IUiElementBuilder UiElementBuilder;
    private readonly IPublishHandlerFactory PublisherFactory;
    /// <summary>
    /// Supplies the Dialog-style writer that fills in the menu XML in GenerateMenu.
    /// </summary>
    private readonly IMenuStyleWriterFactory menuStyleWriterFactory;

    #endregion

    #region Construction

    /// <summary>
    /// Registers "Value" as the only subscribed name with the base handler. The readable and
    /// subscribable lists both return that same collection, so reads and subscriptions accept
    /// exactly one attribute.
    /// </summary>
    public LinkAttributeProvider2(IMenuStyleWriterFactory provider,
        IPublishHandlerFactory publisherFactory,
        IUiElementBuilder uiElementBuilder,
        ISubscriptionManager subManager,
        ILogger logger) :
        base(logger, subManager, new List<string>() { "Value" })
    {
        this.Logger = logger;
        this.UiElementBuilder = uiElementBuilder;
        this.PublisherFactory = publisherFactory;
        this.menuStyleWriterFactory = provider;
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

        // Checks the requested names against the readable set before any menu work. It sits
        // outside the try, so anything it throws goes to the caller and is not turned into a Bad
        // result.
        AttributeProviderHandler.VisitAttributeNames(internalReadSpecifier.AttributeNames, internalReadSpecifier.Node, this.GetReadableAttributes());

        // Exactly one result named "Value" is added on every path, whichever names were requested.
        try
        {
            // generate the menu
            AttributeValueBox menuElement = this.GenerateMenu(
                new NodeContext((ConfigNodeAdapter)internalReadSpecifier.Node, internalReadSpecifier.CallContext, internalReadSpecifier.Protocol));

            readResults.Add(
                new AttributeReadResult()
                {
                    AttributeName = "Value",
                    AttributeValue = menuElement,
                    Status = new Status(),
                });
        }
        catch (StatusException sex)
        {
            // Wraps sex.Status as the inner status of EmuGenerationError, so the caller can see
            // the original cause. The generic catch below has no inner status to pass on.
            readResults.Add(
                new AttributeReadResult()
                {
                    AttributeName = "Value",
                    AttributeValue = null,
                    Status = new Status(StatusCodes.InformationModelStatus.EmuGenerationError, StatusType.Bad, sex.Status, false),
                });

            // The read result already reports the failure, so the exception object is kept only in
            // the log entry's extended properties.
            LogEntry le = new LogEntry("Status exception occurred while reading link attribute.", new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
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

            LogEntry le = new LogEntry("Exception occurred while reading link attribute.", new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
            le.ExtendedProperties.Add("Exception", ex);
            this.Logger.Log(le);
        }

        // All work is done on the calling thread, and the returned object is already completed
        // with the results list.
        AsyncResult<IEnumerable<AttributeReadResult>> asyncResult = new AsyncResult<IEnumerable<AttributeReadResult>>(callback, state);
        asyncResult.SetAsCompleted(readResults, null, true);
        return asyncResult;
    }


    /// <see cref="IAttributeProvider.EndReadAttributes"/>
    public IEnumerable<AttributeReadResult> EndReadAttributes(IAsyncResult asyncResult)
    {
        // The cast throws InvalidCastException for any IAsyncResult that BeginReadAttributes did
        // not create.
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

        // Checked outside the try, so an unknown attribute name is not turned into a Bad status
        // here.
        AttributeProviderHandler.CheckAttributeExists(request.GetNodeAttribute(), node, this.SubscribedNames);

        // Unlike the read path, this cast is outside the try, so a node that is not a
        // ConfigNodeAdapter throws to the caller.
        ConfigNodeAdapter configNode = (ConfigNodeAdapter)node;

        try
        {
            // generate the menu
            AttributeValueBox menuElement = this.GenerateMenu(new NodeContext(configNode, request.GetCallContext(), request.GetProtocol()));
            // The menu is generated only to collect its read info. The async result comes from the
            // handler, which performs the actual attribute read for the subscription.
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
            // Failure results carry the default InformationModelStatus code with type Bad and the
            // inner sex.Status. They are completed immediately so that EndSubscribe still returns
            // a StatusEntry.
            StatusEntry result = AttributeProviderHandler.CreateReadResult(
                new Status(default(StatusCodes.InformationModelStatus), StatusType.Bad, sex.Status, false));
            asyncResult = new AsyncResult<StatusEntry>(callback, state);
            asyncResult.SetAsCompleted(result, null, true);

            LogEntry le = new LogEntry("Status Exception generating User Interface Definition.", new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
            le.ExtendedProperties.Add("Exception", sex);
            base.Logger.Log(le);
        }
        catch (Exception ex)
        {
            StatusEntry result = AttributeProviderHandler.CreateReadResult(
                new Status(default(StatusCodes.InformationModelStatus), StatusType.Bad, false));
            asyncResult = new AsyncResult<StatusEntry>(callback, state);
            asyncResult.SetAsCompleted(result, null, true);

            LogEntry le = new LogEntry("Exception generating User Interface Definition.", new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
            le.ExtendedProperties.Add("Exception", ex);
            base.Logger.Log(le);
        }

        return asyncResult;
    }

    /// <see cref="ISubscriptionProvider.EndSubscribe"/>
    public StatusEntry EndSubscribe(IAsyncResult asyncResult)
    {
        // Works with the handler's result and the locally created failure result alike, because
        // both are AsyncResult<StatusEntry>.
        return ((AsyncResult<StatusEntry>)asyncResult).EndInvoke();
    }

    /// <see cref="ISubscriptionProvider.BeginUnsubscribe"/>
    public IAsyncResult BeginUnsubscribe(INode node, string attributeName, OperationState subscription, CallContext callContext, AsyncCallback callback, object state)
    {
        AttributeProviderHandler.CheckAttributeExists(attributeName, node, this.SubscribedNames);

        ConfigNodeAdapter configNode = (ConfigNodeAdapter)node;
        // No value is set. It unsubscribes every ID carried in the subscription.
        Status status = AttributeProviderHandler.UnsubscribeAll(((IConfigurationNode)configNode).ConfigurationManager, subscription.GetResponse().GetSubscriptionIds(), callContext);

        // Unsubscribing generates no menu. The status from UnsubscribeAll is wrapped in a
        // StatusHolder and returned through an already completed result.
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
    /// Builds the menu from the context's UidNode, not from the node that was read. The read info
    /// filled in by the writer travels out in the returned box.
    /// </summary>
    private AttributeValueBox GenerateMenu(NodeContext nodeContext)
    {
        AttributeReadInfo info = new AttributeReadInfo();
        IConfigurationReferenceNode configRefNode = nodeContext.UidNode;
        XElement root = UidLayoutFactory.CreateRoot();
        XElement parent = new XElement("UidRequest");
        root.Add(parent);

        // The writer is cast to IUiElementUpdater. A writer without that interface throws
        // InvalidCastException, which both callers catch and report as a Bad result.
        IUiElementUpdater menuChoice = (IUiElementUpdater)this.menuStyleWriterFactory.GetMenuStyleWriter(ImsMenuStyle.Dialog);
        // info is passed by ref so the writer can fill or replace it. Whatever is left here
        // becomes the box's ReadInfo, which BeginSubscribe uses.
        menuChoice.UpdateUiElement(
            root,
            parent,
            configRefNode.ConfigurationReference,
            new NodeContext((ConfigNodeAdapter)configRefNode, nodeContext.CallContext, nodeContext.Protocol),
            ref info);

        // Flattens one level. The children of the root's first child element are added to the root
        // as copies, since they still have a parent, and then the original element is removed. For
        // example, root [A[x,y], B] becomes root [B, x, y].
        XElement menuAbstract = root.Elements().First();
        root.Add(menuAbstract.Elements());
        menuAbstract.Remove();

        AttributeValueBox menuElement = new AttributeValueBox(root, info);

        // The builder gets the box's Value cast back to XElement, the root assembled above.
        // Changes it makes therefore appear in the value that is returned.
        this.UiElementBuilder.BuildUiElement(nodeContext.UidNode, (XElement)menuElement.Value, nodeContext.CallContext);

        return menuElement;
    }

    #endregion
}
