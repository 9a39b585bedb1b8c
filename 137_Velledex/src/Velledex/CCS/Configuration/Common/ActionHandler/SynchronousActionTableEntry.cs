/*
 * Handles a synchronous action whose only end-of-action work is collecting a value from the
 * builtin save-values storage. EndAction looks up the call context for the handle, reads the value
 * stored under the entry's reference id and, if there is one, appends the pair to a list supplied
 * by the creator. The list is shared by reference, so the creator sees the appended pair after
 * EndAction returns. Nothing is reported to the UI callback here, and CancelAction is not
 * overridden.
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
    public class SynchronousActionTableEntry : ActionTableEntry
    {
        /// <summary>
        /// Owned by whoever builds the entry; this class only appends and never checks for an
        /// existing key, so two EndAction calls with a stored value add the same id twice.
        /// </summary>
        private List<KeyValuePair<IdedValueItemReferenceIdentifier, object>> _valuesSavedByBuiltinSaveValues;
        /// <summary>
        /// Serves both as the key for the storage lookup and as the key of the appended pair.
        /// </summary>
        private IdedValueItemReferenceIdentifier _refId;

        public SynchronousActionTableEntry(
          CallHandleContext context,
          WorkspaceHandle workspaceHandle,
          ActionId actionId,
          IActionConfigureCallback uiCallback,
          object uiCallbackState,
          Reference actionContextReference,
          uint actionContextBit,
          WorkspaceHandle actionContextWorkspaceHandle,
          ActionTypeEnum actionType,
          List<KeyValuePair<IdedValueItemReferenceIdentifier, object>> valuesSavedByBuiltinSaveValues,
          IdedValueItemReferenceIdentifier refId,
          DdItemReferenceIdentifier methodReferenceIdentifier,
          IWrapperActionCallback wrapperCallback)
          : base(context, workspaceHandle, actionId, uiCallback, uiCallbackState, actionContextReference, actionContextBit, actionContextWorkspaceHandle, actionType, methodReferenceIdentifier, wrapperCallback)
        {
            _valuesSavedByBuiltinSaveValues = valuesSavedByBuiltinSaveValues;
            _refId = refId;
        }

        public override void EndAction(
          ICallContextManager callContextManager,
          IWorkspaceDirector workspaceDirector,
          IEddService eddService,
          uint callSequenceNumber,
          CallHandleContext context,
          SystemId sId)
        {
            // The call context returned for the handle is used without a null check, so a context
            // must exist for context.CallHandle.
            object builtinSaveValueFromStorage = callContextManager.GetCallContext(context.CallHandle).GetValueFromBuiltinSaveValuesStorage(_refId);
            // A null value means nothing was saved under this id, and the list is left unchanged.
            if (builtinSaveValueFromStorage == null)
                return;
            _valuesSavedByBuiltinSaveValues.Add(new KeyValuePair<IdedValueItemReferenceIdentifier, object>(_refId, builtinSaveValueFromStorage));
        }
    }
}
