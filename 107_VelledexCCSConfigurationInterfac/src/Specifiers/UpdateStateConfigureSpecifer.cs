/*
 * A specifier that carries only the shared action fields held by the base class. Its constructor
 * forwards its ten arguments to the base in the same order and adds no state of its own. The
 * distinct type is the only thing that separates it from the other specifiers.
 */
using ActionId = Velledex.CCS.Common.Actions.ActionId;
using ActionStateEnum = Velledex.CCS.Common.Actions.ActionStateEnum;
using ActionTypeEnum = Velledex.CCS.Common.Actions.ActionTypeEnum;
using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;
using WorkspaceHandle = Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier.WorkspaceHandle;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    public class UpdateStateConfigureSpecifer : BaseRequestConfigureSpecifier
    {
        #region Constructor
        /// <summary>
        /// Accepts exactly the base parameter list, so every value, including a null context or
        /// reference, passes through unchecked.
        /// </summary>
        public UpdateStateConfigureSpecifer(Common.Data.SystemId sId,
                                            Common.Contexts.CallContext context,
                                            ActionId actionId,
            uint callSequenceNumber,
                                            ActionStateEnum actionStateEnum,
                                            object clientState,
                                            Reference actionContextReference,
                                            uint actionContextBit,
                                            WorkspaceHandle actionContextWorkspaceHandle,
                                            ActionTypeEnum actionType)
            : base(sId, context, actionId, callSequenceNumber, actionStateEnum, clientState, actionContextReference, actionContextBit, actionContextWorkspaceHandle, actionType)
        {


        }
        #endregion //Constructor


    }
}
