/*
 * Subscribes a node's requested attributes, collection changes, translated monikers and values
 * with a configuration manager, one group after another, and records each subscription id in one
 * shared registry. The first failure that is not a read-only refusal stops the sequence. Every
 * subscription made so far is then undone, and the failure is reported together with any
 * unsubscribe failures. On success, the registry and a publish handler are packed into the
 * operation state of the returned entry. All of this runs before the async result is created, so
 * the caller gets an already-completed result; static helpers also validate attribute names and
 * resolve attribute references.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using ConfigurationReference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;

public class AttributeProviderHandler
{
	public static readonly List<string> ReadPath = new List<string>
	{
		"Configuration",
		"AttributeProvider",
		"Read",
		"General",
		"Information Model"
	};

	/// <summary>
	/// Differs from ReadPath only in its third segment.
	/// </summary>
	public static readonly List<string> SubscribePath = new List<string>
	{
		"Configuration",
		"AttributeProvider",
		"Subscribe",
		"General",
		"Information Model"
	};

	public static void CheckAttributeExists(string attribute, INode node, IEnumerable<string> availableAttributes)
	{
		// The empty check runs first, so a null or empty name is reported as such rather than as a
		// missing attribute; the lookup afterwards uses default, case-sensitive string equality.
		if (string.IsNullOrEmpty(attribute))
		{
			throw new ArgumentException("Attribute can not be null or empty");
		}
		if (!availableAttributes.Contains(attribute))
		{
			throw new ArgumentException($"Attribute {attribute} doesn't exist for the IMS attribute provider for node {node.BrowsePath}");
		}
	}

	public static void VisitAttributeNames(IEnumerable<string> attributes, INode node, IEnumerable<string> availableAttributes)
	{
		// Both sequences are materialized once so a lazy availableAttributes is not re-enumerated
		// for every name checked; validation stops by throwing at the first unknown name, so later
		// names go unchecked.
		IList<string> attributeList = attributes as IList<string> ?? attributes.ToList();
		IList<string> availableList = availableAttributes as IList<string> ?? availableAttributes.ToList();
		foreach (string attribute in attributeList)
		{
			CheckAttributeExists(attribute, node, availableList);
		}
	}

	public static Reference ResolveAttributeReference(IConfigurationNode node, IReferenceStore uidContext, ConfigurationReference reference, CallContext context)
	{
		// The cast throws InvalidCastException if the reference's identifier is not an attribute
		// access identifier; the access key string is the name used both for registration and for
		// the lookup below.
		string text = ((IDdAttributeAccessIdentifier)reference.Identifier).GetAttributeAccessKeyAsString();
		MemberReferenceItem actionHandler = new MemberReferenceItem(text, reference, node.WorkspaceHandle);
		// The member reference item is registered with the store before the node is asked for the
		// reference under the same key.
		uidContext.AddReference(node, actionHandler);
		return node.GetReference(text, context);
	}

	public static AsyncResult<StatusEntry> BeginReadAttribute(NodeConfiguration request, AttributeReadInfo readInfo, WorkspaceHandle workspace, IConfigurationManager configurationManager, IPublishHandlerFactory publishHandlerFactory, AsyncCallback callback, object state)
	{
		StatusEntry result;
		SubscriptionRegistry registry = new SubscriptionRegistry();
		// The groups are subscribed in a fixed order: attributes, collections, monikers, values. A
		// later group runs only if every earlier one succeeded.
		Status attributeStatus = SubscribeAttributes(workspace, configurationManager, request, readInfo.GetAttributes(), ref registry);
		if (!attributeStatus.IsSuccessful)
		{
			// The registry holds ids from every earlier group plus this group's successes up to
			// the failure, so all of them are unsubscribed; read-only items sit in ItemKeys
			// without an id and need no undo.
			result = CreateReadResult(CombineFailure(attributeStatus, UnsubscribeAll(configurationManager, registry.GetSubscriptionIds(), request.GetCallContext())));
		}
		else
		{
			Status collectionStatus = SubscribeCollections(workspace, configurationManager, request, readInfo.GetCollections(), ref registry);
			if (!collectionStatus.IsSuccessful)
			{
				result = CreateReadResult(CombineFailure(collectionStatus, UnsubscribeAll(configurationManager, registry.GetSubscriptionIds(), request.GetCallContext())));
			}
			else
			{
				Status thirdStatus = Subscribe(workspace, configurationManager, request, readInfo.GetMonikers(), ref registry);
				if (!thirdStatus.IsSuccessful)
				{
					result = CreateReadResult(CombineFailure(thirdStatus, UnsubscribeAll(configurationManager, registry.GetSubscriptionIds(), request.GetCallContext())));
				}
				else
				{
					Status fourthStatus = Subscribe(workspace, configurationManager, request, readInfo.GetValues(), ref registry);
					if (!fourthStatus.IsSuccessful)
					{
						result = CreateReadResult(CombineFailure(fourthStatus, UnsubscribeAll(configurationManager, registry.GetSubscriptionIds(), request.GetCallContext())));
					}
					else
					{
						// Reached only when all four groups succeeded; the filled registry is
						// handed over instead of being unsubscribed.
						result = CreatePublishResult(publishHandlerFactory, registry, request.GetCallContext());
					}
				}
			}
		}
		AsyncResult<StatusEntry> asyncResult = new AsyncResult<StatusEntry>(callback, state);
		// The work is already finished here, so the result is marked as completed synchronously
		// with no exception.
		asyncResult.SetAsCompleted(result, null, true);
		return asyncResult;
	}

	public static StatusEntry CreateReadResult(Status status)
	{
		StatusEntry result = new StatusEntry();
		result.SetStatus(status);
		// A null state marks that no subscriptions were kept, unlike the success entry built by
		// CreatePublishResult.
		result.SetState((OperationState)null);
		return result;
	}

	public static Status UnsubscribeAll(IConfigurationManager configurationManager, IEnumerable<SubscriptionId> subscriptionIds, CallContext context)
	{
		List<Status> failures = new List<Status>();
		// Every id is attempted even after a failure, so one bad unsubscribe does not leave the
		// rest subscribed; an empty id list yields plain success.
		foreach (SubscriptionId subscriptionId in subscriptionIds)
		{
			UnsubscribeResult unsubscribeResult = ConfigurationSynchronousWrapper.Unsubscribe(new UnsubscribeSpecifier(subscriptionId, context), configurationManager);
			if (!unsubscribeResult.Status.IsSuccessful)
			{
				failures.Add(unsubscribeResult.Status);
			}
		}
		if (failures.Any())
		{
			return new Status(StatusCodes.InformationModelStatus.AttributeOrCollectionSubscriptionFailureItemStatus, StatusType.Global, failures, false);
		}
		return new Status(null, StatusType.Global, true);
	}

	/// <summary>
	/// Each item has three outcomes: subscribed with an id in Subscriptions, refused as read-only
	/// and kept in ItemKeys, or any other failure, which ends the loop at once.
	/// </summary>
	private static Status SubscribeAttributes(WorkspaceHandle workspace, IConfigurationManager configurationManager, NodeConfiguration request, IEnumerable<AttributeFailure> attributes, ref SubscriptionRegistry registry)
	{
		Status result = new Status(null, StatusType.Global, true);
		foreach (AttributeFailure current in attributes)
		{
			SubscribeResult subscribeResult = ConfigurationSynchronousWrapper.SubscribeAttribute(new SubscribeAttributeSpecifier(request.GetSystemId(), current.GetMonikerData(), workspace, current.GetQualifier(), request.GetIndex(), request.GetPublishing(), request.GetTag(), request.GetCallContext()), configurationManager);
			if (subscribeResult.Status.IsSuccessful)
			{
				registry.Subscriptions.Add(current, subscribeResult.SubscriptionId);
			}
			else if (subscribeResult.Status.StatusData is StatusCodes.CommonStatus && (StatusCodes.CommonStatus)subscribeResult.Status.StatusData == StatusCodes.CommonStatus.AttributeIsReadOnly)
			{
				registry.ItemKeys.Add(current);
			}
			else
			{
				// Items subscribed before this failure stay in the registry; undoing them is left
				// to the caller.
				result = new Status(StatusCodes.InformationModelStatus.AttributeOrCollectionSubscriptionFailureCommonStatus, StatusType.Global, subscribeResult.Status, false);
				return result;
			}
		}
		return result;
	}

	/// <summary>
	/// Same three-way handling as SubscribeAttributes, but it registers for changes to a collection
	/// rather than to an attribute value.
	/// </summary>
	private static Status SubscribeCollections(WorkspaceHandle workspace, IConfigurationManager configurationManager, NodeConfiguration request, IEnumerable<AttributeRequest> collections, ref SubscriptionRegistry registry)
	{
		Status result = new Status(null, StatusType.Global, true);
		foreach (AttributeRequest current in collections)
		{
			SubscribeResult subscribeResult = ConfigurationSynchronousWrapper.SubscribeCollectionChange(new SubscribeCollectionChangeSpecifier(request.GetSystemId(), current.GetMonikerData(), workspace, current.GetQualifier(), request.GetIndex(), request.GetPublishing(), request.GetTag(), request.GetCallContext()), configurationManager);
			if (subscribeResult.Status.IsSuccessful)
			{
				registry.Subscriptions.Add(current, subscribeResult.SubscriptionId);
			}
			else if (subscribeResult.Status.StatusData is StatusCodes.CommonStatus && (StatusCodes.CommonStatus)subscribeResult.Status.StatusData == StatusCodes.CommonStatus.AttributeIsReadOnly)
			{
				registry.ItemKeys.Add(current);
			}
			else
			{
				result = new Status(StatusCodes.InformationModelStatus.AttributeOrCollectionSubscriptionFailureCommonStatus, StatusType.Global, subscribeResult.Status, false);
				return result;
			}
		}
		return result;
	}

	private static Status Subscribe(WorkspaceHandle workspace, IConfigurationManager configurationManager, NodeConfiguration request, List<IMonikerSubscription> monikers, ref SubscriptionRegistry registry)
	{
		Status result = new Status(null, StatusType.Global, true);
		foreach (IMonikerSubscription current in monikers)
		{
			SubscribeTranslateMonikerSpecifier specifier = new SubscribeTranslateMonikerSpecifier(request.GetSystemId(), current.GetMonikerData(), workspace, current.GetQualifier(), request.GetIndex(), request.GetPublishing(), request.GetTag(), request.GetCallContext());
			// End is called straight after Begin with an empty callback, so the call completes
			// here and the loop stays sequential.
			SubscribeResult subscribeResult = configurationManager.EndSubscribeTranslateMoniker(configurationManager.BeginSubscribeTranslateMoniker(specifier, delegate
			{
			}, null));
			if (subscribeResult.Status.IsSuccessful)
			{
				registry.Subscriptions.Add(current, subscribeResult.SubscriptionId);
			}
			else if (subscribeResult.Status.StatusData is StatusCodes.CommonStatus && (StatusCodes.CommonStatus)subscribeResult.Status.StatusData == StatusCodes.CommonStatus.AttributeIsReadOnly)
			{
				registry.ItemKeys.Add(current);
			}
			else
			{
				result = new Status(StatusCodes.InformationModelStatus.AttributeOrCollectionSubscriptionFailureCommonStatus, StatusType.Global, subscribeResult.Status, false);
				return result;
			}
		}
		return result;
	}

	private static Status Subscribe(WorkspaceHandle workspace, IConfigurationManager configurationManager, NodeConfiguration request, List<IValueSubscription> values, ref SubscriptionRegistry registry)
	{
		Status result = new Status(null, StatusType.Global, true);
		foreach (IValueSubscription current in values)
		{
			// Unlike the other specifiers, the value specifier takes no qualifier from the item.
			SubscribeValueSpecifier specifier = new SubscribeValueSpecifier(request.GetSystemId(), current.GetMonikerData(), workspace, request.GetIndex(), request.GetPublishing(), request.GetTag(), request.GetCallContext());
			SubscribeResult subscribeResult = configurationManager.EndSubscribeValue(configurationManager.BeginSubscribeValue(specifier, delegate
			{
			}, null));
			if (subscribeResult.Status.IsSuccessful)
			{
				registry.Subscriptions.Add(current, subscribeResult.SubscriptionId);
			}
			else if (subscribeResult.Status.StatusData is StatusCodes.CommonStatus && (StatusCodes.CommonStatus)subscribeResult.Status.StatusData == StatusCodes.CommonStatus.AttributeIsReadOnly)
			{
				registry.ItemKeys.Add(current);
			}
			else
			{
				// As in the other groups, earlier successes are left in the registry for
				// BeginReadAttribute to unsubscribe.
				result = new Status(StatusCodes.InformationModelStatus.AttributeOrCollectionSubscriptionFailureCommonStatus, StatusType.Global, subscribeResult.Status, false);
				return result;
			}
		}
		return result;
	}

	private static StatusEntry CreatePublishResult(IPublishHandlerFactory publishHandlerFactory, SubscriptionRegistry registry, CallContext context)
	{
		// The handler is created for the PublishActivity type with the request's call context; it
		// is stored as the state's request, and the registry is stored as its response.
		IAttributeUpdater publishHandler = publishHandlerFactory.CreatePublishHandler(typeof(PublishActivity), context);
		StatusEntry result = new StatusEntry();
		result.SetStatus(new Status(null, StatusType.Global, true));
		OperationState subscription = new OperationState();
		subscription.SetResponse(registry);
		subscription.SetRequest(publishHandler);
		result.SetState(subscription);
		return result;
	}

	private static Status CombineFailure(Status subscribeStatus, Status unsubscribeStatus)
	{
		// Example: if a collection subscribe fails and then one unsubscribe also fails, both are
		// nested under one failure with the unsubscribe status first. Otherwise only the subscribe
		// status is wrapped. That status is already a wrapped failure from the subscribe helpers,
		// so it ends up nested twice.
		if (!unsubscribeStatus.IsSuccessful)
		{
			return new Status(StatusCodes.InformationModelStatus.AttributeOrCollectionSubscriptionFailureCommonStatus, StatusType.Global, new List<Status>
			{
				unsubscribeStatus,
				subscribeStatus
			}, false);
		}
		return new Status(StatusCodes.InformationModelStatus.AttributeOrCollectionSubscriptionFailureCommonStatus, StatusType.Global, subscribeStatus, false);
	}
}
