/*
 * Answers reads and subscriptions for Visibility on nodes whose validity decides their visibility,
 * and sends every other node to the base provider. A read of such a node finishes before returning
 * with Visibility set to true. A subscription is redirected to the Validity attribute of the
 * node's configuration item: BeginSubscribe starts the configuration manager's subscription and
 * passes the pending result, the node and the specifier along as async state.
 * SubscribeValidityCallback unpacks that state, ends the manager call and completes the caller's
 * result with a status and, on success, the new subscription id and a publish handler.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Attributes;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;

/// <summary>
/// Reports a variable whose validity decides its visibility as visible, and tracks its visibility
/// through the Validity attribute of the underlying configuration item.
/// </summary>
public class VisibilityAttributeProvider : ConfigurationAttributeProvider
{
	/// <summary>
	/// Kept alongside the base class so that SubscribeValidityCallback can create publish handlers
	/// and log errors.
	/// </summary>
	private readonly IPublishHandlerFactory _publishHandlerFactory;
	private readonly ILogger _logger;

	public VisibilityAttributeProvider(IPublishHandlerFactory publishHandlerFactory, ILogger logger)
		: base(publishHandlerFactory, logger)
	{
		_publishHandlerFactory = publishHandlerFactory;
		_logger = logger;

		// The keys of StringToEnumAttributeMapping are the names that VisitAttributeNames and
		// CheckAttributeExists check requests against below, so Visibility must be registered
		// before any request arrives.
		StringToEnumAttributeMapping.Add("Visibility", AttributeNameEnum.Visibility);
		EnumToStringAttributeMapping.Add(AttributeNameEnum.Visibility, "Visibility");
	}

	public override IAsyncResult BeginReadAttributes(InternalReadSpecifier internalReadSpecifier, AsyncCallback callback, object state)
	{
		var configurationNodeHandle = internalReadSpecifier.Node as ConfigurationNodeHandle;

		// Nodes that are not ConfigurationNodeHandle, or whose UseValidityForVisibility is false,
		// go to the base read.
		if ((configurationNodeHandle != null) && configurationNodeHandle.UseValidityForVisibility)
		{
			AttributeProviderHandler.VisitAttributeNames(internalReadSpecifier.AttributeNames, internalReadSpecifier.Node,
				StringToEnumAttributeMapping.Keys);

			var result = new AsyncResult<IEnumerable<AttributeReadResult>>(callback, state);

			// The reply holds only Visibility, with a fixed value of true and a fixed status;
			// nothing is read from the configuration.
			List<AttributeReadResult> attributeResults = new List<AttributeReadResult>
			{
				new AttributeReadResult
				{
					AttributeName = "Visibility",
					AttributeValue = true,
					Status = new Status(null, default(StatusType), true)
				}
			};

			result.SetAsCompleted(attributeResults, null, true);
			return result;
		}

		return base.BeginReadAttributes(internalReadSpecifier, callback, state);
	}

	public override IAsyncResult BeginSubscribe(INode receivingNode, NodeConfiguration subscribeRequest, AsyncCallback callback, object state)
	{
		var configurationNodeHandle = receivingNode as ConfigurationNodeHandle;
		if ((configurationNodeHandle != null) && configurationNodeHandle.UseValidityForVisibility)
		{
			AttributeProviderHandler.CheckAttributeExists(subscribeRequest.GetNodeAttribute(), receivingNode,
				StringToEnumAttributeMapping.Keys);

			// Assumes every node whose validity decides its visibility also implements
			// IConfigurationReferenceNode; otherwise this cast throws InvalidCastException.
			var referenceNode = (IConfigurationReferenceNode)receivingNode;

			// The subscription targets the item's Validity attribute instead of Visibility. The
			// item is picked by its reference identifier and workspace, and the system id, index,
			// publishing settings, tag and call context are copied from the caller's request.
			var subscribeAttributeSpecifier = new SubscribeAttributeSpecifier(
				subscribeRequest.GetSystemId(),
				referenceNode.ConfigurationReference.Identifier,
				referenceNode.WorkspaceHandle,
				AttributeNameEnum.Validity,
				subscribeRequest.GetIndex(),
				subscribeRequest.GetPublishing(),
				subscribeRequest.GetTag(),
				subscribeRequest.GetCallContext());

			var result = new AsyncResult<StatusEntry>(callback, state);

			// The callback has no other access to the caller's result, the node or the specifier,
			// so all three travel in the async state; the tuple type here must match the cast in
			// SubscribeValidityCallback.
			var subscribeState = Tuple.Create(result, referenceNode, subscribeAttributeSpecifier);

			referenceNode.ConfigurationManager.BeginSubscribeAttribute(subscribeAttributeSpecifier, SubscribeValidityCallback, subscribeState);
			return result;
		}

		return base.BeginSubscribe(receivingNode, subscribeRequest, callback, state);
	}

	private void SubscribeValidityCallback(IAsyncResult asyncResult)
	{
		AsyncResult<StatusEntry> result = null;
		try
		{
			var subscribeState = (Tuple<AsyncResult<StatusEntry>, IConfigurationReferenceNode, SubscribeAttributeSpecifier>)asyncResult.AsyncState;
			result = subscribeState.Item1;

			// Ends the manager call on the same node's ConfigurationManager that began it.
			SubscribeResult subscribeResult = subscribeState.Item2.ConfigurationManager.EndSubscribeAttribute(asyncResult);

			StatusEntry attributeSubscribeResult;
			if (subscribeResult.Status.IsSuccessful)
			{
				var subscriptionIds = new SubscriptionSet();
				subscriptionIds.SetSubscriptionIds(new List<SubscriptionId> { subscribeResult.SubscriptionId });
				// The publish handler is created from the call context the subscription was made
				// with.
				var publishHandler = _publishHandlerFactory.CreatePublishHandler(typeof(PublishActivity), subscribeState.Item3.Context);

				attributeSubscribeResult = new StatusEntry();
				// On success the manager's status is wrapped in a new Status, and the operation
				// state carries the single subscription id as its response and the publish handler
				// as its request.
				attributeSubscribeResult.SetStatus(new Status(null, default(StatusType), subscribeResult.Status, true));
				var request = new OperationState();
				request.SetResponse(subscriptionIds);
				request.SetRequest(publishHandler);
				attributeSubscribeResult.SetState(request);
			}
			else
			{
				attributeSubscribeResult = new StatusEntry();
				// On failure the manager's status is passed on unchanged and no operation state is
				// attached.
				attributeSubscribeResult.SetStatus(subscribeResult.Status);
				attributeSubscribeResult.SetState(null);
			}

			// Passes false here, while the begin methods pass true when they complete before
			// returning.
			result.SetAsCompleted(attributeSubscribeResult, null, false);
		}
		catch (Exception exception)
		{
			var logEntry = new LogEntry("Unhandled exception in SubscribeValidityCallback for Visibility AttributeProvider",
				AttributeProviderHandler.SubscribePath, null, TraceEventType.Error);
			logEntry.ExtendedProperties.Add("Exception", exception);
			_logger.Log(logEntry);

			// result is still null if the failure happened before the state was unpacked, and then
			// only the log entry is written. The IsCompleted check keeps a result from being
			// completed a second time if the failure came after SetAsCompleted.
			if ((result != null) && !result.IsCompleted)
			{
				result.SetAsCompleted(null, exception, false);
			}
		}
	}
}
