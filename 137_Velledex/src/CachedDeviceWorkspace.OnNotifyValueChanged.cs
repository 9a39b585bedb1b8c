/*
 * Handles value-change notifications for this workspace's system by sorting each change into
 * forwarded changes, method-write records and list refreshes. Changes to a list count variable
 * either recreate the list through the call context's workspace or scan the stored list items and
 * queue refresh entries for them. The incoming values are cached and marked refresh-pending, and
 * the scanned list items are removed from storage. The changes are then forwarded on the private
 * thread pool, and the config change monitor names the ids whose values below them get invalidated
 * quality. Refresh entries go to a separate work item, and exceptions are logged or swallowed
 * rather than rethrown.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Threading.Implementation;
using Velledex.CCS.Common.Threading.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.ConfigChangeMonitor;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Configuration.Interfaces.Specifiers;

public partial class CachedDeviceWorkspace : WorkspaceBase, IDeviceWorkspace, IWritableWorkspace, IWorkspace, IDataNotification, IDisposable, IDataSource
{
	/// <summary>
	/// Each use of args.ValueList.First() below sits inside a loop over that list or behind an
	/// Any() check, so the list is known to be non-empty wherever it is read.
	/// </summary>
	public override void OnNotifyValueChanged(ValueChangedEventArgs args)
	{
		// Notifications raised for a different system are ignored entirely.
		if (GetView().SystemId != args.SystemId)
		{
			return;
		}
		try
		{
			List<ListAndCountParameter> countList = new List<ListAndCountParameter>();
			// The count table comes only from the first change's reference id and context; with no
			// changes it stays empty and no count handling happens.
			if (args.ValueList.Any())
			{
				countList = defaultValueResolver.GetListCountVariableTable((DdItemReferenceIdentifier)args.ValueList.First().ReferenceIdentifier, args.ValueList.First().Context).ToList();
			}
			List<IdedValueItemReferenceIdentifier> changedIds = new List<IdedValueItemReferenceIdentifier>();
			ValueChangedEventArgs propagatedChanges = new ValueChangedEventArgs(GetView().SystemId, args.IsBuiltinSendWriteCmd);
			ValueChangedEventArgs filteredMethodWrites = new ValueChangedEventArgs(GetView().SystemId, args.IsBuiltinSendWriteCmd);
			List<IdedValueItemReferenceIdentifier> listItemIds = new List<IdedValueItemReferenceIdentifier>();
			ValueChangedEventArgs refreshChanges = new ValueChangedEventArgs(GetView().SystemId, args.IsBuiltinSendWriteCmd);
			foreach (ValueChange item in args.ValueList)
			{
				// Changes that are not propagated are still forwarded during builtin send-write
				// commands, re-stamped with this workspace's handle.
				if (!ShouldPropagateChange(item))
				{
					if (args.IsBuiltinSendWriteCmd)
					{
						filteredMethodWrites.ValueList.Add(new ValueChange(item.ReferenceIdentifier, WorkspaceHandle, item.DependentAttribute, item.Value, item.Context));
					}
					continue;
				}
				foreach (ListAndCountParameter countParameter in countList)
				{
					// A change is treated as a count update only when its value access key matches
					// the count parameter's.
					if (!((DdItemReferenceIdentifier)countParameter.CountRefId).ValueAccessKeyEquals((DdItemReferenceIdentifier)item.ReferenceIdentifier))
					{
						continue;
					}
					// For counts defined in a class, the call context's workspace recreates the
					// list, and the flag keeps a nested notification from starting a second
					// recreation.
					if (IsDefinedInAnyClass(countParameter.CountRefId, item.Context))
					{
						ICallContext countCallContext = callContextManager.GetCallContext(args.ValueList.First().Context.CallHandle);
						if (!countCallContext.CallingRecreateListAfterCountVariableValueReceived)
						{
							countCallContext.CallingRecreateListAfterCountVariableValueReceived = true;
							countCallContext.Workspace.RecreateListAfterCountVariableValueReceived(GetView().SystemId, item.ReferenceIdentifier, item.Value, countList, this, item.Context);
							countCallContext.CallingRecreateListAfterCountVariableValueReceived = false;
						}
						continue;
					}
					IdedItemReferenceIdentifier listRefId = (IdedItemReferenceIdentifier)countParameter.ListRefId;
					foreach (KeyedValue keyedValue in GetWorkspaceStorage().BuildModifiedKeyedValues())
					{
						// Only modified stored values whose first key element has the list's item
						// id, and only for ParameterList ids, are taken as list entries.
						if (keyedValue.Key.KeyElements.ElementAt(0).ItemId != listRefId.AttributeAccessKey.KeyElements.ElementAt(0).ItemId)
						{
							continue;
						}
						if (listRefId.AttributeAccessKey.KeyElements.ElementAt(0).ItemType != ItemTypeEnum.ParameterList)
						{
							continue;
						}
						IdedValueItemReferenceIdentifier referenceIdentifier = new IdedValueItemReferenceIdentifier(ItemTypeEnum.Parameter, keyedValue.Key, keyedValue.Key);
						IVariable variable = GetWorkspaceStorage().Get(GetView().SystemId, referenceIdentifier) as IVariable;
						// Every matching entry is queued for removal, whatever its index.
						listItemIds.Add(referenceIdentifier);
						ReferenceIdentifierElement[] keyElements = referenceIdentifier.ValueAccessKey.KeyElements.ToArray();
						// Example: with a new count of 3, entries with index 0, 1 or 2 get
						// Invalidated refresh changes, while entries at index 3 or above are only
						// removed.
						uint newCount = Convert.ToUInt32(item.Value.Data);
						if (keyElements.Length <= 2)
						{
							// Keys with fewer than three elements carry no element index to
							// compare with the count, so they are logged as errors.
							LogEntry entry = new LogEntry($"Unsupported list ref id detected: '{referenceIdentifier.ToFullString()}'.", new List<string> { "General", "ConfigurationManager", "ParamCache" }, TraceEventType.Error);
							entry.Categories.Add(GetView().SystemId.ToString());
							if (logger.ShouldLog(entry))
							{
								logger.Log(entry);
							}
						}
						else if (variable != null && keyElements[2].ItemId < newCount)
						{
							refreshChanges.ValueList.Add(new ValueChange(referenceIdentifier, WorkspaceHandle, "ParameterValue", new SourceValue(variable.GetValue(variable.RefId), new DataQuality(QualityEnum.Invalidated), variable.GetValueAttribute<DateTime>(ValueAttributeNameEnum.UpdateTimeStamp)), args.ValueList.First().Context));
						}
					}
				}
				propagatedChanges.ValueList.Add(new ValueChange(item.ReferenceIdentifier, WorkspaceHandle, item.DependentAttribute, item.Value, item.Context));
				changedIds.Add(item.ReferenceIdentifier);
				// During builtin send-write commands each propagated change is also stored with
				// the action handler, together with its parameter info and characteristic-record
				// membership.
				if (args.IsBuiltinSendWriteCmd)
				{
					Tuple<string, ParameterTypeAndSize, ClassEnum> tuple = GetParameterInfo(item.ReferenceIdentifier, item.Context);
					bool isCharacteristic = GetEddService().IsMemberOfCharacteristicRecord(item.ReferenceIdentifier, item.Context);
					actionHandler.StoreMethodValueChange(item.Context, new Velledex.CCS.Common.ExternalServices.Notification.Interfaces.ParameterValue(item.ReferenceIdentifier, item.Value.Data, tuple.Item1, tuple.Item2, tuple.Item3, isCharacteristic));
				}
			}
			// The full incoming args are cached, including changes that were filtered from
			// propagation.
			CacheValues(args);
			foreach (ValueChange vc in propagatedChanges.ValueList)
			{
				try
				{
					// A disposed object is silently skipped; any other failure is logged and the
					// loop goes on with the next change.
					MarkRefreshPending(vc, args.ValueList);
				}
				catch (ObjectDisposedException)
				{
				}
				catch (Exception ex)
				{
					LogEntry entry = new LogEntry("exception caught while calling SetRelationPendingQuality()", new List<string>
					{
						"Configuration"
					}, new Dictionary<string, object>
					{
						{
							"Exception",
							ex
						}
					}, TraceEventType.Error);
					logger.Log(entry);
				}
			}
			foreach (IdedValueItemReferenceIdentifier listItemId in listItemIds)
			{
				// Removal runs after caching and pending-marking, so those steps still see the old
				// list entries.
				GetWorkspaceStorage().Remove(listItemId);
			}
			if (propagatedChanges.ValueList.Any() || filteredMethodWrites.ValueList.Any())
			{
				ValueChangedEventArgs forwardedChanges = new ValueChangedEventArgs(GetView().SystemId, args.IsBuiltinSendWriteCmd);
				forwardedChanges.ValueList.AddRange(propagatedChanges.ValueList);
				forwardedChanges.ValueList.AddRange(filteredMethodWrites.ValueList);
				// Forwarding happens asynchronously through HandleValueChanged, using the context
				// of the first forwarded change.
				WorkItemContext forwardWorkItem = new WorkItemContext(GetView().SystemId, forwardedChanges.ValueList.First().Context.Context, new WaitCallback(HandleValueChanged), forwardedChanges, "OnValueChanged");
				privateThreadPool.QueueUserWorkItem(forwardWorkItem);
			}
			// The temporary call context is destroyed in the finally block even when the monitor
			// throws.
			CallHandleContext cacheCheckContext = callContextManager.CreateCallContext(this, callContext, "invalidate cache check");
			List<ReferenceIdentifier> invalidatedIds;
			try
			{
				invalidatedIds = configChangeMonitor.HandleValueChanged(propagatedChanges, notificationService, this, cacheCheckContext);
			}
			finally
			{
				callContextManager.DestroyCallContext(cacheCheckContext.CallHandle, "cache check complete");
			}
			foreach (ReferenceIdentifier invalidatedId in invalidatedIds)
			{
				// Values below each invalidated id are set to pending plausibility quality. The
				// ids of the changed values in changedIds are passed along with them.
				foreach (IVariable variable in GetWorkspaceStorage().SetQualityBelow(GetView().SystemId, invalidatedId, changedIds, new DataQuality(QualityEnum.Invalidated)))
				{
					// The quality is read back from each variable after SetQualityBelow has set
					// it.
					refreshChanges.ValueList.Add(new ValueChange(variable.RefId, WorkspaceHandle, "ParameterValue", new SourceValue(variable.GetValue(variable.RefId), variable.GetValueAttribute<DataQuality>(ValueAttributeNameEnum.Quality), variable.GetValueAttribute<DateTime>(ValueAttributeNameEnum.UpdateTimeStamp)), args.ValueList.First().Context));
				}
			}
			if (refreshChanges.ValueList.Any())
			{
				// Refresh changes are queued separately, to HandleConfigChanged.
				WorkItemContext refreshWorkItem = new WorkItemContext(GetView().SystemId, refreshChanges.ValueList.First().Context.Context, new WaitCallback(HandleConfigChanged), refreshChanges, "OnValueChanged");
				privateThreadPool.QueueUserWorkItem(refreshWorkItem);
			}
		}
		catch (ObjectDisposedException)
		{
		}
		catch (Exception ex)
		{
			// A disposed object anywhere above ends processing silently; other exceptions are
			// logged, and any work items already queued stay queued.
			LogEntry entry = new LogEntry("exception caught during OnValueChanged()", new List<string>
			{
				"Configuration"
			}, new Dictionary<string, object>
			{
				{
					"Exception",
					ex
				}
			}, TraceEventType.Error);
			logger.Log(entry);
		}
	}
}
