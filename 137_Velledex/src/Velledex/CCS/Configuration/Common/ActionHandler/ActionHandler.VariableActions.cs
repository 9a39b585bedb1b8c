/*
 * Runs the refresh or post-read actions attached to a variable as one ordered chain.
 * ExecuteVariableActions builds a reference to the variable's action list and asks the EDD service
 * for its children. For each action it creates a workspace and context, starts the action, and
 * registers it in the shared running-action table. It then waits in EndAction and reports the
 * final state through the unsolicited UI callback. Each action's output feeds the next action, and
 * the caller's value is replaced only when the chain ends in success, while dependency recorders
 * bracket the work so circular refreshes can be detected.
 */
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.Fdi.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velledex.CCS.Configuration.Common.ActionHandler
{
    public partial class ActionHandler : IActionHandler, IDisposable
    {
        /// <summary>
        /// Returns true when there are no actions or every action completes. On failure, abort or a
        /// detected cycle, value is left as passed in; valuesSavedByBuiltinSaveValues is always
        /// assigned and collects what builtin saves record during the chain.
        /// </summary>
        public bool ExecuteVariableActions(CallHandleContext parentCallHandleContext, IEnumerable<IdedValueItemReferenceIdentifier> readParameters, VariableActionType variableActionType, WorkspaceHandle workspaceHandle, IdedValueItemReferenceIdentifier idedValueItemReferenceIdentifier, ref object value, out List<KeyValuePair<IdedValueItemReferenceIdentifier, object>> valuesSavedByBuiltinSaveValues)
        {
            // This is the caller's call context. Its DependencyRecorder is the one used for the
            // cycle check and for the outer start and end records, separate from each action's
            // tracking context.
            var callContext = _callContextManager.GetCallContext(parentCallHandleContext.CallHandle);

            bool success = false;
            // Allocated before the early return for a circular dependency, so the out parameter is
            // never null. The same list instance is passed to every action's table entry.
            valuesSavedByBuiltinSaveValues = new List<KeyValuePair<IdedValueItemReferenceIdentifier, object>>();
            // The temporary context is created outside the try, but the outer finally destroys it
            // on every exit path, including the early return at the cycle check.
            var createCallContextResult = _callContextManager.CreateCallContext(_workspaceDirector.GetWorkspace(workspaceHandle), parentCallHandleContext.Context, "temp context for actions");

            switch (variableActionType)
            {
                // The start is recorded before the try so that the circular dependency checker
                // sees this refresh already in progress. Other action types record nothing here.
                case VariableActionType.Refresh:
                    callContext.DependencyRecorder.RecordRefreshActionStart(idedValueItemReferenceIdentifier);
                    break;
                case VariableActionType.Post:
                    callContext.DependencyRecorder.RecordPostReadActionStart(idedValueItemReferenceIdentifier);
                    break;
            }

            try
            {
                // Only refresh actions are checked for cycles. Post-read actions skip this test.
                if (variableActionType == VariableActionType.Refresh && _circularDependencyChecker.CheckForRefreshActionRecordCircularDependency(callContext.DependencyRecorder))
                {
                    _logger.Log(new LogEntry( $"Circular dependency detected when executing refresh action for parameter: {idedValueItemReferenceIdentifier.ToFullString()}  ",new List<string>{"General", "BuiltinSupport"}, System.Diagnostics.TraceEventType.Error)); 
                    return false;
                }

                var actionsReference = CreateVariableActionsReference(idedValueItemReferenceIdentifier, variableActionType);
                var parameterTypeAndSize = _eddService.GetParameterTypeAndSize(idedValueItemReferenceIdentifier, createCallContextResult);
                var childrenSpecifier = new EddChildrenSpecifier(actionsReference, createCallContextResult);
                IEnumerable<EddServiceReference> children = _eddService.GetChildren(childrenSpecifier);
                // Materialised once so that Any and the foreach do not enumerate the EDD children
                // twice.
                var actions = children as IList<EddServiceReference> ?? children.ToList();

                if (!actions.Any())
                {
                    // No actions attached counts as success, and value stays unchanged.
                    success = true;
                }
                else
                {
                    // currentValue carries the chain: for example, if a first action turns 5 into
                    // 6, the second action starts with 6.
                    var currentValue = value;
                    foreach (var action in actions)
                    {
                        // Resolve action type
                        var actionType = ResolveVariableActionType(variableActionType);
                        // Actions run for a variable inside a method workspace are flagged on
                        // their table entry as belonging to a parent method.
                        var isValueActionOfParentMethod = workspaceHandle.WorkspaceId == WorkspaceId.Method;

                        // Each action gets its own workspace and context, and its dependency
                        // records go to that context's recorder.
                        CreateNewWorkspaceAndContext(createCallContextResult, isValueActionOfParentMethod, workspaceHandle, out var newWorkspaceHandle, out var contextToBeUsed);
                        var trackingCallContext = _workspaceDirector.CallContextManager.GetCallContext(contextToBeUsed.CallHandle);

                        switch (variableActionType)
                        {
                            case VariableActionType.Refresh:
                                trackingCallContext.DependencyRecorder.RecordRefreshActionStart(idedValueItemReferenceIdentifier);
                                break;
                            case VariableActionType.Post:
                                trackingCallContext.DependencyRecorder.RecordPostReadActionStart(idedValueItemReferenceIdentifier);
                                break;
                        }

                        try
                        {
                            // readParameters may be null, meaning no extra read dependencies are
                            // recorded for the action.
                            if (readParameters != null)
                            {
                                foreach (var dependentParam in readParameters)
                                {
                                    trackingCallContext.DependencyRecorder.RecordRequestStart(RequestOperation.Read, dependentParam);
                                }
                            }

                            // Create and store action reference
                            var actionId = new ActionId(Guid.NewGuid().ToString());
                            var reference = CreateReference(idedValueItemReferenceIdentifier, contextToBeUsed);
                            // If the definition cannot be resolved, the loop stops with success
                            // false, so value is not updated.
                            success = GetDefinition(idedValueItemReferenceIdentifier, action, contextToBeUsed, out var definition, out var ddItemReferenceIdentifier);
                            if (!success)
                            {
                                break;
                            }

                            _logger.Log(new LogEntry( $"Execute Variable Action \nStart Value:{currentValue}\nDefinition:{definition} ",new List<string>{"General", "BuiltinSupport"}, System.Diagnostics.TraceEventType.Information));

                            // _isCommunicationLocked is only set once LockCommunication succeeds.
                            // A failed attempt leaves it false, and the next action tries again.
                            lock (_communicationsLock)
                            {
                                // Lock communication if needed
                                // We will use the workspace lock to lock communication. FDI is providing a LockCommunication 
                                // on the CallHandleContext which we should be able to use but for some reason the version of FDI that we are
                                // using doesn't properly Lock Communication through the call handle context.  We are going to use the 
                                // call handle directly here.
                                if (!_isCommunicationLocked && _workspaceDirector.LockCommunication(contextToBeUsed).IsSuccessful)
                                {
                                    _isCommunicationLocked = true;
                                }
                            }

                            SynchronousActionTableEntry actionTableEntry;
                            object actionHandle = null;
                            lock (_runningActionTable)
                            {
                                // Polling is paused only when the table count equals
                                // _inputRequestCount. The comparison is made before this action's
                                // entry is added.
                                if (_runningActionTable.Count == _inputRequestCount)
                                {
                                    _dynamicVariableScheduler.PausePolling();
                                }

                                // A post-read action reads the value it must post from the
                                // tracking context, so the value is stored there before the action
                                // starts.
                                if (variableActionType == VariableActionType.Post)
                                {
                                    trackingCallContext.SetValue(idedValueItemReferenceIdentifier, currentValue);
                                }

                                // Starting the action and adding its entry happen under the same
                                // table lock. Other code that takes this lock therefore never sees
                                // the started action without its entry.
                                var wrapperActionCallback = _eddService.StartVariableAction(idedValueItemReferenceIdentifier, definition.ToString(), contextToBeUsed, this, out actionHandle, currentValue, parameterTypeAndSize.Type, (uint)parameterTypeAndSize.Size);
                                actionTableEntry = new SynchronousActionTableEntry(contextToBeUsed, newWorkspaceHandle, actionId, _unsolicitedUiCallback, _unsolicitedUiCallbackState, reference, 0, workspaceHandle, actionType, valuesSavedByBuiltinSaveValues, idedValueItemReferenceIdentifier, ddItemReferenceIdentifier, wrapperActionCallback);
                                actionTableEntry.IsValueActionOfAParentMethod = isValueActionOfParentMethod;
                                _runningActionTable.Add(actionTableEntry);
                            }

                            // EndAction is called outside the table lock, so the table stays
                            // available to other code while the action is running.
                            var actionResult = _eddService.EndAction(actionHandle, contextToBeUsed);
                            var actionState = ActionStateEnum.Completed;
                            // Aborting is read only after EndAction returns. When it is set, the
                            // action's result is discarded, the state is reported as Aborted, and
                            // the chain stops below.
                            if (actionTableEntry.Aborting)
                            {
                                success = false;
                                actionState = ActionStateEnum.Aborted;
                            }
                            else
                            {
                                currentValue = actionResult.Data;
                            }

                            // The sequence number is increased before each state update, so every
                            // UpdateState call for this entry carries a new number.
                            actionTableEntry.UiRequsetCallSequenceNumber++;
                            var stateConfigureSpecifer = new UpdateStateConfigureSpecifer(_view.SystemId, trackingCallContext.Context.Context, actionId, actionTableEntry.UiRequsetCallSequenceNumber, actionState, _unsolicitedUiCallbackState, reference, 0, workspaceHandle, actionType);
                            _unsolicitedUiCallback.UpdateState(stateConfigureSpecifer);

                            _logger.Log(new LogEntry( $"Ending Value: {currentValue}\nCompleted Variable Action with response {success}",new List<string>{"General", "BuiltinSupport"}, System.Diagnostics.TraceEventType.Information));

                            // A failed or aborted action ends the chain, and the remaining actions
                            // are not started.
                            if (!success)
                            {
                                break;
                            }
                        }
                        catch (ObjectDisposedException)
                        {
                            //action was most likely canceled
                            success = false;
                            break;
                        }
                        finally
                        { 
                            // Runs on every path out of the action, including break and
                            // ObjectDisposedException, so each per-action start record gets its
                            // matching end.
                            switch (variableActionType)
                            {
                                case VariableActionType.Refresh:
                                    trackingCallContext.DependencyRecorder.RecordRefreshActionEnd(idedValueItemReferenceIdentifier);
                                    break;
                                case VariableActionType.Post:
                                    trackingCallContext.DependencyRecorder.RecordPostReadActionEnd(idedValueItemReferenceIdentifier);
                                    break;
                            }
                        }
                    }

                    // success here holds the last executed action's result. When it is true, every
                    // action in the chain completed, and the final chained value is copied back to
                    // the caller.
                    if (success)
                    {
                        value = currentValue;
                    }
                }
            }
            catch (ObjectDisposedException)
            {
                //action was most likely canceled
                success = true;
            }
            finally
            {
                // Matches the start record made before the try on the caller's recorder, whichever
                // way the method exits.
                switch (variableActionType)
                {
                    case VariableActionType.Refresh:
                        callContext.DependencyRecorder.RecordRefreshActionEnd(idedValueItemReferenceIdentifier);
                        break;
                    case VariableActionType.Post:
                        callContext.DependencyRecorder.RecordPostReadActionEnd(idedValueItemReferenceIdentifier);
                        break;
                }

                _callContextManager.DestroyCallContext(createCallContextResult.CallHandle, "removing temp context for actions");
            }

            return success;
        }

        /// <summary>
        /// Builds the key of the variable's action list by appending one element, whose type comes
        /// from the action type and whose index is 0, to the variable's value key. For example, key
        /// elements [A, B] become [A, B, (actionType, 0)], wrapped as an attribute keyword
        /// reference.
        /// </summary>
        private DdItemReferenceIdentifier CreateVariableActionsReference(IdedValueItemReferenceIdentifier idedValueItemReferenceIdentifier, VariableActionType variableActionType)
        {
            // Parse the reference
            var elements = idedValueItemReferenceIdentifier.ValueAccessKey.KeyElements.ToList();
            var variableActiontTypeResolver = new VariableActionTypeResolver();
            var actionTypeEnum = variableActiontTypeResolver.ResolveToItemTypeEnum(variableActionType);
            var referenceIdentifierElement = new ReferenceIdentifierElement(actionTypeEnum, 0);
            elements.Add(referenceIdentifierElement);
            
            // Create the reference
            var key = new CompoundKey(elements);
            var reference = new AttributeKeywordReferenceIdentifier(actionTypeEnum, key);
            return reference;
        }

        /// <summary>
        /// Works like CreateVariableActionsReference, but starts from an item's attribute key and
        /// resolves the element type through the static ActionTypeResolver from an ActionTypeEnum.
        /// </summary>
        private static DdItemReferenceIdentifier CreateActionsReference(IdedItemReferenceIdentifier idedItemReferenceIdentifier, ActionTypeEnum actionType)
        {
            // Parse the reference
            var elements = idedItemReferenceIdentifier.AttributeAccessKey.KeyElements.ToList();
            var itemTypeEnum = ActionTypeResolver.ResolveToItemTypeEnum(actionType);
            var referenceIdentifierElement = new ReferenceIdentifierElement(itemTypeEnum, 0);
            elements.Add(referenceIdentifierElement);

            // Create the reference
            var key = new CompoundKey(elements);
            var reference = new AttributeKeywordReferenceIdentifier(itemTypeEnum, key);
            return reference;
        }
    }
}
