/*
 * Classifies an action reference by walking the elements of its attribute access key, and also
 * completes and cancels actions and forwards variable-access actions. IsAVariableAction,
 * IsABitAction and ExtractVariableReferenceIdentifier each cast the reference to
 * IDdAttributeAccessIdentifier and read the same key elements in order. EndInvokeAction finishes
 * an asynchronous invocation. CancelAction finds a running entry in the shared _runningActionTable
 * under its lock, cancels it through the EDD service and finalizes its termination.
 * ExecuteVariableActionsOnAccess passes straight through to ExecuteVariableActions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Threading.Interfaces;
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.Configuration.Constants;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;

namespace Velledex.CCS.Configuration.Common.ActionHandler
{
    public partial class ActionHandler : IActionHandler, IDisposable
    {
        /// <summary>
        /// Works in two passes. The first requires an owning element of type Variable, ValueArray,
        /// Record or List, and returns false with actionType None if there is none. The second maps
        /// the first recognised action element to an ActionTypeEnum and returns true. For example,
        /// [Variable, PostWriteActions] yields Write.
        /// </summary>
        private bool IsAVariableAction(DdItemReferenceIdentifier actionReferenceIdentifier, out ActionTypeEnum actionType)
        {
            bool hasActionOwner = false;
            bool result = false;
            actionType = ActionTypeEnum.None;
            // An explicit cast, so a reference that does not implement
            // IDdAttributeAccessIdentifier throws InvalidCastException.
            var access = (IDdAttributeAccessIdentifier)actionReferenceIdentifier;
            foreach (var element in access.AttributeAccessKey.KeyElements)
            {
                switch (element.ItemType)
                {
                    case ItemTypeEnum.Variable:
                    case ItemTypeEnum.ValueArray:
                    case ItemTypeEnum.Record:
                    case ItemTypeEnum.List:
                        hasActionOwner = true;
                        break;
                    default:
                        break;
                }

                // One owning element is enough, so the scan stops at the first one.
                if (hasActionOwner)
                {
                    break;
                }
            }

            if (!hasActionOwner)
            {
                return false;
            }

            // Key order decides the result: [Variable, Action, PostReadActions] yields Method,
            // because Action comes first.
            foreach (var element in access.AttributeAccessKey.KeyElements)
            {
                switch (element.ItemType)
                {
                    case ItemTypeEnum.Action:
                        actionType = ActionTypeEnum.Method;
                        result = true;
                        return result;
                    case ItemTypeEnum.PostWriteActions:
                        actionType = ActionTypeEnum.Write;
                        result = true;
                        return result;
                    case ItemTypeEnum.PostReadActions:
                        actionType = ActionTypeEnum.Read;
                        result = true;
                        return result;
                    case ItemTypeEnum.PreReadActions:
                        actionType = ActionTypeEnum.ReadResponse;
                        result = true;
                        return result;
                    case ItemTypeEnum.PreWriteActions:
                        actionType = ActionTypeEnum.WriteResponse;
                        result = true;
                        return result;
                    case ItemTypeEnum.CommandType:
                        actionType = ActionTypeEnum.Command;
                        result = true;
                        return result;
                    case ItemTypeEnum.CommandRequestType:
                        actionType = ActionTypeEnum.CommandResponse;
                        result = true;
                        return result;
                    case ItemTypeEnum.CommandResponseType:
                        actionType = ActionTypeEnum.CommandComplete;
                        result = true;
                        return result;
                    case ItemTypeEnum.MethodResponseType:
                        actionType = ActionTypeEnum.MethodInvokeComplete;
                        result = true;
                        return result;
                    default:
                        break;
                }
            }

            // Reached when an owner exists but no element maps to an action kind, so the method
            // returns true while actionType stays None.
            return true;
        }

        /// <summary>
        /// Reports whether any key element is a Bit. When none is, it returns false and a context
        /// of 0.
        /// </summary>
        private bool IsABitAction(DdItemReferenceIdentifier actionReferenceIdentifier, out uint bitActionContext)
        {
            var result = false;
            bitActionContext = 0;
            var access = (IDdAttributeAccessIdentifier)actionReferenceIdentifier;
            // The loop never breaks, so with several Bit elements the ItemId of the last one is
            // reported.
            for (int i = 0; i < access.AttributeAccessKey.KeyElements.Count(); i++)
            {
                var part = access.AttributeAccessKey.KeyElements.ElementAt(i);
                if (part.ItemType != ItemTypeEnum.Bit)
                {
                    continue;
                }
                result = true;
                bitActionContext = part.ItemId;
            }
            return result;
        }

        /// <summary>
        /// Copies the key elements up to and including the first Variable and builds a Variable
        /// reference from that prefix. For example, [Record 5, Variable 9, PostWriteActions 2]
        /// becomes [Record 5, Variable 9]. With no Variable element the whole key is copied.
        /// </summary>
        private IdedValueItemReferenceIdentifier ExtractVariableReferenceIdentifier(DdItemReferenceIdentifier actionReferenceIdentifier)
        {
            var result = false;
            var parts = new List<ReferenceIdentifierElement>();
            var access = (IDdAttributeAccessIdentifier)actionReferenceIdentifier;
            for (int i = 0; i < access.AttributeAccessKey.KeyElements.Count(); i++)
            {
                var part = access.AttributeAccessKey.KeyElements.ElementAt(i);
                switch (part.ItemType)
                {
                    case ItemTypeEnum.Variable:
                        parts.Add(new ReferenceIdentifierElement(part.ItemType, part.ItemId));
                        result = true;
                        break;
                    default:
                        parts.Add(new ReferenceIdentifierElement(part.ItemType, part.ItemId));
                        break;
                }

                // The check comes after the Add, so the Variable element itself is kept in the
                // prefix.
                if (result)
                {
                    break;
                }
            }
            CompoundKey compoundKey = new CompoundKey(parts);
            ReferenceIdentifierBuilder builder = new ReferenceIdentifierBuilder();
            // The access key is built from the original action reference together with the trimmed
            // compound key.
            return builder.MakeFullValueReferenceIdentifier(ItemTypeEnum.Variable, compoundKey, builder.MakeFullValueAccessKey(actionReferenceIdentifier, compoundKey));
        }

        /// <summary>
        /// Accepts only an AsyncResult&lt;InvokeActionResult&gt;. Any other object, and also null
        /// (since the is test is false for null), raises a StatusException with InvalidArgument.
        /// </summary>
        public InvokeActionResult EndInvokeAction(IAsyncResult asyncResult)
        {
            if (!(asyncResult is AsyncResult<InvokeActionResult>))
            {
                throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.InvalidArgument));
            }
            InvokeActionResult result = ((AsyncResult<InvokeActionResult>)asyncResult).EndInvoke();
            // Logs the completion status at Information level under the General and BuiltinSupport
            // categories.
            _logger.Log(new LogEntry(String.Format("Completed User Action with response {0} ", result.Status.StatusData), new List<string> { "General", "BuiltinSupport" }, TraceEventType.Information));
            return result;
        }
        /// <summary>
        /// Searches the running-action table under its lock for the entry whose ActionId equals the
        /// requested RunningActionId. The first match is cancelled and a default
        /// ConfigurationStatus result is returned.
        /// </summary>
        public CancelActionResult CancelAction(CancelActionSpecifier cancelActionSpecifier, CallHandleContext context)
        {
            lock (_runningActionTable)
            {
                for (int index = 0; index < _runningActionTable.Count; ++index)
                {
                    ActionTableEntry table = _runningActionTable[index];
                    // For user action entries, the UserAction configuration activity is also
                    // checked out before the cancel is sent.
                    if (table is UserActionTableEntry && table.ActionId == cancelActionSpecifier.RunningActionId)
                    {
                        _workspaceDirector.ConfigActivityManager.CheckOutActivity(ConfigActivity.UserAction);
                    }
                    if (table.ActionId == cancelActionSpecifier.RunningActionId)
                    {
                        // The entry's sequence number is raised first, so the cancel request
                        // carries a new number rather than the one from the previous call.
                        table.UiRequsetCallSequenceNumber++;
                        table.CancelAction(_eddService, table.UiRequsetCallSequenceNumber, context, _view.SystemId);
                        // Finalization gets the matched index while the lock is still held. The
                        // return that follows ends the loop, so at most one entry is cancelled per
                        // call.
                        FinalizeActionTermination(index, context);
                        CancelActionResult cancelActionResult = new CancelActionResult(new ConfigurationStatus());
                        return cancelActionResult;
                    }
                }
            }
            // Reached only when no entry matched, after the lock has been released.
            throw new StatusException(new CCS.Common.Status.Status(StatusCodes.ConfigurationStatusCode.ActionNotFound, StatusType.Error, false));
        }

        /// <summary>
        /// Forwards every argument unchanged to ExecuteVariableActions. Because value is passed by
        /// ref, any change it makes reaches the caller, and the values saved by built-in save calls
        /// come back through the out list.
        /// </summary>
        public bool ExecuteVariableActionsOnAccess(CallHandleContext parentCallContext, IEnumerable<IdedValueItemReferenceIdentifier> readParameters, VariableActionType variableActionType, WorkspaceHandle workspaceHandle, IdedValueItemReferenceIdentifier idedValueItemReferenceIdentifier, ref object value, out List<KeyValuePair<IdedValueItemReferenceIdentifier, object>> valuesSavedByBuiltinSaveValues)
        {
            return ExecuteVariableActions(
                parentCallContext,
                readParameters,
                variableActionType,
                workspaceHandle,
                idedValueItemReferenceIdentifier,
                ref value,
                out valuesSavedByBuiltinSaveValues);
        }
    }
}
