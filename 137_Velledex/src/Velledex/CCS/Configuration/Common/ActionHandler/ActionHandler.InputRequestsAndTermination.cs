using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Common.Actions;

namespace Velledex.CCS.Configuration.Common.ActionHandler
{
    /// <summary>
    /// Supports the ability of an EDD to exceute a method.
    /// </summary>
    public partial class ActionHandler : IActionHandler, IDisposable
    {
        #region Methods

        #region INternal methods

        /// <summary>
        /// Each EDD object requires an IActionHandler. This method is called to resolve the value request.
        /// </summary>
        /// <param name="context">A reference to the a structure that holds the context info about this particular call.</param>
        /// <param name="prompt">the string that will be presented to the user to guide their actions.</param>
        /// <param name="nSize">The length of the input that will be accepted. If this parameter is zero the UI should not
        /// limit the size of the input</param>
        /// <param name="nType">differentiates between string input (zero) and binary input (non-zero)</param>
        /// <param name="value">The current value of the item</param>
        /// <param name="valueCallback">A reference that is set to a value callback that will receive the response of the request.</param>
        public void InputRequest(CallHandleContext context, string prompt, uint nSize, InputRequestValueType nType, object value, ref IUIBuiltinCallback valueCallback)
        {
            // Looks up the running action by call handle; a request for a call with no running
            // action would fail at the first member access below.
            ActionTableEntry actionTableEntry;
            var actionState = ActionStateEnum.AlreadyActive;
            FindActionTableEntry(context, out actionTableEntry);

            // A method that is being aborted can still prompt, so the request is sent as
            // Cancelling instead of AlreadyActive to let the UI tell the two apart.
            if (actionTableEntry.Aborting)
            {
                actionState = ActionStateEnum.Cancelling;
            }

            // The sequence number is raised before each UI request so every request and the final
            // end-of-action report carry a strictly increasing number for the same action.
            actionTableEntry.UiRequsetCallSequenceNumber++;
            var configSpec = new InputRequestConfigureSpecifier(_view.SystemId, context.Context, actionTableEntry.ActionId, actionTableEntry.UiRequsetCallSequenceNumber, actionState, actionTableEntry.UiCallbackState,
                prompt, nSize, nType,
                value, new ValueResponseConfigureCallback(ref valueCallback,nType, _logger, this, context), actionTableEntry.ActionContextReference, actionTableEntry.ActionContextBit, actionTableEntry.ActionContextWorkspaceHandle, actionTableEntry.ActionType);

            // The entry is put into the waiting state before the UI is called, so a response that
            // arrives during the call already finds the action waiting.
            EnterWaitingForFeedbackRequests(ref actionTableEntry);
            actionTableEntry.UiCallback.InputRequest(configSpec);
            return;
        }

        /// <summary>
        /// Each EDD object requires an IActionHandler. This method is called to resolve the value request.
        /// </summary>
        /// <param name="context">A reference to the a structure that holds the context info about this particular call.</param>
        /// <param name="prompt">the string that will be presented to the user to guide their actions.</param>
        /// <param name="idedParameterItemReferenceIdentifier">The IdedItemReferenceIdentifier that identifies the Parameter underlying the value.</param>
        /// <param name="valueCallback">A reference that is set to a value callback that will receive the response of the request.</param>
        public void ParameterInputRequest(CallHandleContext context, string prompt, IdedItemReferenceIdentifier idedParameterItemReferenceIdentifier, ref IUIBuiltinCallback valueCallback)
        {
            // The parameter reference is built before the table lookup, so it is created even when
            // the action turns out to be aborting.
            var deviceReference = CreateReference(idedParameterItemReferenceIdentifier, context);

            ActionTableEntry actionTableEntry;
            FindActionTableEntry(context, out actionTableEntry);
            var actionState = ActionStateEnum.AlreadyActive;

            if (actionTableEntry.Aborting)
            {
                actionState = ActionStateEnum.Cancelling;
            }

            actionTableEntry.UiRequsetCallSequenceNumber++;
            var specifier = new ParameterInputRequestConfigureSpecifier(_view.SystemId, context.Context, actionTableEntry.ActionId,
                actionTableEntry.UiRequsetCallSequenceNumber, actionState, actionTableEntry.UiCallbackState, prompt, deviceReference,
                actionTableEntry.WorkspaceHandle,
                new ParameterInputActionResponseConfigureCallback(ref valueCallback,this, context), actionTableEntry.ActionContextReference, actionTableEntry.ActionContextBit, actionTableEntry.ActionContextWorkspaceHandle, actionTableEntry.ActionType);

            // Same order as in InputRequest: the entry waits for feedback first, and only then is
            // the UI asked.
            EnterWaitingForFeedbackRequests(ref actionTableEntry);
            actionTableEntry.UiCallback.ParameterInputRequest(specifier);
        }


