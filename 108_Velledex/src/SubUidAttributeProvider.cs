/*
 * Serves a configuration node's single "Value" attribute as a generated sub-UID, an XML fragment
 * rebuilt from the node's UI element. Reads and subscriptions both go through GenerateSubUid. It
 * finds the element whose NodeId matches the node, drops the element's later siblings, detaches it
 * and has a DD element writer rebuild it under a child call context. Reads wrap the result in a
 * new layout root. Subscribe keeps only the device variables the generation collected and starts a
 * read for them. Generation failures are logged and returned as failed statuses instead of being
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Diagnostics;
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Events;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Framework.Core.Subscription;
using ConfigurationStatusCode = Velledex.CCS.Common.Status.StatusCodes.ConfigurationStatusCode;
using InformationModelStatus = Velledex.CCS.Common.Status.StatusCodes.InformationModelStatus;
using ISubscriptionManager = Velledex.CCS.InformationModel.Framework.Core.Subscription.ISubscriptionManager;

public class SubUidAttributeProvider : 
	OutboundSubscriptionHandler,
	IAttributeProvider, 
	ISubscriptionProvider
{

	#region Private Fields

	private readonly IUiElementBuilder uiElementBuilder;
	private readonly IDdElementWriterFactory ddElementWriterFactory;
	/// <summary>
	/// Element local names accepted as a sub-UID container when the element does not sit directly
	/// under UidLayoutInformation. Matching uses List.Contains, so it is case-sensitive.
	/// </summary>
	private readonly IList<string> validUidParentTags;
	private readonly IPublishHandlerFactory publishHandlerFactory;
	private readonly IDeviceInformationService deviceInformationService;

	#endregion

	#region Constructor

	/// <summary>
	/// The list passed to the base holds only "Value". It becomes SubscribedNames, which both
	/// attribute listings return and which each request is checked against.
	/// </summary>
	public SubUidAttributeProvider(
		IDdElementWriterFactory ddElementWriterFactory, 
		IUiElementBuilder uiElementBuilder,
		IPublishHandlerFactory publishHandlerFactory,
		ILogger logger, 
		ISubscriptionManager subscriptionManager,
		IDeviceInformationService deviceInformationService)

		: base(logger, subscriptionManager, new List<string> { "Value" })
	{

		this.uiElementBuilder = uiElementBuilder;
		this.ddElementWriterFactory = ddElementWriterFactory;
		this.publishHandlerFactory = publishHandlerFactory;
		this.deviceInformationService = deviceInformationService;
		this.validUidParentTags = new List<string>
		{
			"Menu",
			"Page",
			"Window",
			"Dialog",
			"Table",
			"Group",
			"Link",
			"EditDisplay",
		};
	}

	#endregion

	#region Public Methods

	/// <summary>
	/// Reading and subscribing cover the same set of names, so both listings return
	/// SubscribedNames.
	/// </summary>
	public IEnumerable<string> GetReadableAttributes()
	{
		return SubscribedNames;
	}

	public IEnumerable<string> GetSubscribableAttributes()
	{
		return SubscribedNames;
	}

	#endregion

	#region Private Methods

	/// <summary>
	/// Removes every sibling that follows the element, which leaves it as the last child of its
	/// parent. ToList snapshots the siblings first, so removing them does not disturb the
	/// enumeration.
	/// </summary>
	private void RemoveOtherSubUids(XElement element)
	{
		foreach (var subuid in element.ElementsAfterSelf().ToList())
		{
			subuid.Remove();
		}
	}

	/// <summary>
	/// Takes the direct parent when it is UidLayoutInformation. Otherwise it takes the nearest
	/// ancestor, searching outward from the parent, whose local name is in validUidParentTags. A
	/// root element has no parent and no ancestors, so it ends in the ArgumentException.
	/// </summary>
	private XElement FindSubUidsParent(XElement element)
	{
		XElement parentElement = null;
		if (element.Parent != null && element.Parent.Name.LocalName == "UidLayoutInformation")
		{
			parentElement = element.Parent;
		}
		else
		{
			parentElement = element.Ancestors().ToList().FirstOrDefault(this.IsValidSubUidParent);
		}
		if (parentElement == null)
		{
			throw new ArgumentException($"Didn't find parent uid for sub uid {element}", "subUid");
		}
		return parentElement;
	}
	#endregion

	/// <summary>
	/// Order matters. Siblings are trimmed and the container and parent are found while uidRoot is
	/// still attached, because after Remove its Parent is null and it has no ancestors.
	/// </summary>
	private XElement GenerateSubUid(SystemId systemId, ConfigNodeAdapter nodeConfig, CallContext context, ref AttributeReadInfo availableDeviceVariables)
	{
		// First throws InvalidOperationException when no element in the UI tree has a NodeId equal
		// to the node's id. That exception reaches the general catch in both callers.
		var uidRoot = this.uiElementBuilder.GetUiElement(nodeConfig).DescendantsAndSelf().First(u => u.Attribute("NodeId") != null && u.Attribute("NodeId").Value == ((INode)nodeConfig).NodeId.ToString());
		this.RemoveOtherSubUids(uidRoot);
		var subUidsParent = this.FindSubUidsParent(uidRoot);
		var uidRootParent = uidRoot.Parent;
		// A failed protocol lookup throws StatusException after the siblings are already removed,
		// but before uidRoot is detached.
		var protocol = this.GetProtocol(systemId);
		uidRoot.Remove();
		var elementWriter = this.ddElementWriterFactory.GetDdElementWriter(((IConfigurationReferenceNode)nodeConfig).ConfigurationReference.DdItem);
		// Latency is timed from here, so it covers writer lookup, context setup and
		// UpdateUiElement, but not the tree search above.
		var subUidlatencyItem = new LatencyItem();
		subUidlatencyItem.Start();
		// The child context copies the caller's trace ids and adds one unique id, so this
		// generation can be told apart in traces. User, language and max age are carried over
		// unchanged.
		List<string> traceIds = new List<string>(context.GetTraceIds());
		traceIds.Add($"FDI:SubUid:{Guid.NewGuid()}");
		CallContext subUidContext = new CallContext(context.UserContext, context.LanguageName, context.MaxAge, traceIds);
		NodeContext uidContext = new NodeContext(nodeConfig, subUidContext, protocol);
		// The writer receives both the container and the former parent. availableDeviceVariables
		// is passed by ref, so whatever the writer leaves in it reaches the caller.
		var subUid = ((IUiElementUpdater)elementWriter).UpdateUiElement(subUidsParent, uidRootParent, ((IConfigurationReferenceNode)nodeConfig).ConfigurationReference, uidContext, ref availableDeviceVariables);
		subUidlatencyItem.Stop();
		DiagnosticCollector.StaticRecord(systemId.ToString(), new GenerateSubUidEvent(systemId, uidContext, subUid, subUidlatencyItem));
		// Uses the caller's original context, not subUidContext, so the added trace id is not
		// passed on here.
		this.uiElementBuilder.BuildUiElement(nodeConfig, subUid, context);
		return subUid;
	}

	/// <summary>
	/// Turns any unsuccessful device-service status into a StatusException with InvalidProtocol,
	/// which the callers' StatusException handlers catch.
	/// </summary>
	private IProtocol GetProtocol(SystemId systemId)
	{
		GetProtocolResult result = this.deviceInformationService.GetProtocol(systemId);
		if (!result.Status.IsSuccessful)
		{
			throw new StatusException(new ConfigurationStatus(ConfigurationStatusCode.InvalidProtocol), "invalid protocol");
		}
		else
		{
			return result.Protocol;
		}
	}

	private bool IsValidSubUidParent(XElement element)
	{
		return this.validUidParentTags.Contains(element.Name.LocalName);
	}

	#region IAttributeProvider

	public IAsyncResult BeginReadAttributes(InternalReadSpecifier internalReadSpecifier, AsyncCallback callback, object state)
	{
		var attributeReadResults = new List<AttributeReadResult>();
		AttributeReadResult attributeResult;

		// Runs before the try, so anything it throws propagates instead of becoming a failed
		// result.
		AttributeProviderHandler.VisitAttributeNames(internalReadSpecifier.AttributeNames, internalReadSpecifier.Node, SubscribedNames);

		try
		{
			var availableDeviceVariables = new AttributeReadInfo();
			var subUid = this.GenerateSubUid(internalReadSpecifier.Id, (ConfigNodeAdapter)internalReadSpecifier.Node, internalReadSpecifier.CallContext, ref availableDeviceVariables);
			// The sub-UID goes under a fresh layout root, so the value is a complete layout rather
			// than a bare element.
			XElement uidResult = UidLayoutFactory.CreateRoot();
			uidResult.Add(subUid);
			// The box carries the device variables gathered during generation along with the XML.
			AttributeValueBox subUidXmlValue = new AttributeValueBox(uidResult, availableDeviceVariables);

			attributeResult = new AttributeReadResult()
								{
									AttributeName = "Value",
									AttributeValue = subUidXmlValue,
									Status = new Status(
										null,
										StatusType.InformationModel,
										true),
								};
		}
		catch (StatusException e)
		{
			// Both catches produce a "Value" result with a null value and InvalidArgument, and log
			// at Error. Only the StatusException case keeps the inner e.Status as the cause.
			attributeResult = new AttributeReadResult()
								  {
									  AttributeName = "Value",
									  AttributeValue = null,
									  Status = new Status(
										  InformationModelStatus.InvalidArgument,
										  StatusType.InformationModel,
										  e.Status,
										  false),
								  };

			LogEntry logEntry = new LogEntry(
				"Status Exception generating Sub Uid.",
				new List<string> { "General", "Information Model" },
				null,
				System.Diagnostics.TraceEventType.Error);
			logEntry.ExtendedProperties.Add("Exception", e);
			this.Logger.Log(logEntry);
		}
		catch (Exception e)
		{
			attributeResult = new AttributeReadResult()
								  {
									  AttributeName = "Value",
									  AttributeValue = null,
									  Status = new Status(
										  InformationModelStatus.InvalidArgument,
										  StatusType.InformationModel,
										  false),
								  };

			LogEntry logEntry = new LogEntry(
				"Exception generating Sub Uid.",
				new List<string> { "General", "Information Model" },
				null,
				System.Diagnostics.TraceEventType.Error);
			logEntry.ExtendedProperties.Add("Exception", e);
			this.Logger.Log(logEntry);
		}
		// Exactly one result is returned whatever the outcome, and the operation is completed
		// before this method returns.
		attributeReadResults.Add(attributeResult);
		var returnResult = new AsyncResult<IEnumerable<AttributeReadResult>>(callback, state);
		returnResult.SetAsCompleted(attributeReadResults, null, true);
		return returnResult;
	}

	public IEnumerable<AttributeReadResult> EndReadAttributes(IAsyncResult asyncResult)
	{
		// The cast fails for any IAsyncResult that BeginReadAttributes did not return.
		return ((AsyncResult<IEnumerable<AttributeReadResult>>)asyncResult).EndInvoke();
	}

	#endregion

	#region ISubscriptionProvider

	public IAsyncResult BeginSubscribe(INode node, NodeConfiguration subscribeRequest, AsyncCallback callback, object state)
	{
		AsyncResult<StatusEntry> asyncResult = null;
		var nodeConfigNode = (ConfigNodeAdapter)node;

		// Checked outside the try, so an unknown attribute name propagates rather than completing
		// with a status.
		AttributeProviderHandler.CheckAttributeExists(subscribeRequest.GetNodeAttribute(), node, this.SubscribedNames);

		try
		{
			var availableDeviceVariables = new AttributeReadInfo();
			// The generated element is discarded. Only the device variables it filled are used,
			// passed to BeginReadAttribute along with the node's workspace and configuration
			// manager.
			this.GenerateSubUid(subscribeRequest.GetSystemId(), nodeConfigNode, subscribeRequest.GetCallContext(), ref availableDeviceVariables);
			asyncResult = AttributeProviderHandler.BeginReadAttribute(subscribeRequest, availableDeviceVariables, ((IConfigurationNode)nodeConfigNode).WorkspaceHandle, ((IConfigurationNode)nodeConfigNode).ConfigurationManager, this.publishHandlerFactory, callback, state);
		}
		catch (StatusException e)
		{
			// A failure completes immediately with an Unknown status, so EndSubscribe gets a
			// StatusEntry either way. A StatusException's own status is kept as the cause.
			StatusEntry result = AttributeProviderHandler.CreateReadResult(new Status(
				InformationModelStatus.Unknown,
				StatusType.InformationModel,
				e.Status,
				false));
			asyncResult = new AsyncResult<StatusEntry>(callback, state);
			asyncResult.SetAsCompleted(result, null, true);

			LogEntry logEntry = new LogEntry(
				"Status Exception generating Sub-User Interface Definition.",
				new List<string> { "General", "Information Model" },
				null,
				System.Diagnostics.TraceEventType.Error);
			logEntry.ExtendedProperties.Add("Exception", e);
			this.Logger.Log(logEntry);
		}
		catch (Exception e)
		{
			StatusEntry result = AttributeProviderHandler.CreateReadResult(new Status(
				InformationModelStatus.Unknown,
				StatusType.InformationModel,
				false));
			asyncResult = new AsyncResult<StatusEntry>(callback, state);
			asyncResult.SetAsCompleted(result, null, true);

			LogEntry logEntry = new LogEntry(
				"Exception generating Sub-User Interface Definition.",
				new List<string> { "General", "Information Model" },
				null,
				System.Diagnostics.TraceEventType.Error);
			logEntry.ExtendedProperties.Add("Exception", e);
			this.Logger.Log(logEntry);
		}

		return asyncResult;
	}

	public StatusEntry EndSubscribe(IAsyncResult asyncResult)
	{
		// Works only on results from BeginSubscribe, which always yield AsyncResult<StatusEntry>.
		return ((AsyncResult<StatusEntry>)asyncResult).EndInvoke();
	}

	public IAsyncResult BeginUnsubscribe(INode node, string attributeName, OperationState subscription, CallContext context, AsyncCallback callback, object state)
	{
		Status status;
		StatusHolder result;

		AttributeProviderHandler.CheckAttributeExists(attributeName, node, this.SubscribedNames);

		// Nothing is regenerated here. Every subscription id recorded in the subscription's
		// response is released through the node's configuration manager, and the single resulting
		// status is returned.
		status = AttributeProviderHandler.UnsubscribeAll(((IConfigurationNode)(ConfigNodeAdapter)node).ConfigurationManager, subscription.GetResponse().GetSubscriptionIds(), context);

		result = new StatusHolder();
		result.SetStatus(status);

		AsyncResult<StatusHolder> returnResult = new AsyncResult<StatusHolder>(callback, state);
		returnResult.SetAsCompleted(result, null, true);
		return returnResult;
	}

	public StatusHolder EndUnsubscribe(IAsyncResult asyncResult)
	{
		// The cast fails for any IAsyncResult that BeginUnsubscribe did not return.
		return ((AsyncResult<StatusHolder>)asyncResult).EndInvoke();
	}

	#endregion
}
