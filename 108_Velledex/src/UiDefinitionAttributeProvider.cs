using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Linq;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Framework.Core.Subscription;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Fdi.Interfaces;

/// <summary>
/// Handles reading, subscribing and writing of the user interface definition attribute.
/// </summary>
public class UiDefinitionAttributeProvider : OutboundSubscriptionHandler, IAttributeProvider, ISubscriptionProvider
{

	#region Variable declarations 

	/// <summary>
	/// Builds the final user interface element after the element writer has filled in the root.
	/// </summary>
	private readonly IUiElementBuilder uiElementBuilder;
	private readonly IPublishHandlerFactory publishHandlerFactory;
	private readonly IElementWriterProvider elementWriterProvider;

	#endregion

	#region Ctor

	/// <summary>
	/// "Value" is the only attribute this provider serves, and it is used for reading, writing and
	/// subscribing alike.
	/// </summary>
	public UiDefinitionAttributeProvider(
		IElementWriterProvider elementWriterProvider,
		IUiElementBuilder uiElementBuilder,
		IPublishHandlerFactory publishHandlerFactory,
		ILogger logger,
		ISubscriptionManager subscriptionManager)
		: base(logger, subscriptionManager, new List<String> {"Value"})
	{
		this.uiElementBuilder = uiElementBuilder;
		this.publishHandlerFactory = publishHandlerFactory;
		this.elementWriterProvider = elementWriterProvider;
	}

	#endregion

	#region Methods

	/// <summary>
	/// Gets a list of the configuration attributes that can be read by this handler.
	/// </summary>
	/// <returns>A list of attribute names.</returns>
	public IEnumerable<string> GetReadableAttributes()
	{
		return SubscribedNames;
	}

	/// <summary>
	/// Gets a list of the configuration attributes that can be written by this handler.
	/// </summary>
	/// <returns>A list of attribute names.</returns>
	public IEnumerable<string> GetSubscribableAttributes()
	{
		return SubscribedNames;
	}

	/// <summary>
	/// Initiates the async read of the user interface definition of the node.
	/// </summary>
	/// <param name="internalReadSpecifier">The read specifier, containing all the items to be read.</param>
	/// <param name="callback">Callback to call when the operation completes asynchronously.</param>
	/// <param name="state">The object state.</param>
	/// <returns>The IAsyncResult, contains the read attribute value results.</returns>
	public IAsyncResult BeginReadAttributes(InternalReadSpecifier internalReadSpecifier, AsyncCallback callback, object state)
	{
		var results = new List<AttributeReadResult>();

		// Requested names are checked against SubscribedNames before any work is done, so an
		// unknown name fails before the definition is built.
		AttributeProviderHandler.VisitAttributeNames(internalReadSpecifier.AttributeNames, internalReadSpecifier.Node, SubscribedNames);

		// Only one "Value" result is ever produced, however many names were requested.
		var uidNode = (IUidSourceNode)internalReadSpecifier.Node;
		var nodeContext = new NodeContext((ConfigNodeAdapter)uidNode, internalReadSpecifier.CallContext, internalReadSpecifier.Protocol);

		AttributeReadResult attributeReadResult;
		// Failures while building the definition are turned into a result carrying
		// FailedToSerializeValue and a null value, so the read itself still completes.
		try
		{
			var valueBox = CreateUiDefinition(uidNode, nodeContext);
			attributeReadResult = new AttributeReadResult
			{
				AttributeName = "Value",
				AttributeValue = valueBox,
				Status = new Status(null, StatusType.Good, true)
			};
		}
		catch (StatusException statusException)
		{
			// The inner status from the exception is kept as the cause so the caller can see why
			// serialization failed.
			attributeReadResult = new AttributeReadResult
			{
				AttributeName = "Value",
				AttributeValue = null,
				Status = new Status(
					StatusCodes.InformationModelStatus.FailedToSerializeValue,
					StatusType.Good,
					statusException.Status,
					isSuccessful: false)
			};

			LogError("Status Exception generating User Interface Definition.", statusException);
		}
		catch (Exception exception)
		{
			// Unlike the StatusException branch, no inner status is available here; the detail
			// survives only in the log.
			attributeReadResult = new AttributeReadResult
			{
				AttributeName = "Value",
				AttributeValue = null,
				Status = new Status(
					StatusCodes.InformationModelStatus.FailedToSerializeValue,
					StatusType.Good,
					isSuccessful: false)
			};

			LogError("Exception generating User Interface Definition.", exception);
		}

		results.Add(attributeReadResult);

		var asyncResult = new AsyncResult<IEnumerable<AttributeReadResult>>(callback, state);
		asyncResult.SetAsCompleted(results, null, true);
		return asyncResult;
	}
	
