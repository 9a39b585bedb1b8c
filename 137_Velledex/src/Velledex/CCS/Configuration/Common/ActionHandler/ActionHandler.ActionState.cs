/*
 * Keeps per-action state for running methods in the shared _runningActionTable, where each entry
 * is found by matching its context's CallHandle against the caller's. Abort flags, abort types,
 * response codes, value changes and input waits are written to that matching entry, and the table
 * lock guards the scans and the _inputRequestCount counter. EnterWaitingForFeedbackRequests and
 * LeaveInputRequest are meant to be called in pairs, since together they move the counter that
 * decides when the dynamic variable scheduler polls. GetDynamicAttribute and SetDynamicAttribute
 * instead go through the first attribute resolver found for the item and turn its result into a
 * ConfigurationStatusCode.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.ActionHandler
{
    /// <summary>
    /// The Action Handler is in charge of tracking the actions being run by DD methods. More specifically it has
    /// knowledge of which actions are waiting on an input, have been aborted, have had a UI response code set, and 
    /// have received value changes. 
    /// </summary>
    public partial class ActionHandler : IActionHandler, IDisposable
    {
        /// <summary>
        /// Tells the Action Handler that the action, under which the methods are currently running, should be aborted.
        /// </summary>
        public void SetAbortingFlag(CallHandleContext context)
        {
                lock (_runningActionTable)
                {
                    // Only the first entry with a matching call handle is flagged; if none
                    // matches, the call does nothing.
                    foreach (var actionTableEntry in _runningActionTable)
                    {
                        if (actionTableEntry.Context.CallHandle != context.CallHandle)
                            continue;

                        actionTableEntry.SetAbortingFlag();
                        break;
                    }
                }
        }

        /// <summary>
        /// Tells the Action Handler the reason the action should be aborted.
        /// </summary>
        public void SetAbortType(CallHandleContext context, AbortTypeEnum abortType)
        {
            lock (_runningActionTable)
            {
                foreach (var actionTableEntry in _runningActionTable)
                {
                    // Entries of any other kind are skipped even when their call handle matches,
                    // so only user and menu synchronous actions receive an abort type here.
                    if(!(actionTableEntry is UserActionTableEntry || actionTableEntry is MenuSynchronousActionTableEntry))
                        continue;
                    
                    if (actionTableEntry.Context.CallHandle != context.CallHandle)
                        continue;

                    actionTableEntry.SetAbortedType(abortType);
                    break;
                }
            }
        }

        /// <summary>
        /// Marks this method as waiting for input. Once every running action waits for input, the dynamic variable scheduler resumes polling.
        /// </summary>
        protected void EnterWaitingForFeedbackRequests(ref ActionTableEntry actionTableEntry)
        {
            lock (_runningActionTable)
            {
                actionTableEntry.WaitingForInput = true;
                _inputRequestCount ++;

                // Polling resumes only when every running action waits; e.g. with two running
                // actions the first call brings the count to 1 and nothing happens, and the second
                // brings it to 2 and polling resumes.
                if (_inputRequestCount == _runningActionTable.Count)
                    _dynamicVariableScheduler.ResumePolling();
            }
        }

        /// <summary>
        /// Leaves a particular method from the running action table.
        /// </summary>
        public void LeaveInputRequest(CallHandleContext context)
        {           
            lock (_runningActionTable)
            {
                // The check comes before the decrement so polling pauses exactly when the count
                // leaves the all-waiting state; e.g. with 2 running and 2 waiting, polling pauses
                // and the count drops to 1.
                if (_inputRequestCount == _runningActionTable.Count)
                    _dynamicVariableScheduler.PausePolling();

                // The count drops even when no entry below matches the call handle.
                _inputRequestCount--;

                // There is no break, so every entry sharing the call handle is cleared and sent a
                // state update.
                foreach (var actionTableEntry in _runningActionTable)
                {
                    if (context.CallHandle != actionTableEntry.Context.CallHandle)
                        continue;
                    
                    actionTableEntry.WaitingForInput = false;

                    var actionState = ActionStateEnum.Continue;
                    // An abort flag set earlier by SetAbortingFlag turns this resume into an Abort
                    // report to the UI callback.
                    if (actionTableEntry.Aborting)
                        actionState = ActionStateEnum.Abort;

                    // Incremented before the specifier is built, so each update carries a sequence
                    // number one higher than the last one sent for this action.
                    actionTableEntry.UiRequsetCallSequenceNumber++;
                    var updateStateSpecifier = new UpdateStateConfigureSpecifer(
                        _view.SystemId, 
                        context.Context,
                        actionTableEntry.ActionId,
                        actionTableEntry.UiRequsetCallSequenceNumber,
                        actionState, 
                        actionTableEntry.UiCallbackState, 
                        actionTableEntry.ActionContextReference, 
                        0, 
                        actionTableEntry.ActionContextWorkspaceHandle, 
                        actionTableEntry.ActionType);

                    actionTableEntry.UiCallback.UpdateState(updateStateSpecifier);
                }
            }
        }

        /// <summary>
        /// Get a dynamic variable from the configuration. This method will lock up the thread until the dynamic variable is retrieved.
        /// </summary>
        public ConfigurationStatusCode GetDynamicAttribute(CallHandleContext context, IdedItemReferenceIdentifier referenceIdentifier, AttributeNameEnum attributeName, out object value)
        {
            value = null;
            
            var attributeSpecifiers = new List<AttributeSpecifier> { new AttributeSpecifier(attributeName) };
            // The cast throws InvalidCastException if the identifier is not a
            // DdItemReferenceIdentifier.
            var attributeResolverContainer = new EddAttributesSpecifier((DdItemReferenceIdentifier) referenceIdentifier, attributeSpecifiers, context);
            // Only the first resolver returned is consulted; any others are ignored.
            var resolverContainer = _attributeResolverLocator.GetAttributeResolvers(attributeResolverContainer).FirstOrDefault();
            
            if (resolverContainer == null)
                return ConfigurationStatusCode.ItemNotFound;
            
            var results = resolverContainer.AttributeResolver.GetAttributes(attributeResolverContainer, context);

            if (results == null)
                return ConfigurationStatusCode.ResultNotFound;

            // A null results list and a first result that is not an AttributeResult both map to
            // ResultNotFound; value stays null on every failure path.
            if (!(results.FirstOrDefault() is AttributeResult result))
                return ConfigurationStatusCode.ResultNotFound;

            if (result.Status.IsSuccessful)
            {
                value = result.Value;
                return ConfigurationStatusCode.Success;
            }

            // A failed status whose data is not a ConfigurationStatusCode is reported as
            // MethodException.
            if (!(result.Status.StatusData is ConfigurationStatusCode))
                return ConfigurationStatusCode.MethodException;

            return (ConfigurationStatusCode) result.Status.StatusData;
        }

        /// <summary>
        /// Write a dynamic variable to the configuration
        /// </summary>
        public ConfigurationStatusCode SetDynamicAttribute(CallHandleContext context, IdedItemReferenceIdentifier referenceIdentifier, AttributeNameEnum attributeName, object value)
        {
            var attributeSpecifiers = new List<AttributeSpecifier> { new AttributeSpecifier(attributeName) };
            var attributeResolverContainer = new EddAttributesSpecifier((DdItemReferenceIdentifier) referenceIdentifier, attributeSpecifiers, context);
            var resolverContainer = _attributeResolverLocator.GetAttributeResolvers(attributeResolverContainer).FirstOrDefault();
            
            if (resolverContainer == null)
                return ConfigurationStatusCode.ItemNotFound;

            // A resolver that cannot write is reported as ItemNotFound, the same as having no
            // resolver at all.
            if (resolverContainer.AttributeResolver is IWritableAttributeResolver == false)
                return ConfigurationStatusCode.ItemNotFound;
            
            var writableAttributeResolver = (IWritableAttributeResolver) resolverContainer.AttributeResolver;
            // The write goes into the workspace of the call context registered for this call
            // handle.
            var workspace = _callContextManager.GetCallContext(context.CallHandle).Workspace.WorkspaceHandle;

            var resultStatus = writableAttributeResolver.SetAttribute(new SetAttributeSpecifier((DdItemReferenceIdentifier)referenceIdentifier, workspace, new AttributeSpecifier(attributeName), value, context.Context), context);
        
            if (resultStatus is null)
                return ConfigurationStatusCode.ResultNotFound;

            if (resultStatus.Status.IsSuccessful)
                return ConfigurationStatusCode.Success;

            // Unlike GetDynamicAttribute, unrecognised failure data maps to UnknownStatus here.
            if (!(resultStatus.Status.StatusData is ConfigurationStatusCode))
                return ConfigurationStatusCode.UnknownStatus;

            return (ConfigurationStatusCode) resultStatus.Status.StatusData;
        }

        /// <summary>
        /// Store the communication response code.
        /// </summary>
        public void SetResponseCode(CallHandleContext context, CommunicationResponse communicationResponse, SendRequestPayload sendRequestPayload)
        {
            FindActionTableEntry(context, out var actionTableEntry);
            // Precondition: an action entry must exist for the call handle, as the result is
            // dereferenced directly.
            actionTableEntry.SetResponseCode(communicationResponse, sendRequestPayload);
        }

        /// <summary>
        /// Get the communication response code. Will return false if the response code hasn't been set.
        /// </summary>
        public bool TryGetResponseCode(CallHandleContext context, out CommunicationResponse communicationResponse, out SendRequestPayload sendRequestPayload)
        {
            FindActionTableEntry(context, out var actionTableEntry);
            communicationResponse = actionTableEntry.CommunicationResponse;
            sendRequestPayload = actionTableEntry.SendRequestPayload;

            // Returns true only when both the response and the payload on the entry are non-null.
            if (communicationResponse is null)
                return false;

            if (sendRequestPayload is null)
                return false;

            return true;
        }

        /// <summary>
        /// Store a value change made by the method.
        /// </summary>
        public void StoreMethodValueChange(CallHandleContext context, ParameterValue value)
        {
            FindActionTableEntry(context, out var actionTableEntry);

            // With no entry for the call handle the value change is dropped without error.
            if (actionTableEntry == null)
                return;

            actionTableEntry.AddUpdateValueChange(value);
        }

        public bool GetWaitingForInput(CallHandleContext context)
        {
            bool isWaiting = false;
            lock (_runningActionTable)
            {
                FindActionTableEntry(context, out var actionTableEntry);      
                // Reports false when no entry matches the call handle.
                if(actionTableEntry != null)
                    isWaiting = actionTableEntry.WaitingForInput;
            }
            
            return isWaiting;
        }
    }
}
