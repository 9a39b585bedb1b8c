/*
 * Serves one attribute, LockStatus, from nodes that are both access-control and lockable. A read
 * copies the node's current lock state into a new LockStatus value. Subscribing adds a
 * SubscriptionBinding to _publishInfoList, which all calls on this instance share, and attaches
 * LockStatusChangedEventHandler to the node's lock-changed event. When that event fires, the
 * handler finds the binding by node id and publishes a notification through the binding's State.
 * Unsubscribing removes the binding with the matching id and detaches the handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using PublishResult = Velledex.CCS.Configuration.Interfaces.Results.PublishResult;

public class LockStatusAttributeProvider : IAttributeProvider, ISubscriptionProvider
{
	private readonly IPublishHandlerFactory _publishHandlerFactory;

	/// <summary>
	/// Gets one binding per BeginSubscribe call. The event handler searches it by node id and
	/// BeginUnsubscribe by subscription id.
	/// </summary>
	private readonly List<SubscriptionBinding> _publishInfoList;

	public LockStatusAttributeProvider(IPublishHandlerFactory publishHandlerFactory)
	{
		_publishHandlerFactory = publishHandlerFactory;

		_publishInfoList = new List<SubscriptionBinding>();
	}

	public IEnumerable<string> GetReadableAttributes()
	{
		return new List<string> { "LockStatus" };
	}

	public IEnumerable<string> GetSubscribableAttributes()
	{
		return new List<string> { "LockStatus" };
	}

	public IAsyncResult BeginReadAttributes(InternalReadSpecifier internalReadSpecifier,
											AsyncCallback callback,
											object state)
	{
		// Reuses the sequence if it is already a list; otherwise ToList materialises it once so it
		// can be counted and indexed.
		IList<string> attributeNames;
		if (internalReadSpecifier.AttributeNames is IList<string>)
		{
			attributeNames = internalReadSpecifier.AttributeNames as IList<string>;
		}
		else
		{
			attributeNames = internalReadSpecifier.AttributeNames.ToList();
		}
		// Exactly one name is accepted: ["LockStatus"] passes, while an empty request or
		// ["LockStatus", "LockStatus"] throws here, before name validation.
		if (attributeNames.Count != 1)
		{
			throw new ArgumentException("Invalid attribute count requested.  This provider only supports one attribute Value.");
		}
		ValidateReadAttributeData(attributeNames.First(), internalReadSpecifier.Node);
		// These casts throw to the caller if the node is not both IAccessControlNode and
		// ILockable; no error in this method is turned into a status.
		var accessControlNode = (IAccessControlNode)internalReadSpecifier.Node;
		var readResults = new List<AttributeReadResult>();
		var result = new AttributeReadResult();
		var status = new Status(null, StatusType.Normal, true);
		result.AttributeName = attributeNames.First();
		result.Status = status;
		var lockStatus = ((ILockable)accessControlNode).GetLockStatus();
		result.AttributeValue = new LockStatus { IsLocked = lockStatus.IsLocked, UserContext = lockStatus.UserContext };
		readResults.Add(result);
		var asyncResult = new AsyncResult<IEnumerable<AttributeReadResult>>(callback, state);
		asyncResult.SetAsCompleted(readResults, null, true);
		return asyncResult;
	}

	public IEnumerable<AttributeReadResult> EndReadAttributes(IAsyncResult asyncResult)
	{
		return ((AsyncResult<IEnumerable<AttributeReadResult>>)asyncResult).EndInvoke();
	}

	public IAsyncResult BeginSubscribe(INode node,
									   NodeConfiguration specifier, AsyncCallback callback,
									   object state)
	{
		ValidateReadAttributeData(specifier.GetNodeAttribute(), node);
		var lockStatusNode = (ILockable)(IAccessControlNode)node;
		// Built from the specifier's system id; BeginUnsubscribe later matches on this same id.
		var subscriptionId = new SubscriptionId(specifier.GetSystemId());
		var publishInfo = new SubscriptionBinding();
		publishInfo.SubscriptionId = subscriptionId;
		publishInfo.State = specifier.GetPublishing();
		publishInfo.NodeId = node.NodeId;
		// The event handler casts State to IConfigurationPublishing and sends Payload as the
		// PublishState.
		publishInfo.Payload = specifier.GetTag();

		_publishInfoList.Add(publishInfo);

		lockStatusNode.AddLockChanged(LockStatusChangedEventHandler);

		var subscriptionInfo = new SubscriptionSet();
		subscriptionInfo.SetSubscriptionIds(new List<SubscriptionId> { subscriptionId });

		// This handler goes into the subscription's request, while lock-change publishing uses the
		// State stored in the binding.
		var publishHandler = _publishHandlerFactory.
			CreatePublishHandler(typeof(PublishActivity), specifier.GetCallContext());

		var result = new StatusEntry();
		result.SetStatus(new Status(null, StatusType.Normal, true));

		var subscription = new OperationState();
		subscription.SetResponse(subscriptionInfo);
		subscription.SetRequest(publishHandler);
		result.SetState(subscription);

		var asyncResult = new AsyncResult<StatusEntry>(callback, state);
		asyncResult.SetAsCompleted(result, null, true);

		return asyncResult;
	}

	public StatusEntry EndSubscribe(IAsyncResult asyncResult)
	{
		return ((AsyncResult<StatusEntry>)asyncResult).EndInvoke();
	}

	public IAsyncResult BeginUnsubscribe(INode node, string attributeName,
										 OperationState subscription, CallContext callContext,
										 AsyncCallback callback, object state)
	{
		StatusHolder result;
		var subscriptionIds = subscription.GetResponse().GetSubscriptionIds().ToList();
		ValidateReadAttributeData(attributeName, node);

		// BeginSubscribe puts exactly one id in the response, so any other count throws.
		if (subscriptionIds.Count != 1)
		{
			throw new ArgumentException(string.Format("Unsubscribe with count of subscriptions {0} is invalid. It should always be one", subscriptionIds.Count), "outBoundSubscription");
		}

		var isSubscribed = _publishInfoList.Any(item => item.SubscriptionId == subscriptionIds.First());
		var writableNode = (IAccessControlNode)node;

		// An unknown id yields a SubscriptionNotFound status in a completed result rather than an
		// exception.
		if (isSubscribed)
		{
			// Only the matching binding is removed; the other subscribers keep theirs.
			_publishInfoList.RemoveAll(item => item.SubscriptionId == subscriptionIds.First());
			((ILockable)writableNode).RemoveLockChanged(LockStatusChangedEventHandler);
			result = new StatusHolder();
			result.SetStatus(new Status(null, StatusType.Normal, true));
		}
		else
		{
			result = new StatusHolder();
			result.SetStatus(new Status(StatusCodes.InformationModelStatus.SubscriptionNotFound, StatusType.Normal, false));
		}

		var asyncResult = new AsyncResult<StatusHolder>(callback, state);
		asyncResult.SetAsCompleted(result, null, true);
		return asyncResult;
	}


	public StatusHolder EndUnsubscribe(IAsyncResult asyncResult)
	{
		return ((AsyncResult<StatusHolder>)asyncResult).EndInvoke();
	}

	private void LockStatusChangedEventHandler(object sender, ValueEventArgs<ILockable> lockStatusChangedEventInfo)
	{
		var node = (INode)sender;
		// Single expects exactly one binding whose NodeId matches the sender, and throws if none
		// or more than one match.
		var publishInfo = _publishInfoList.Single(item => item.NodeId == node.NodeId);
		if (publishInfo != null)
		{
			var publishHandler = (IConfigurationPublishing)publishInfo.State;
			// Sends a Notification status carrying the binding's subscription id and tag; the new
			// lock state itself is not part of the result.
			var publishResult = new PublishResult
			{
				PublishState = publishInfo.Payload,
				Status = new Status(null, StatusType.Notification, true),
				SubscriptionId = publishInfo.SubscriptionId
			};
			publishHandler.Publish(publishResult);
		}
	}

	/// <summary>
	/// Rejects null or empty names first, then any name other than the exact, case-sensitive string
	/// "LockStatus".
	/// </summary>
	private static void ValidateReadAttributeData(string attributeName, INode node)
	{
		if (string.IsNullOrEmpty(attributeName))
			throw new ArgumentException("Attribute can not be null or empty");
		if (attributeName != "LockStatus")
			throw new ArgumentException(string.Format("Attribute {0} does not exists for the LockStatusAttributeProvider for node {1}", attributeName, node.BrowseName));
	}
}