	/// <summary>
	/// Handles the async completion of the attribute read method.
	/// </summary>
	/// <param name="asyncResult">The result of the operation.</param>
	/// <returns>An array of Attribute READ results, these results contain the Attribute names, values and results (status).</returns>
	/// <exception cref="StatusException">Thrown if an error occurs while handling the attribute processing.</exception>
	public IEnumerable<AttributeReadResult> EndReadAttributes(IAsyncResult asyncResult)
	{
		return ((AsyncResult<IEnumerable<AttributeReadResult>>)asyncResult).EndInvoke();
	}

	/// <summary>
	/// Initiates the async read of the user interface definition for a subscription.
	/// </summary>
	/// <param name="node">The node to read.</param>
	/// <param name="subscribeRequest">The request, containing all the items to be read.</param>
	/// <param name="callback">Callback to call when the operation completes asynchronously.</param>
	/// <param name="state">The object state.</param>
	/// <returns>The IAsyncResult, contains the result of the read.</returns>
	public IAsyncResult BeginSubscribe(INode node, NodeConfiguration subscribeRequest, AsyncCallback callback, object state)
	{
		// Mirrors BeginReadAttributes, but hands the read info to the shared handler so the
		// subscription can track what was read.
		AttributeProviderHandler.CheckAttributeExists(subscribeRequest.GetNodeAttribute(), node, SubscribedNames);

		var uidNode = (IUidSourceNode)node;
		var nodeContext = new NodeContext((ConfigNodeAdapter)uidNode, subscribeRequest.GetCallContext(), subscribeRequest.GetProtocol());

		AsyncResult<StatusEntry> asyncResult;
		try
		{
			var valueBox = CreateUiDefinition(uidNode, nodeContext);
			// Both casts throw if the node is not also an IConfigurationNode.
			asyncResult = AttributeProviderHandler.BeginReadAttribute(
				subscribeRequest,
				valueBox.ReadInfo,
				((IConfigurationNode)uidNode).WorkspaceHandle,
				((IConfigurationNode)uidNode).ConfigurationManager,
				publishHandlerFactory,
				callback,
				state);
		}
		catch (StatusException statusException)
		{
			// No specific status code is set here, unlike the plain read path; the cause is
			// carried only as the inner status.
			var readResult = AttributeProviderHandler.CreateReadResult(new Status(
				default(StatusCodes.InformationModelStatus),
				StatusType.Good,
				statusException.Status,
				isSuccessful: false));
			// The failure result is completed at once, so callers see the same async pattern as a
			// normal read.
			asyncResult = new AsyncResult<StatusEntry>(callback, state);
			asyncResult.SetAsCompleted(readResult, null, true);

			LogError("Status Exception generating User Interface Definition.", statusException);
		}
		catch (Exception exception)
		{
			var readResult = AttributeProviderHandler.CreateReadResult(new Status(
				default(StatusCodes.InformationModelStatus),
				StatusType.Good,
				isSuccessful: false));
			asyncResult = new AsyncResult<StatusEntry>(callback, state);
			asyncResult.SetAsCompleted(readResult, null, true);

			LogError("Exception generating User Interface Definition.", exception);
		}

		return asyncResult;
	}

