/*
 * Tracks one running post-commit action through the async handle of its wrapper method.
 * CancelAction asks eddService to cancel that method and reports Cancelled to the UI callback.
 * EndAction collects the method's outcome and reports Succeeded, or Cancelled when the run was
 * aborted. Both paths build the same update specifier from the fields held by ActionTableEntry,
 * differing only in the state value and the call sequence number passed in.
 */
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.ActionHandler
{
    public class PostCommitActionTableEntry : ActionTableEntry
    {
        /// <summary>
        /// Opaque handle of the running wrapper method; this class never inspects it and only hands
        /// it back to eddService.
        /// </summary>
        public object WrapperMethodAsyncResult { get; private set; }

        public PostCommitActionTableEntry(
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
          IWrapperActionCallback wrapperCallback)
          : base(context, workspaceHandle, actionId, uiCallback, uiCallbackState, actionContextReference, actionContextBit, actionContextWorkspaceHandle, actionType, methodReferenceIdentifier, wrapperCallback)
        {
            // asyncResult is passed by ref but only read, so the entry keeps the value it held at
            // construction and later changes to the caller's variable are not seen.
            this.WrapperMethodAsyncResult = asyncResult;
        }

        public override void CancelAction(
          IEddService eddService,
          uint callSequenceNumber,
          CallHandleContext context,
          SystemId sId)
        {
            // Cancellation is requested first; the Cancelled state is then reported without
            // checking any outcome of the cancel request.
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
            // Succeeded is the default, and only an Aborted result turns it into Cancelled: a
            // result with Aborted false is reported as Succeeded.
            ActionStateEnum action = ActionStateEnum.Succeeded;
            if (eddService.EndAction(this.WrapperMethodAsyncResult, context).Aborted)
                action = ActionStateEnum.Cancelled;
            UpdateStateConfigureSpecifer specifer = new UpdateStateConfigureSpecifer(sId, context.Context, this.ActionId, callSequenceNumber, action, this.UiCallbackState, this.ActionContextReference, this.ActionContextBit, this.ActionContextWorkspaceHandle, this.ActionType);
            // The UI callback receives the stored callback state and action context unchanged, so
            // it can match this update to the action it started.
            this.UiCallback.UpdateState(specifer);
        }
    }
}