        private List<SelectionConfigureItem> CreateSelectionList(string sSelections)
        {

            var selectionList = new List<SelectionConfigureItem>();
            // A trailing separator would otherwise yield an empty last item; only trailing
            // semicolons are removed, so "a;;b" still gives an empty middle entry. Example:
            // "On;Off;" gives "On" at index 0 and "Off" at index 1.
            sSelections = sSelections.TrimEnd(';');
            var selections = sSelections.Split(';');
            for (uint i = 0; i < selections.Count(); i++)
            {
                selectionList.Add(new SelectionConfigureItem(selections[i],i));
            }
            return selectionList;
        }


        /// <summary>
        /// Determines whether a method wants to modify a parameter for the parent method of this config
        /// </summary>
        /// <param name="context">The context of the call whose running action is looked up.</param>
        /// <returns>True if a running action exists for the call and it is a value action of a parent method;
        /// otherwise false.</returns>
        public bool IsValueActionOfAParentMethod(CallHandleContext context)
        {
            ActionTableEntry runningActionEntry;
            FindActionTableEntry(context, out runningActionEntry);
            // A call with no running action is treated as not belonging to a parent method.
            if (runningActionEntry != null)
            {
                return runningActionEntry.IsValueActionOfAParentMethod;
            }

            return false;
        }

        #endregion //Internal methods

        #region private methods

