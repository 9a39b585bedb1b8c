/*
 * Starts an action and returns once it has begun, not once it has finished. The reference is first
 * classified as a bit action, a variable action or a user-defined action. A temporary workspace
 * and context are then created, and the action definition is fetched and passed through the
 * modifier. Communication is locked if possible, and dynamic polling may be paused. Finally the
 * EDD service starts the action, and a matching entry is added to the running-action table. Every
 * table change happens under the `_runningActionTable` lock with a fresh disposal check, so
 * disposal during the call yields an `ObjectDisposed` result instead of a new entry.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.ActionHandler
{
	public partial class ActionHandler : IActionHandler, IDisposable
	{
		public IAsyncResult BeginInvokeAction(InvokeActionSpecifier invokeActionSpecifier, WorkspaceHandle workspaceHandle, CallHandleContext context, AsyncCallback callback, object state)
		{
			// Created before validation so that each early-exit path below can complete it with a
			// status rather than throw.
			AsyncResult<InvokeActionResult> asyncResult = new AsyncResult<InvokeActionResult>(callback, state);

			if (invokeActionSpecifier == null)
			{
				throw new ArgumentNullException("invokeActionSpecifier");
			}

			if (callback == null)
			{
				throw new ArgumentNullException("callback");
			}

			// On a disposed handler the caller gets a completed result with a null `ActionId` and
			// `ObjectDisposed`, not an exception.
			lock (_runningActionTable)
			{
				if (_disposed)
				{
					asyncResult.SetAsCompleted(new InvokeActionResult(null, new ConfigurationStatus(ConfigurationStatusCode.ObjectDisposed)), null, true);
					return asyncResult;
				}
			}

			bool isVariableAction = false;
			ActionTypeEnum localActionType = ActionTypeEnum.UserDefined;
			uint bitValue;

			// Bit actions are tested first, so a bit action is never treated as a variable action.
			// `isVariableAction` stays false and the user-action branch handles it. `bitValue` is
			// only meaningful for bit actions; the variable entry passes 0 instead.
			if (IsABitAction(invokeActionSpecifier.ReferenceIdentifier, out bitValue))
			{
				localActionType = ActionTypeEnum.BitAction;
			}
			else
			{
				isVariableAction = IsAVariableAction(invokeActionSpecifier.ReferenceIdentifier, out ActionTypeEnum variableActionType);
				if (isVariableAction)
				{
					localActionType = variableActionType;
				}
			}

			bool isAssociatedWithParentMethod = false;
			// Only a variable action invoked from a Method workspace is tied to its parent method.
			// The flag shapes the temporary workspace and is stored on the table entry.
			if (workspaceHandle.WorkspaceId == WorkspaceId.Method && isVariableAction)
			{
				isAssociatedWithParentMethod = true;
			}

			CreateNewWorkspaceAndContext(context, isAssociatedWithParentMethod, workspaceHandle, out WorkspaceHandle tempWorkspaceHandle, out CallHandleContext tempContext);

			// The definition is looked up with the temporary context and then rewritten by
			// `_actionModifier`, so the logged and started definition is the modified one.
			string actionDefinition = _eddService.GetActionDefinition(invokeActionSpecifier.ReferenceIdentifier, tempContext);
			actionDefinition = _actionModifier.Modify(invokeActionSpecifier.ReferenceIdentifier, tempContext.Context, actionDefinition);
			// A new Guid per call gives each invocation a distinct `ActionId`, which is returned
			// in the result and stored in the table entry.
			Guid actionIdentifier = Guid.NewGuid();
			ActionId actionId = new ActionId(actionIdentifier.ToString());
			_logger.Log(new LogEntry(
			                         string.Format("Execute User Action Definition: {0} ", actionDefinition),
			                         new List<string>() { "General", "BuiltinSupport" },
			                         TraceEventType.Information));

			lock (_communicationsLock)
			{
				// Communication is locked at most once across concurrent actions. If
				// `LockCommunication` fails, the flag stays false and the action still proceeds.
				if (!_isCommunicationLocked && _workspaceDirector.LockCommunication(tempContext).IsSuccessful)
				{
					_isCommunicationLocked = true;
				}
			}

			lock (_runningActionTable)
			{
				// The count is compared before this call's entry is added. For example, with an
				// empty table and `_inputRequestCount` of 0, the first action pauses polling. A
				// second one finds a count of 1 and does not pause it again.
				if (_runningActionTable.Count == _inputRequestCount)
				{
					_dynamicVariableScheduler.PausePolling();
				}
			}

			// Filled by the `StartAction`/`StartVariableAction` out parameter and then passed by
			// ref into the table entry.
			object handle = null;

			if (isVariableAction)
			{
				IdedValueItemReferenceIdentifier actionReferenceIdentifier = ExtractVariableReferenceIdentifier(invokeActionSpecifier.ReferenceIdentifier);
				object value = null;

				// A failed read is logged as a warning and leaves `value` null. The variable
				// action is still started, with that null value.
				try
				{
					GetValueSpecifier spec = new GetValueSpecifier(actionReferenceIdentifier, tempWorkspaceHandle, invokeActionSpecifier.Context);
					// `End` is called right after `Begin`, so this read blocks the current thread;
					// the empty callback is never needed.
					IAsyncResult result = _workspaceDirector.BeginGetUnscaledValue(spec, tempContext, obj => { }, null);
					value = _workspaceDirector.EndGetUnscaledValue(result).Data;
				}
				catch (Exception ex)
				{
					LogEntry entry = new LogEntry(
					                              message: "Unhandled exception occurred while getting a value for a Variable Action.",
					                              categoriesToLog: new List<string>() { "General", "BuiltinSupport" },
					                              properties: null,
					                              severity: TraceEventType.Warning);

					entry.ExtendedProperties.Add("Exception", ex);
					if (_logger.ShouldLog(entry))
					{
						_logger.Log(entry);
					}
				}

				// Type and size come from the EDD description of the variable; `Size` is cast to
				// uint for the start call.
				ParameterTypeAndSize parameterTypeAndSize = _eddService.GetParameterTypeAndSize(actionReferenceIdentifier, tempContext);

				lock (_runningActionTable)
				{
					// Disposal is checked again because the lock was released during the value
					// read and type lookup.
					if (_disposed)
					{
						asyncResult.SetAsCompleted(new InvokeActionResult(null, new ConfigurationStatus(ConfigurationStatusCode.ObjectDisposed)), null, true);
						return asyncResult;
					}

					IWrapperActionCallback wrapperCallback = _eddService.StartVariableAction(actionReferenceIdentifier, actionDefinition,
					                                                                          tempContext,
					                                                                          this, out handle, value,
					                                                                          parameterTypeAndSize.Type,
					                                                                          (uint)parameterTypeAndSize.Size);
					ActionTableEntry newActionEntry = new AsyncVariableActionTableEntry(tempContext, tempWorkspaceHandle, actionId, invokeActionSpecifier.ActionCallback,
					                                                                    invokeActionSpecifier.ActionCallbackState, ref handle, actionReferenceIdentifier,
					                                                                    workspaceHandle, _logger,
					                                                                    CreateReference(actionReferenceIdentifier, tempContext),
					                                                                    0, workspaceHandle, localActionType, invokeActionSpecifier.ReferenceIdentifier,
					                                                                    wrapperCallback);
					newActionEntry.IsValueActionOfAParentMethod = isAssociatedWithParentMethod;
					_runningActionTable.Add(newActionEntry);
				}
			}
			else if (invokeActionSpecifier.IsPostCommitAction)
			{
				try
				{
					// The cast throws if the reference is not an `IdedItemReferenceIdentifier`.
					// That exception, like any from starting the action, is logged as an error
					// below and rethrown to the caller.
					IdedItemReferenceIdentifier actionItemId = (IdedItemReferenceIdentifier)invokeActionSpecifier.ReferenceIdentifier;

					lock (_runningActionTable)
					{
						if (_disposed)
						{
							asyncResult.SetAsCompleted(new InvokeActionResult(null, new ConfigurationStatus(ConfigurationStatusCode.ObjectDisposed)), null, true);
							return asyncResult;
						}

						IWrapperActionCallback wrapperCallback = _eddService.StartAction(actionItemId, actionDefinition, tempContext, this, out handle);
						ActionTableEntry newActionEntry = new PostCommitActionTableEntry(tempContext, tempWorkspaceHandle, actionId, invokeActionSpecifier.ActionCallback,
						                                                                 invokeActionSpecifier.ActionCallbackState, ref handle, CreateReference(actionItemId, tempContext),
						                                                                 bitValue, workspaceHandle, localActionType, invokeActionSpecifier.ReferenceIdentifier,
						                                                                 wrapperCallback);
						_runningActionTable.Add(newActionEntry);
					}
				}
				catch (Exception ex)
				{
					LogEntry entry = new LogEntry(
					                              message: "Unhandled exception occurred while executing the (burn_eeprom) Post Commit Action.",
					                              categoriesToLog: new List<string> { "General", "BuiltinSupport" },
					                              properties: null,
					                              severity: TraceEventType.Error);

					entry.ExtendedProperties.Add("Exception", ex);
					if (_logger.ShouldLog(entry))
					{
						_logger.Log(entry);
					}

					throw;
				}
			}
			else
			{
				// User and bit actions must check in the Action activity first. If check-in fails,
				// the result carries the new `ActionId` and that status, and nothing is started or
				// added to the table.
				Status status = _workspaceDirector.ConfigActivityManager.CheckInActivity(ConfigActivity.Action);

				if (!status.IsSuccessful)
				{
					InvokeActionResult failedResult = new InvokeActionResult(actionId, status);
					asyncResult.SetAsCompleted(failedResult, null, true);
					return asyncResult;
				}

				try
				{
					IdedItemReferenceIdentifier actionItemId;

					// A bit action's reference is reduced to its variable reference before
					// starting. Other references are cast directly and throw if they are of
					// another type.
					if (localActionType == ActionTypeEnum.BitAction)
					{
						actionItemId = ExtractVariableReferenceIdentifier(invokeActionSpecifier.ReferenceIdentifier);
					}
					else
					{
						actionItemId = (IdedItemReferenceIdentifier)invokeActionSpecifier.ReferenceIdentifier;
					}

					lock (_runningActionTable)
					{
						if (_disposed)
						{
							asyncResult.SetAsCompleted(new InvokeActionResult(null, new ConfigurationStatus(ConfigurationStatusCode.ObjectDisposed)), null, true);
							return asyncResult;
						}

						// Snapshot of each config change counter reference id and whether its
						// counter is current, taken before the action starts and handed to the
						// entry. Currency is checked with the caller's original context, not the
						// temporary one. A duplicate id would make `Add` throw, and the catch
						// below handles that.
						var actionValueIdSet = new Dictionary<IdedValueItemReferenceIdentifier, bool>();

						if (_workspaceDirector.GetConfigChangeCounterRefIds(tempContext, new List<IdedValueItemReferenceIdentifier>(), out List<IdedValueItemReferenceIdentifier> configChangeRefIds))
						{
							foreach (IdedValueItemReferenceIdentifier valueId in configChangeRefIds)
							{
								bool isCurrent = _workspaceDirector.IsCccCurrent(context, valueId);
								actionValueIdSet.Add(valueId, isCurrent);
							}
						}

						IWrapperActionCallback wrapperCallback = _eddService.StartAction(actionItemId, actionDefinition, tempContext, this, out handle);
						var inputRequestEntry = new UserActionTableEntry(tempContext, tempWorkspaceHandle, actionId, invokeActionSpecifier.ActionCallback,
						                                                 invokeActionSpecifier.ActionCallbackState, ref handle, CreateReference(actionItemId, tempContext),
						                                                 bitValue, workspaceHandle, localActionType, invokeActionSpecifier.ReferenceIdentifier,
						                                                 wrapperCallback, actionValueIdSet);
						_runningActionTable.Add(inputRequestEntry);
					}
				}
				catch (Exception)
				{
					// Undoes the earlier check-in on any failure so the Action activity stays
					// balanced, then rethrows the original exception.
					_workspaceDirector.ConfigActivityManager.CheckOutActivity(ConfigActivity.Action);
					throw;
				}
			}

			// Success here only means the action was started and registered. Completion is
			// reported later through the callback and state stored in the table entry.
			InvokeActionResult applyResult = new InvokeActionResult(actionId, new ConfigurationStatus());
			asyncResult.SetAsCompleted(applyResult, null, true);
			return asyncResult;
		}
	}
}
