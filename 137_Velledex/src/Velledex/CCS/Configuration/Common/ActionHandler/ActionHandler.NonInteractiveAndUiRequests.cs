/*
 * Runs the non-interactive actions attached to an item and passes the engine's UI builtin requests
 * on to the UI callback of the running action. ExecuteNonInteractiveMethodActions reads the action
 * list under a temporary call context. For every action it builds a workspace and context,
 * resolves the definition, starts the action, records an entry in _runningActionTable, waits on
 * EndAction and reports the final state through _unsolicitedUiCallback. The request methods find
 * that entry by call context, choose a state from its Aborting and WaitingForInput flags, raise
 * its UiRequsetCallSequenceNumber and hand a specifier to the entry's UiCallback.
 */
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Configuration.Constants;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.Diagnostics;
using Velledex.CCS.Fdi.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Velledex.CCS.Configuration.Common.ActionHandler
{
	public partial class ActionHandler: IActionHandler, IDisposable
	{
		#region IActionHandler

		public NonInteractiveActionsResult ExecuteNonInteractiveMethodActions(IdedNonValueItemReferenceIdentifier idedNonValueItemReferenceIdentifier, ActionTypeEnum actionType, WorkspaceHandle workspaceHandle, CallHandleContext parentCallHandleContext)
		{
			var nonInteractiveActionsResult = new NonInteractiveActionsResult();
			// The temporary context exists only to read the action list and resolve references;
			// the finally block destroys it on every exit path, including the
			// ObjectDisposedException path.
			var tempcallHandleContext = _callContextManager.CreateCallContext(_workspaceDirector.GetWorkspace(workspaceHandle), parentCallHandleContext.Context, "temp context for actions");
			try
			{
				var idedNonValueItemReference = CreateActionsReference(idedNonValueItemReferenceIdentifier, actionType);
				var actionsCollection = _eddService.GetChildren(new EddChildrenSpecifier(idedNonValueItemReference, tempcallHandleContext));
				// Reuses the result when it is already a list, so the enumerable is not read twice
				// by Any and foreach.
				var actions = (actionsCollection as IList<EddServiceReference>) ?? actionsCollection.ToList();
				if (actions.Any())
				{
					var isValueActionOfAParentMethod = false;
					WorkspaceHandle workspace = null;
					CallHandleContext callHandleContext = null;
					object actionHandle = null;

					foreach (var action in actions)
					{
						string actionString;
						var actionName = action.LookUpFeature(FeatureType.SymbolName);
						IWrapperActionCallback coreWrapperActionCallback;

						// An action without a symbol name still runs, but it is left out of
						// ActionList and is logged with an empty name.
						if (actionName == null)
						{
							actionString = string.Empty;
						}
						else
						{
							actionString = actionName.Value.ToString();
							nonInteractiveActionsResult.ActionList.Add(actionString);
						}

						// True when the caller's workspace is the method workspace; the flag
						// decides how CreateNewWorkspaceAndContext builds the action's workspace
						// and is stored on the table entry.
						isValueActionOfAParentMethod = workspaceHandle.WorkspaceId == WorkspaceId.Method;
						CreateNewWorkspaceAndContext(tempcallHandleContext, isValueActionOfAParentMethod, workspaceHandle, out workspace, out callHandleContext);
						var callContext = _workspaceDirector.CallContextManager.GetCallContext(callHandleContext.CallHandle);

						try
						{
							object nativeValue = null;
							var actionId = new ActionId(Guid.NewGuid().ToString());

							var reference = CreateReference(idedNonValueItemReferenceIdentifier, callHandleContext);
							DdItemReferenceIdentifier idedItemReferenceIdentifier;
							// A missing definition sets InvalidDefinition and stops the loop, so
							// later actions never run; this action's name is already in ActionList
							// by this point.
							if (!GetDefinition(idedNonValueItemReferenceIdentifier, action, callHandleContext, out nativeValue, out idedItemReferenceIdentifier))
							{
								_logger.Log(new LogEntry($"Cannot get Definition for '{actionString}'", new [] { "General", "BuiltinSupport" }, TraceEventType.Error));
								nonInteractiveActionsResult.ConfigurationStatus = new ConfigurationStatus(ConfigurationStatusCode.InvalidDefinition);
								break;
							}

							_logger.Log(new LogEntry(string.Format("Execute NonInteractive Method Action '{0}' \nDefinition:{1} ", actionString, nativeValue), new [] { "General", "BuiltinSupport" }, TraceEventType.Information));
							
							// Only the first successful LockCommunication sets the shared flag;
							// later actions, and other callers holding the same lock, skip the
							// call while the flag is set.
							lock (_communicationsLock)
							{
								if (!_isCommunicationLocked && _workspaceDirector.LockCommunication(callHandleContext).IsSuccessful)
								{
									_isCommunicationLocked = true;
								}
							}

							MenuSynchronousActionTableEntry actionTableEntry;
							lock (_runningActionTable)
							{
								// The count is taken before this action's entry is added. For
								// example, with _inputRequestCount 0 and an empty table, polling
								// pauses for the first action; once one entry exists, a second
								// action no longer triggers a pause.
								if (_runningActionTable.Count == _inputRequestCount)
								{
									_dynamicVariableScheduler.PausePolling();
								}

								// Starting the action and adding its table entry both happen while
								// the table lock is held. The cast throws InvalidCastException
								// when the identifier is not a DdItemReferenceIdentifier.
								coreWrapperActionCallback = _eddService.StartAction((DdItemReferenceIdentifier)idedNonValueItemReferenceIdentifier, nativeValue.ToString(), callHandleContext, this, out actionHandle);
								actionTableEntry = new MenuSynchronousActionTableEntry(callHandleContext, workspace, actionId, _unsolicitedUiCallback, _unsolicitedUiCallbackState, reference, 0, workspaceHandle, actionType, idedItemReferenceIdentifier, coreWrapperActionCallback) { IsValueActionOfAParentMethod = isValueActionOfAParentMethod };
								_runningActionTable.Add(actionTableEntry);
							}

							// Requests raised by the action while it runs reach the methods below
							// with callHandleContext, which is how they find the entry added
							// above.
							var endActionResult = _eddService.EndAction(actionHandle, callHandleContext);
							ActionStateEnum actionState;

							if (endActionResult.Aborted)
							{
								actionState = ActionStateEnum.Aborted;
							}
							else
							{
								actionState = ActionStateEnum.Complete;
							}

							// Overwritten on every pass, so the result carries the abort type of
							// the last action that reached this point.
							nonInteractiveActionsResult.AbortTypeEnum = actionTableEntry.AbortType;
							// Continues the same counter the request methods raise, so the final
							// UpdateState numbers after any info, acknowledgement, delay,
							// selection or uid request sent for this action.
							actionTableEntry.UiRequsetCallSequenceNumber++;

							var specifier = new UpdateStateConfigureSpecifer(_view.SystemId, callContext.Context.Context, actionId, actionTableEntry.UiRequsetCallSequenceNumber, actionState, _unsolicitedUiCallbackState, reference, 0, workspaceHandle, actionType);
							_unsolicitedUiCallback.UpdateState(specifier);

							_logger.Log(new LogEntry($"Completed NonInteractive Method Actions with response ActionStateEnum.{actionState} and AbortTypeEnum.{nonInteractiveActionsResult.AbortTypeEnum}", new [] { "General", "BuiltinSupport" }, TraceEventType.Information));

							// An aborted action ends the sequence, and the remaining actions are
							// not started.
							if (endActionResult.Aborted)
							{
								break;
							}
						}
						catch (ObjectDisposedException)
						{
							// A disposal inside one action stops the loop without changing
							// ConfigurationStatus; only a disposal outside the inner try is
							// reported as CallExplicitlyUnloaded.
							break;
						}
					}
				}
			}
			catch (ObjectDisposedException)
			{
				nonInteractiveActionsResult.ConfigurationStatus = new ConfigurationStatus(ConfigurationStatusCode.ConfigurationStatusCode_CallExplicitlyUnloaded);
			}
			finally
			{
				_callContextManager.DestroyCallContext(tempcallHandleContext.CallHandle, "removing temp context for actions");
			}
			return nonInteractiveActionsResult;
		}


		/// <summary>
		/// Reports Running unless the entry waits for input, in which case it reports Aborting or
		/// WaitingForInput.
		/// </summary>
		public void InfoRequest(CallHandleContext context, string prompt, bool promptUpdate)
		{
			ActionTableEntry entry;
			FindActionTableEntry(context, out entry);
			ActionStateEnum actionstate = ActionStateEnum.Running;

			// A prompt update for an entry that is not waiting for input is dropped, and the
			// sequence number is left unchanged.
			if (promptUpdate && !entry.WaitingForInput)
			{
				return;
			}

			if (entry.WaitingForInput)
			{
				if (entry.Aborting)
				{
					actionstate = ActionStateEnum.Aborting;
				}
				else
				{
					actionstate = ActionStateEnum.WaitingForInput;
				}
			}

			entry.UiRequsetCallSequenceNumber++;
			var specifier = new InfoRequestConfigureSpecifier(_view.SystemId, context.Context, entry.ActionId, entry.UiRequsetCallSequenceNumber, actionstate, entry.UiCallbackState, prompt, promptUpdate, entry.ActionContextReference, entry.ActionContextBit, entry.ActionContextWorkspaceHandle, entry.ActionType);
			entry.UiCallback.InfoRequest(specifier);
		}

		/// <summary>
		/// The engine's callback is wrapped together with this handler and the context, so the
		/// user's acknowledgement can be routed back to the matching action.
		/// </summary>
		public void AcknowledgementRequest(CallHandleContext context, string prompt, ref IUIBuiltinCallback acknowledgeCallback)
		{
			ActionTableEntry entry;
			FindActionTableEntry(context, out entry);
			ActionStateEnum actionstate;
			if (entry.Aborting)
			{
				actionstate = ActionStateEnum.Aborting;
			}
			else
			{
				actionstate = ActionStateEnum.WaitingForInput;
			}

			entry.UiRequsetCallSequenceNumber++;
			var specifier = new AcknowledgementRequestConfigureSpecifier(_view.SystemId, context.Context, entry.ActionId, entry.UiRequsetCallSequenceNumber, actionstate, entry.UiCallbackState, prompt, new SimpleActionResponseConfigureCallback(ref acknowledgeCallback, this, context), entry.ActionContextReference, entry.ActionContextBit, entry.ActionContextWorkspaceHandle, entry.ActionType);
			// The entry enters the waiting-for-feedback step before the specifier reaches the UI
			// callback.
			EnterWaitingForFeedbackRequests(ref entry);
			entry.UiCallback.AcknowledgementRequest(specifier);
		}

		/// <summary>
		/// Follows the same steps as AcknowledgementRequest and passes nDelay through to the UI
		/// unchanged.
		/// </summary>
		public void DelayMessageRequest(CallHandleContext context, string prompt, uint nDelay, ref IUIBuiltinCallback acknowledgeCallback)
		{
			ActionTableEntry entry;
			FindActionTableEntry(context, out entry);
			ActionStateEnum actionstate;
			if (entry.Aborting)
			{
				actionstate = ActionStateEnum.Aborting;
			}
			else
			{
				actionstate = ActionStateEnum.WaitingForInput;
			}

			entry.UiRequsetCallSequenceNumber++;
			var specifier = new DelayMessageRequestConfigureSpecifier(_view.SystemId, context.Context, entry.ActionId, entry.UiRequsetCallSequenceNumber, actionstate, entry.UiCallbackState, prompt, nDelay, new SimpleActionResponseConfigureCallback(ref acknowledgeCallback, this, context), entry.ActionContextReference, entry.ActionContextBit, entry.ActionContextWorkspaceHandle, entry.ActionType);
			EnterWaitingForFeedbackRequests(ref entry);
			entry.UiCallback.DelayMessageRequest(specifier);
		}

		public void SelectionRequest(CallHandleContext context, string prompt, string selections, uint startingValue, ref IUIBuiltinCallback selectionCallback)
		{
			ActionTableEntry entry;
			FindActionTableEntry(context, out entry);
			ActionStateEnum actionstate;
			if (entry.Aborting)
			{
				actionstate = ActionStateEnum.Aborting;
			}
			else
			{
				actionstate = ActionStateEnum.WaitingForInput;
			}

			// The response callback is built before the sequence number is raised, so the number
			// is still raised only once for each request sent.
			var responseCallback = new SelectionResponseConfigureCallback(ref selectionCallback, this, context);

			entry.UiRequsetCallSequenceNumber++;
			// CreateSelectionList turns the raw selections string into the list that the UI shows.
			var specifier = new SelectionRequestConfigureSpecifier(_view.SystemId, context.Context, entry.ActionId, entry.UiRequsetCallSequenceNumber, actionstate, entry.UiCallbackState, prompt,CreateSelectionList(selections), responseCallback, entry.ActionContextReference, entry.ActionContextBit, entry.ActionContextWorkspaceHandle, entry.ActionType);
			EnterWaitingForFeedbackRequests(ref entry);
			entry.UiCallback.SelectionRequest(specifier);
		}

		/// <summary>
		/// Returns false and sends nothing when the parsed list has more than
		/// ConfigConstants.MaxNumberOfMenuItems entries. In that case no table lookup happens and
		/// the sequence number does not change.
		/// </summary>
		public bool UidRequest(CallHandleContext context, IdedItemReferenceIdentifier idedMenuItemReferenceIdentifier, string selections, ref IUIBuiltinCallback selectionCallback)
		{
			ActionTableEntry entry;
			ActionStateEnum actionstate;
			var hasMenuDataProvider = true;
			var selectionList = CreateSelectionList(selections);

			// A list whose count equals the maximum still passes, so the limit itself is accepted.
			if (selectionList.Count <= ConfigConstants.MaxNumberOfMenuItems)
			{
				FindActionTableEntry(context, out entry);
				actionstate = entry.Aborting ? ActionStateEnum.Aborting : ActionStateEnum.WaitingForInput;

				var responseCallback = new SelectionResponseConfigureCallback(ref selectionCallback, this, context);

				entry.UiRequsetCallSequenceNumber++;
				// Unlike the other requests, this one also sends a menu reference built from the
				// given identifier and the entry's own workspace handle.
				var specifier = new UidRequestConfigureSpecifier(_view.SystemId, context.Context, entry.ActionId, entry.UiRequsetCallSequenceNumber, actionstate, entry.UiCallbackState, CreateMenuReference(idedMenuItemReferenceIdentifier, context), entry.WorkspaceHandle, selectionList, responseCallback, entry.ActionContextReference, entry.ActionContextBit, entry.ActionContextWorkspaceHandle, entry.ActionType);
				EnterWaitingForFeedbackRequests(ref entry);
				entry.UiCallback.UidRequest(specifier);
			}
			else
			{
				hasMenuDataProvider = false;
			}

			return hasMenuDataProvider;
        }

		#endregion

    }
}
