/*
 * Declares an action table entry type that adds no members of its own. Its constructor forwards
 * all eleven arguments, in the same order, to ActionTableEntry, so it differs from its base only
 * by its type.
 */
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.ActionHandler
{
    public class MenuSynchronousActionTableEntry : ActionTableEntry
    {
        public MenuSynchronousActionTableEntry(CallHandleContext context,
            WorkspaceHandle workspaceHandle, ActionId actionId, IActionConfigureCallback uiCallback, object uiCallbackState,
            Reference actionContextReference, uint actionContextBit, WorkspaceHandle actionContextWorkspaceHandle,
            ActionTypeEnum actionType, DdItemReferenceIdentifier methodReferenceIdentifier,
            IWrapperActionCallback wrapperCallback) : base(context, workspaceHandle, actionId, uiCallback,
            uiCallbackState, actionContextReference, actionContextBit, actionContextWorkspaceHandle, actionType,
            methodReferenceIdentifier, wrapperCallback)
        {
        }
    }
}
