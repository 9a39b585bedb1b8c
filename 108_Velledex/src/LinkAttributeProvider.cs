/*
 * Produces a single link attribute for configuration nodes, both as a one-time read and as a
 * subscription. Both paths pass a fresh root and an empty AttributeReadInfo to the element writer,
 * which fills the read info through a ref parameter. A read wraps the tree and read info into one
 * value and gives the tree to the UI element builder. A subscription passes the read info to
 * AttributeProviderHandler to start the underlying read. Errors during the build are logged and
 * turned into failure statuses, and each Begin method returns an async result that is already
 * completed.
 */
using System.Xml.Linq;
using Velledex.CCS.Common.Logging.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Core.Subscription;
using Velledex.CCS.InformationModel.Data;

/// <summary>
/// SubscribedNames comes from the base class, which is given a list holding only "Value".
/// </summary>
public class LinkAttributeProvider : OutboundSubscriptionHandler, IAttributeProvider, ISubscriptionProvider
{
	private readonly IElementWriter _elementWriter;
	private readonly ILogger _logger;
	private readonly IUiElementBuilder _uiElementBuilder;
	private readonly IPublishHandlerFactory _publishHandlerFactory;

	public LinkAttributeProvider(IElementWriter elementWriter, IPublishHandlerFactory publishHandlerFactory,
						IUiElementBuilder uiElementBuilder, ISubscriptionManager subscriptionManager, ILogger logger)
		: base(logger, subscriptionManager, new List<string> { "Value" })
	{
		_elementWriter = elementWriter;
		_logger = logger;
		_uiElementBuilder = uiElementBuilder;
		_publishHandlerFactory = publishHandlerFactory;
	}

	/// <summary>
	/// Reads and subscriptions share one name set, so an attribute is readable exactly when it is
	/// subscribable.
	/// </summary>
	public IEnumerable<string> GetReadableAttributes()
	{
		return SubscribedNames;
	}

	public IEnumerable<string> GetSubscribableAttributes()
	{
		return SubscribedNames;
	}

	/// <summary>
	/// Yields exactly one result, named "Value", once the requested names pass VisitAttributeNames.
	/// Failures in the build are reported in that result's status rather than thrown.
	/// </summary>
	public IAsyncResult BeginReadAttributes(InternalReadSpecifier internalReadSpecifier, AsyncCallback callback, object state)
	{
		var attributeReadResults = new List<AttributeReadResult>();

		var linkResult = new AttributeReadResult { AttributeName = "Value" };

		// Runs before the try block, so any exception it raises reaches the caller instead of
		// becoming a ReadFailure status.
		AttributeProviderHandler.VisitAttributeNames(internalReadSpecifier.AttributeNames, internalReadSpecifier.Node, SubscribedNames);

		try
		{
			var blockDefinitionContext = new AttributeReadInfo();

			var links = UidLayoutFactory.CreateRoot();
			// The same root is passed as both the first and second argument. The node must be both
			// IConfigurationReferenceNode and ConfigNodeAdapter; a failed cast lands in the
			// general catch as ReadFailure.
			this._elementWriter.WriteElement(links, links,
														((IConfigurationReferenceNode)internalReadSpecifier.Node).ConfigurationReference, 
														new NodeContext((ConfigNodeAdapter)internalReadSpecifier.Node, internalReadSpecifier.CallContext, internalReadSpecifier.Protocol),
														ref blockDefinitionContext);

			var linkDefinition = new AttributeValueBox(links, blockDefinitionContext);

			// The box's Value is cast to XElement, so if it holds anything else the cast throws
			// and the read ends as ReadFailure.
			this._uiElementBuilder.BuildUiElement(internalReadSpecifier.Node, (XElement)linkDefinition.Value, internalReadSpecifier.CallContext);

			linkResult.AttributeValue = linkDefinition;
			linkResult.Status = new Status(null, StatusType.Normal, true);
		}
		catch (StatusException ex)
		{
			linkResult.AttributeValue = null;
			// The StatusException's own status is nested inside the ReadFailure status; the
			// general catch below has no inner status to keep.
			linkResult.Status = new Status(StatusCodes.InformationModelStatus.ReadFailure, StatusType.Normal, ex.Status, false);

			var logEntry = new LogEntry("Status exception occurred while reading link attribute.", 
				new List<string>() { "General", "Information Model" }, 
				null, TraceEventType.Error);

			logEntry.ExtendedProperties.Add("Exception", ex);
			_logger.Log(logEntry);
		}
		catch (Exception ex)
		{
			linkResult.AttributeValue = null;
			linkResult.Status = new Status(StatusCodes.InformationModelStatus.ReadFailure, StatusType.Normal, false);

			var logEntry = new LogEntry("Exception occurred while reading link attribute.", 
				new List<string>() { "General", "Information Model" }, 
				null, TraceEventType.Error);
			logEntry.ExtendedProperties.Add("Exception", ex);
			_logger.Log(logEntry);
		}

		attributeReadResults.Add(linkResult);

		var asyncResult = new AsyncResult<IEnumerable<AttributeReadResult>>(callback, state);
		asyncResult.SetAsCompleted(attributeReadResults, null, true);

		return asyncResult;
	}

