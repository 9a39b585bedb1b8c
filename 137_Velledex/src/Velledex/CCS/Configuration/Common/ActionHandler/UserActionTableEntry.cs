/*
 * Tracks one running user action through the async handle of its wrapper method, in the same way
 * as the post-commit entry. CancelAction asks eddService to cancel the method and reports
 * Cancelled to the UI callback. EndAction collects the outcome and reports Succeeded, or Cancelled
 * when the method was aborted. The entry also carries a dictionary from value-item reference ids
 * to flags, which it only stores and exposes through CccStatusList.
 */
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.Fdi.Core;
using System.Collections.Generic;

namespace Velledex.CCS.Configuration.Common.ActionHandler
{
    public class UserActionTableEntry : ActionTableEntry
    {
        /// <summary>
        /// Kept by reference, not copied, so the caller and users of CccStatusList share one
        /// dictionary; readonly fixes only the reference, not its contents.
        /// </summary>
        private readonly Dictionary<IdedValueItemReferenceIdentifier, bool> _cccStatusList;

        /// <summary>
        /// Opaque handle of the running wrapper method, passed back to eddService for cancel and
        /// end.
        /// </summary>
        public object WrapperMethodAsyncResult { get; private set; }

        /// <summary>
        /// Returns the stored instance itself, so callers can change the entries this action holds.
        /// </summary>
        public Dictionary<IdedValueItemReferenceIdentifier, bool> CccStatusList => _cccStatusList;

        public UserActionTableEntry(
          CallHandleContext context,
          WorkspaceHandle workspaceHandle,
          ActionId actionId,
          IActionConfigureCallback uiCallback,
          object uiCallbackState,
          ref object asyncResult,
          Reference actionContextReference,
          uint actionContextBit,
          WorkspaceHandle actionContextWorkspaceHandle,
          ActionTypeEnum actionType,
          DdItemReferenceIdentifier methodReferenceIdentifier,
          IWrapperActionCallback wrapperCallback,
          Dictionary<IdedValueItemReferenceIdentifier, bool> cccStatusList)
          : base(context, workspaceHandle, actionId, uiCallback, uiCallbackState, actionContextReference, actionContextBit, actionContextWorkspaceHandle, actionType, methodReferenceIdentifier, wrapperCallback)
        {
            // asyncResult is passed by ref but only read, so the entry keeps the handle's value at
            // construction.
            this.WrapperMethodAsyncResult = asyncResult;
            _cccStatusList = cccStatusList;
        }

        public override void CancelAction(
          IEddService eddService,
          uint callSequenceNumber,
          CallHandleContext context,
          SystemId sId)
        {
            // The cancel request goes out first; Cancelled is then reported without checking its
            // outcome.
            eddService.CancelMethod(this.WrapperMethodAsyncResult, context);
            UpdateStateConfigureSpecifer specifer = new UpdateStateConfigureSpecifer(sId, context.Context, this.ActionId, callSequenceNumber, ActionStateEnum.Cancelled, this.UiCallbackState, this.ActionContextReference, this.ActionContextBit, this.ActionContextWorkspaceHandle, this.ActionType);
            this.UiCallback.UpdateState(specifer);
        }

        public override void EndAction(
          ICallContextManager callContextManager,
          IWorkspaceDirector workspaceDirector,
          IEddService eddService,
          uint callSequenceNumber,
          CallHandleContext context,
          SystemId sId)
        {
            // Starts as Succeeded and only an Aborted result changes it: Aborted false reports
            // Succeeded, Aborted true reports Cancelled.
            ActionStateEnum action = ActionStateEnum.Succeeded;
            // EndAction on the wrapper handle is what gathers the method's result; this is the
            // only place the abort outcome is read.
            if (eddService.EndAction(this.WrapperMethodAsyncResult, context).Aborted)
                action = ActionStateEnum.Cancelled;
            UpdateStateConfigureSpecifer specifer = new UpdateStateConfigureSpecifer(sId, context.Context, this.ActionId, callSequenceNumber, action, this.UiCallbackState, this.ActionContextReference, this.ActionContextBit, this.ActionContextWorkspaceHandle, this.ActionType);
            // The stored callback state and action context go back unchanged so the UI can match
            // the update to its action.
            this.UiCallback.UpdateState(specifer);
        }
    }
}
