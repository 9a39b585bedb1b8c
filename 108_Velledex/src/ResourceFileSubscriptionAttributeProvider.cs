using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Framework.Core.Subscription;

  /// <summary>
  /// Information Model attribute provider of resource file contents with subscription support
  /// </summary>
  /// <seealso cref="IAttributeProvider" />
  public class ResourceFileSubscriptionAttributeProvider : OutboundSubscriptionHandler, IAttributeProvider, ISubscriptionProvider
  {
    /// <summary>
    /// The UI element builder
    /// </summary>
    private readonly IUiElementBuilder _uiElementBuilder;

    /// <summary>
    /// The state writer lookup
    /// </summary>
    private readonly IStateWriterLookup _stateWriterLookup;

    /// <summary>
    /// Passed to BeginReadAttribute so that subscriptions can publish value changes.
    /// </summary>
    private readonly IPublishHandlerFactory _publishHandlerFactory;

    /// <summary>
    /// The readable attributes
    /// </summary>
    private readonly List<string> _readableAttributes = new List<string>()
                                                          {
                                                             "Value"
                                                          };

    /// <summary>
    /// Initializes a new instance of the <see cref="ResourceFileSubscriptionAttributeProvider"/> class.
    /// </summary>
    /// <param name="uiElementBuilder">The UI element builder.</param>
    /// <param name="stateWriterLookup">The state writer lookup.</param>
    /// <param name="subManager">The sub manager.</param>
    /// <param name="publishHandlerFactory">The publish handler factory.</param>
    /// <param name="logger">The logger.</param>
    public ResourceFileSubscriptionAttributeProvider(IUiElementBuilder uiElementBuilder, IStateWriterLookup stateWriterLookup, ISubscriptionManager subManager, IPublishHandlerFactory publishHandlerFactory, ILogger logger): 
                                        base(logger, subManager, new List<string>(){"Value"})
    {
      _uiElementBuilder = uiElementBuilder;
      _stateWriterLookup = stateWriterLookup;
      _publishHandlerFactory = publishHandlerFactory;
    }

    /// <summary>
    /// Gets the attributes that can be read by <see cref="!:System.IO.BeginRead" />.
    /// </summary>
    /// <returns>Readable attributes</returns>
    public IEnumerable<string> GetReadableAttributes()
    {
      return _readableAttributes;
    }

    /// <summary>
    /// Begin reading attributes.
    /// </summary>
    /// <param name="internalReadSpecifier">The specifier.</param>
    /// <param name="callback">The call back.</param>
    /// <param name="state">The state.</param>
    public IAsyncResult BeginReadAttributes(InternalReadSpecifier internalReadSpecifier, AsyncCallback callback, object state)
    {
      var retVal = new AsyncResult<IEnumerable<AttributeReadResult>>(callback, state);
      // Single() throws InvalidOperationException unless exactly one attribute name is requested,
      // so a batched read of zero or several names fails outright.
      AttributeProviderHandler.CheckAttributeExists(internalReadSpecifier.AttributeNames.Single(), internalReadSpecifier.Node, _readableAttributes);
      // Any exception from parsing or transforming the XML propagates out of BeginReadAttributes;
      // only BeginSubscribe turns such failures into a status.
      var resourceFileContents = PopulateResourceFile((ResourceFileNode)internalReadSpecifier.Node, internalReadSpecifier.CallContext);

      var readData = new List<AttributeReadResult>();
      // The result name is always "Value", the only readable attribute, whatever name was
      // requested.
      readData.Add(new AttributeReadResult { AttributeName = _readableAttributes.First(), Status = new Status(null, StatusType.None, true), AttributeValue = resourceFileContents});
      retVal.SetAsCompleted(readData, null, true);
      return retVal;
    }

    /// <summary>
    /// End reading attributes.
    /// </summary>
    /// <param name="asyncResult">The async result.</param>
    public IEnumerable<AttributeReadResult> EndReadAttributes(IAsyncResult asyncResult)
    {
      return ((AsyncResult<IEnumerable<AttributeReadResult>>)asyncResult).EndInvoke();
    }

    /// <summary>
    /// Gets the attributes of this instance that are writable.
    /// </summary>
    /// <returns>
    /// List of attribute Names
    /// </returns>
    public IEnumerable<string> GetSubscribableAttributes()
    {
      // Writable attributes are the readable list, but BeginUnsubscribe checks against SubscribedNames
      // instead.
      return _readableAttributes;
    }

    /// <summary>
    /// Begins the subscription to the resource file value.
    /// </summary>
    /// <param name="node">The node.</param>
    /// <param name="request">The subscribe request.</param>
    /// <param name="callback">The call back.</param>
    /// <param name="state">The state.</param>
    public IAsyncResult BeginSubscribe(INode node, NodeConfiguration request, AsyncCallback callback, object state)
    {
      AsyncResult<StatusEntry> retVal;
      // Only names registered with the subscription base class are accepted here.
      AttributeProviderHandler.CheckAttributeExists(request.GetNodeAttribute(), node, SubscribedNames);
      var resourceFileNode = (ResourceFileNode)node;

      try
      {
        var resourceFileContents = PopulateResourceFile(resourceFileNode, request.GetCallContext());
        // The read info collected while transforming the XML determines which underlying values
        // the subscription follows.
        retVal = AttributeProviderHandler.BeginReadAttribute(request, resourceFileContents.ReadInfo, ((IConfigurationNode)resourceFileNode).WorkspaceHandle, ((IConfigurationNode)resourceFileNode).ConfigurationManager, _publishHandlerFactory, callback, state);
      }
      catch (Exception ex)
      {
        // Non-status exceptions are reported as a generic Failure, while a StatusException keeps
        // its own status.
        Status status = new Status(InformationModelStatus.Failure);
        StatusException statusException = ex as StatusException;
        if (statusException != null)
        {
          status = statusException.Status;
        }
        StatusEntry subscribeResult = AttributeProviderHandler.CreateReadResult(status);
        retVal = new AsyncResult<StatusEntry>(callback, state);
        // Failures complete the operation synchronously with an error result instead of throwing,
        // so callers always get an IAsyncResult back.
        retVal.SetAsCompleted(subscribeResult, null, true);
        LogEntry logEntry = new LogEntry("Status Exception Subscribing to Resource File SubUid value.", new List<string>() {"Information Model", "ResourceFiles"}, null, TraceEventType.Error);
        logEntry.ExtendedProperties.Add("Exception", ex);
        Logger.Log(logEntry);
      }

      return retVal;
    }

    /// <summary>
    /// Ends the subscription.
    /// </summary>
    /// <param name="asyncResult">The result.</param>
    /// <returns>The subscribe result.</returns>
    public StatusEntry EndSubscribe(IAsyncResult asyncResult)
    {
      return ((AsyncResult<StatusEntry>)asyncResult).EndInvoke();
    }

    /// <summary>
    /// Begins the write, which ends the subscriptions named by the request.
    /// </summary>
    /// <param name="node">The node.</param>
    /// <param name="attributeName">The attribute name.</param>
    /// <param name="request">The write request.</param>
    /// <param name="callContext">The call context.</param>
    /// <param name="callback">The call back.</param>
    /// <param name="state">The state.</param>
    public IAsyncResult BeginUnsubscribe(INode node, string attributeName, OperationState request, CallContext callContext, AsyncCallback callback, object state)
    {
      AttributeProviderHandler.CheckAttributeExists(attributeName, node, SubscribedNames);
      // The write carries no value. Its payload items name the subscriptions to end through the
      // node's configuration manager, and the resulting status becomes the write result.
      Status status = AttributeProviderHandler.UnsubscribeAll(((IConfigurationNode)(ResourceFileNode)node).ConfigurationManager, request.GetResponse().GetSubscriptionIds(), callContext);
      StatusHolder unsubscribeResult = new StatusHolder();
      unsubscribeResult.SetStatus(status);
      AsyncResult<StatusHolder> retVal = new AsyncResult<StatusHolder>(callback, state);
      retVal.SetAsCompleted(unsubscribeResult, null, true);
      return retVal;
    }

    /// <summary>
    /// Ends the write.
    /// </summary>
    /// <param name="asyncResult">The result.</param>
    /// <returns>
    /// The write result.
    /// </returns>
    public StatusHolder EndUnsubscribe(IAsyncResult asyncResult)
    {
        return ((AsyncResult<StatusHolder>)asyncResult).EndInvoke();
    }

    /// <summary>
    /// Builds the UI layout value of a resource file.
    /// </summary>
    /// <param name="resourceFileNode">the resource file node.</param>
    /// <param name="callContext">The call context.</param>
    /// <returns>The layout and its read information</returns>
    private AttributeValueBox PopulateResourceFile(ResourceFileNode resourceFileNode, CallContext callContext)
    {
      // XElement.Parse throws XmlException for malformed or empty XML, and ArgumentNullException
      // for null.
      XElement resourceElement = XElement.Parse(resourceFileNode.ResourceXml);
      // The state writer is looked up by the root element's local name, so namespaces are ignored.
      // The cast requires that writer to be an IXmlTransformer.
      IXmlTransformer transformer = (IXmlTransformer)_stateWriterLookup.GetStateWriter(resourceElement.Name.LocalName);
      AttributeReadInfo readInfo = new AttributeReadInfo();
      // The transformer fills readInfo through the ref parameter; that value is what
      // BeginSubscribe needs.
      XElement uiElement = transformer.Transform(new ParameterContext(resourceElement, (ConfigurationNode3)resourceFileNode, callContext), ref readInfo);
      // The element is built before it is wrapped, so the builder sees it still unparented.
      _uiElementBuilder.BuildUiElement(resourceFileNode, uiElement, callContext);
      XElement root = UidLayoutFactory.CreateRoot();
      // The root is created fresh on every call, so each read or subscribe yields an independent
      // layout tree.
      root.Add(uiElement);
      return new AttributeValueBox(root, readInfo);
    }
  }