	/// <summary>
	/// Casts to the exact type created in BeginReadAttributes; an IAsyncResult from another Begin
	/// method fails this cast.
	/// </summary>
	public IEnumerable<AttributeReadResult> EndReadAttributes(IAsyncResult asyncResult)
	{
		return ((AsyncResult<IEnumerable<AttributeReadResult>>)asyncResult).EndInvoke();
	}

	/// <summary>
	/// The attribute check and the cast to ConfigNodeAdapter sit outside the try, so their
	/// exceptions reach the caller. Only the build and the start of the read become a
	/// BadNodeInformationModel result.
	/// </summary>
	public IAsyncResult BeginSubscribe(INode node, NodeConfiguration specifier, AsyncCallback callback, object state)
	{
		AsyncResult<StatusEntry> asyncResult;

		AttributeProviderHandler.CheckAttributeExists(specifier.GetNodeAttribute(), node, SubscribedNames);

		var configNode = (ConfigNodeAdapter)node;
		var blockDefinitionContext = new AttributeReadInfo();

		try
		{
			IConfigurationReferenceNode cfgRefNode = configNode;

			var links = UidLayoutFactory.CreateRoot();
			this._elementWriter.WriteElement(links, links,
														cfgRefNode.ConfigurationReference, new NodeContext(configNode, specifier.GetCallContext(), specifier.GetProtocol()),
														ref blockDefinitionContext);

			// On success the async result comes from AttributeProviderHandler, built from the read
			// info the writer just filled plus the node's workspace handle and configuration
			// manager.
			asyncResult = AttributeProviderHandler.BeginReadAttribute(specifier, blockDefinitionContext,
				((IConfigurationNode)configNode).WorkspaceHandle, ((IConfigurationNode)configNode).ConfigurationManager,
				_publishHandlerFactory, callback, state);
		}
		catch (StatusException sEx)
		{
			var result = AttributeProviderHandler.CreateReadResult(new Status(StatusCodes.InformationModelStatus.BadNodeInformationModel, StatusType.Normal, sEx.Status, false));

			asyncResult = new AsyncResult<StatusEntry>(callback, state);
			asyncResult.SetAsCompleted(result, null, true);

			var logEntry = new LogEntry("Status Exception generating User Interface Definition.",
				new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);

			logEntry.ExtendedProperties.Add("Exception", sEx);
			Logger.Log(logEntry);
		}
		catch (Exception ex)
		{
			var result = AttributeProviderHandler.CreateReadResult(new Status(StatusCodes.InformationModelStatus.BadNodeInformationModel, StatusType.Normal, false));

			asyncResult = new AsyncResult<StatusEntry>(callback, state);
			asyncResult.SetAsCompleted(result, null, true);

			var logEntry = new LogEntry("Exception generating User Interface Definition.",
				new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
			logEntry.ExtendedProperties.Add("Exception", ex);
			Logger.Log(logEntry);
		}

		return asyncResult;
	}

	public StatusEntry EndSubscribe(IAsyncResult result)
	{
		return ((AsyncResult<StatusEntry>)result).EndInvoke();
	}

	/// <summary>
	/// Every subscription id stored in the response at subscribe time is released through the
	/// node's configuration manager, and the one combined status is returned.
	/// </summary>
	public IAsyncResult BeginUnsubscribe(INode node, string attributeName, OperationState subscription, CallContext callContext,
										AsyncCallback callback, object state)
	{
		AttributeProviderHandler.CheckAttributeExists(attributeName, node, SubscribedNames);
		var status = AttributeProviderHandler.UnsubscribeAll(((IConfigurationNode)(ConfigNodeAdapter)node).ConfigurationManager,
			subscription.GetResponse().GetSubscriptionIds(), callContext);
		var results = new StatusHolder();
		results.SetStatus(status);

		var asyncResult = new AsyncResult<StatusHolder>(callback, state);
		asyncResult.SetAsCompleted(results, null, true);

		return asyncResult;
	}

	public StatusHolder EndUnsubscribe(IAsyncResult result)
	{
		return ((AsyncResult<StatusHolder>)result).EndInvoke();
	}
}