        private void FindActionTableEntry(CallHandleContext context, out ActionTableEntry actionTableEntry)
        {
            // We lock the running action table to prevent concurrent access by multiple devices.
            actionTableEntry = null;
            lock (_runningActionTable)
            {
                foreach (var runningActionEntry in _runningActionTable)
                {
                    // Entries are matched on the call handle alone; the first match wins if two
                    // entries share a handle.
                    if (runningActionEntry.Context.CallHandle == context.CallHandle)
                    {
                        actionTableEntry = runningActionEntry;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Ends the action for the call, reports it and drops it from the table. Nothing happens if
        /// no entry has the call handle.
        /// </summary>
        private void LeaveAction(CallHandleContext context)
        {
            ActionTableEntry actionTableEntry;

            // We lock the running action table to prevent concurrent access by multiple devices and
            // when we are storing a new entry.
            lock (_runningActionTable)
            {
                int runningActionIndex = 0;

                while (runningActionIndex < _runningActionTable.Count)
                {
                    actionTableEntry = _runningActionTable[runningActionIndex];
                    {
                        if (actionTableEntry.Context.CallHandle == context.CallHandle)
                        {
                            // User actions checked the built-in method activity out at start, so
                            // it is checked back in here before the action ends.
                            if (actionTableEntry is UserActionTableEntry)
                            {
                                _workspaceDirector.ConfigActivityManager.CheckOutActivity(ConfigActivity.BuiltInMethodConfiguration);
                            }

                            // The end report takes the next sequence number, so it always comes
                            // after the last UI request.
                            actionTableEntry.UiRequsetCallSequenceNumber++;
                            actionTableEntry.EndAction(_callContextManager, _workspaceDirector, _eddService,
                                actionTableEntry.UiRequsetCallSequenceNumber, actionTableEntry.Context, _view.SystemId);
                            // Runs inside the table lock, and the index is still valid because
                            // nothing removes entries before this call. The wrapper callback is
                            // disposed only after the entry is removed.
                            FinalizeActionTermination(runningActionIndex, context);
                            ((IDisposable)actionTableEntry.WrapperCallback).Dispose();
                            break;
                        }
                    }
                    ++runningActionIndex;
                }
            }
        }

        private void FinalizeActionTermination(int runningActionIndex, CallHandleContext context)
        {
            // These values are read before RemoveAt, since the entry and its index are no longer
            // valid after it is removed.
            var actionType = _runningActionTable[runningActionIndex].ActionType;
            var workspaceId = _runningActionTable[runningActionIndex].WorkspaceHandle;
            var wrapperIsParent = _runningActionTable[runningActionIndex].IsValueActionOfAParentMethod;

            // Test if the choosen ActionType is one of the Supported Notification ActionTypes
            if (IsThisASupportedNotificationActionType(actionType) && ActionHandlerIsOnline())
            {
                bool locked;
                var abortType = _runningActionTable[runningActionIndex].AbortType;
                var methodReferenceIdentifier = (IdedNonValueItemReferenceIdentifier) _runningActionTable[runningActionIndex]
                    .MethodReferenceIdentifier;
                // The method's symbol name comes from the last element of the attribute key, which
                // names the method item itself.
                var methodIdentifier = _eddService.GetSymbolNameFromItemId(new ItemId(methodReferenceIdentifier.AttributeAccessKey.KeyElements.Last().ItemId), context);
                var completionStatusQuery = new EddAttributesSpecifier(methodReferenceIdentifier,
                    new List<AttributeSpecifier>
                    {
                        new AttributeSpecifier(AttributeNameEnum.CompletionStatus)
                    }, context);
                var result = _eddService.GetAttributes(completionStatusQuery).FirstOrDefault();

                string methodCompletionStatus = string.Empty;
                // An empty completion status is sent when the attribute read fails or gives no
                // value.
                if (result?.Value !=null && result.Status.IsSuccessful)
                {
                    methodCompletionStatus = result.Value.ToString();
                }

                var actionCompleteEvent = new ActionCompleteEvent(context.Context, _view, methodIdentifier, methodCompletionStatus, methodReferenceIdentifier, abortType, _runningActionTable[runningActionIndex].ActionType);
                var deviceConfigChangeStatus = false;
                Dictionary<IdedValueItemReferenceIdentifier, bool> cccCounterStatusList = null;

                // Only user actions carry changed parameter values and change counter states;
                // other actions report the event with an empty value list.
                var userActionTableEntry = _runningActionTable[runningActionIndex] as UserActionTableEntry;
                if (userActionTableEntry != null)
                {
                    cccCounterStatusList = userActionTableEntry.CccStatusList;
                    actionCompleteEvent.ParameterValues.AddRange(_runningActionTable[runningActionIndex].ParameterChangedValues);

                    // Commit CCC value for these variables based on the list of variables generated during the 
                    // method.
                    if (actionCompleteEvent.ParameterValues.Any() && cccCounterStatusList != null)
                    {
                        var configChangeParameters = new List<IdedValueItemReferenceIdentifier>();
                        foreach (var valuePair in actionCompleteEvent.ParameterValues)
                        {
                            configChangeParameters.Add(valuePair.ParameterId);
                        }

                        List<IdedValueItemReferenceIdentifier> counterReferences;
                        if (_workspaceDirector.GetConfigChangeCounterRefIds(context, configChangeParameters, out counterReferences))
                        {
                            foreach (var item in counterReferences)
                            {
                                ParameterValue counterValue;
                                // A counter is added only if its state is locked and it can be
                                // read. One such counter is enough to raise the counter change
                                // notice after the report.
                                if (cccCounterStatusList.TryGetValue(item, out locked) && locked
                                    && _workspaceDirector.ReadConfigChangeCounter(context, item, out counterValue))
                                {
                                    actionCompleteEvent.ParameterValues.Add(counterValue);

                                    deviceConfigChangeStatus = true;
                                }
                            }
                        }
                    }
                }

                _notificationService.ReportNotification(actionCompleteEvent);

                if (deviceConfigChangeStatus)
                {
                    _configChangeCounterService.NotifyThatCccChanged();
                }
            }

            // Removal comes after the report, so the report can still use the entry.
            _runningActionTable.RemoveAt(runningActionIndex);

            // Polling resumes once the only entries left match the count of pending input
            // requests.
            if (_runningActionTable.Count == _inputRequestCount)
            {
                _dynamicVariableScheduler.ResumePolling();
            }

            // Communication is released only when the last running action ends; the lock keeps the
            // unlock and the flag consistent with code that locks communication.
            if (_runningActionTable.Count == 0)
            {
                lock (_communicationsLock)
                {
                    _workspaceDirector.UnlockCommunication(context);
                    _isCommunicationLocked = false;
                }
            }

            // A value action of a parent method works in the parent's workspace, so that workspace
            // is left in place for the parent.
            if (!wrapperIsParent)
            {
                _workspaceDirector.RemoveWorkspace(workspaceId);
            }
        }

        /// <summary>
        /// Lists the action types that produce a completion notification; every other type is
        /// removed without one.
        /// </summary>
        private bool IsThisASupportedNotificationActionType(ActionTypeEnum actionType)
        {
            switch (actionType)
            {
                case ActionTypeEnum.DeviceConfiguration:
                case ActionTypeEnum.CapsuleUpdate:
                case ActionTypeEnum.WatchdogAction:
                case ActionTypeEnum.BatchSequencerConfiguration:
                case ActionTypeEnum.CommandLineInterface:
                    {
                        return true;
                    }
                case ActionTypeEnum.DeviceSimulation:
                {
                    return true;
                }

                default:
                    {
                        return false;
                    }
            }
        }

        #endregion //private methods

        #endregion //Methods

    }
}
