/*
 * Describes an information request: the shared action fields in the base class plus a prompt
 * string and a PromptUpdate flag. Unlike the acknowledgement and selection specifiers, it carries
 * no response callback. Both added values are fixed at construction by private setters.
 */
using ActionId = Velledex.CCS.Common.Actions.ActionId;
using ActionStateEnum = Velledex.CCS.Common.Actions.ActionStateEnum;
using ActionTypeEnum = Velledex.CCS.Common.Actions.ActionTypeEnum;
using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;
using WorkspaceHandle = Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier.WorkspaceHandle;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    public class InfoRequestConfigureSpecifier : BaseRequestConfigureSpecifier
    {
        #region Constructor
        /// <summary>
        /// prompt and promptUpdate sit between clientState and actionContextReference in the
        /// argument list. They are left out of the base call and stored here instead, while the
        /// base receives its ten arguments in its own order.
        /// </summary>
        public InfoRequestConfigureSpecifier(Common.Data.SystemId sId,
                                             Common.Contexts.CallContext context,
                                             ActionId actionId,
                                             uint callSequenceNumber,
                                            ActionStateEnum actionStateEnum,
                                            object clientState,
                                            string prompt,
                                             bool promptUpdate,
                                             Reference actionContextReference,
                                             uint actionContextBit,
                                             WorkspaceHandle actionContextWorkspaceHandle,
                                             ActionTypeEnum actionType)
            : base(sId, context, actionId, callSequenceNumber, actionStateEnum, clientState, actionContextReference, actionContextBit, actionContextWorkspaceHandle, actionType)
        {
            this.Prompt = prompt;
            this.PromptUpdate = promptUpdate;
        }
        #endregion  // Constructor

        #region Properties

        public string Prompt { get; private set; }
        public bool PromptUpdate { get; private set; }

        #endregion
    }
}