	/// <summary>
	/// Handles the async completion of the user interface definition read.
	/// </summary>
	/// <param name="asyncResult">The result of the operation.</param>
	/// <returns>The result of the read.</returns>
	/// <exception cref="StatusException">Thrown if an error occurs while handling the attribute processing.</exception>
	public StatusEntry EndSubscribe(IAsyncResult asyncResult)
	{
		return ((AsyncResult<StatusEntry>)asyncResult).EndInvoke();
	}

	/// <summary>
	/// Initiates the async write for the specified attribute.
	/// </summary>
	/// <param name="node">The node.</param>
	/// <param name="attributeName">The name of the attribute to write.</param>
	/// <param name="subscription">The subscription to end.</param>
	/// <param name="callContext">The call context.</param>
	/// <param name="callback">Callback to call when the write operation completes asynchronously.</param>
	/// <param name="state">The object state.</param>
	/// <exception cref="StatusException">Thrown if an error occurs while handling the attribute processing.</exception>
	public IAsyncResult BeginUnsubscribe(INode node, string attributeName, OperationState subscription, CallContext callContext, AsyncCallback callback, object state)
	{
		// Writing "Value" does not change the definition; it removes every subscription for the
		// written items.
		AttributeProviderHandler.CheckAttributeExists(attributeName, node, SubscribedNames);

		// The cast through ConfigNodeAdapter throws if the node is of another type.
		Status status = AttributeProviderHandler.UnsubscribeAll(
			((IConfigurationNode)(ConfigNodeAdapter)node).ConfigurationManager,
			subscription.GetResponse().GetSubscriptionIds(),
			callContext);

		var unsubscribeResult = new StatusHolder();
		unsubscribeResult.SetStatus(status);

		var asyncResult = new AsyncResult<StatusHolder>(callback, state);
		asyncResult.SetAsCompleted(unsubscribeResult, null, true);
		return asyncResult;
	}

	/// <summary>
	/// Handles the async completion of the attribute write method.
	/// </summary>
	/// <param name="asyncResult">The result of the operation.</param>
	/// <returns>The result of the write.</returns>
	/// <exception cref="StatusException">Thrown if an error occurs while handling the attribute processing.</exception>
	public StatusHolder EndUnsubscribe(IAsyncResult asyncResult)
	{
		return ((AsyncResult<StatusHolder>)asyncResult).EndInvoke();
	}

	/// <summary>
	/// Builds the definition on a fresh root each call; readInfo collects what was read so
	/// subscriptions know what to follow.
	/// </summary>
	private AttributeValueBox CreateUiDefinition(IUidSourceNode uidNode, NodeContext nodeContext)
	{
		XElement root = UidLayoutFactory.CreateRoot();
		var readInfo = new AttributeReadInfo();

		// The cast throws if the writer for this element type is not an IElementRefUpdater.
		var referenceUpdater = (IElementRefUpdater)elementWriterProvider.GetElementWriter(uidNode.GeneratorType);
		var uiElementUpdater = referenceUpdater as IUiElementUpdater;

		// Writers that can also build user interface elements take precedence; the others only
		// update the element reference.
		if (uiElementUpdater == null)
		{
			referenceUpdater.UpdateElementReference(uidNode, root, ((IConfigurationReferenceNode)uidNode).ConfigurationReference, nodeContext, ref readInfo);
		}
		else
		{
			// The root is passed as both the parent and the target element.
			uiElementUpdater.UpdateUiElement(root, root, ((IConfigurationReferenceNode)uidNode).ConfigurationReference, nodeContext, ref readInfo);
		}

		var valueBox = new AttributeValueBox(root, readInfo);
		// Building runs after the writer has filled in the root, so it sees the populated element.
		uiElementBuilder.BuildUiElement((INode)uidNode, (XElement)valueBox.Value, nodeContext.CallContext);
		return valueBox;
	}

	private void LogError(string message, Exception exception)
	{
		// Logged under both categories at Error level, with the exception attached as an extended
		// property.
		var logEntry = new LogEntry(message, new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
		logEntry.ExtendedProperties.Add("Exception", exception);
		Logger.Log(logEntry);
	}

	#endregion
}
