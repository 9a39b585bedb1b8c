/*
 * Carries the data for an acknowledgement request: the shared action fields held by the base
 * class, plus a prompt string and an ISimpleActionResponseConfigureCallback. The constructor
 * forwards the ten shared values to the base and keeps the two extra ones itself. The prompt can
 * be set only during construction, but the callback can be replaced later through its public
 * setter.
 */
using ActionId = Velledex.CCS.Common.Actions.ActionId;
using ActionStateEnum = Velledex.CCS.Common.Actions.ActionStateEnum;
using ActionTypeEnum = Velledex.CCS.Common.Actions.ActionTypeEnum;
using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;
using WorkspaceHandle = Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier.WorkspaceHandle;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    public class AcknowledgementRequestConfigureSpecifier : BaseRequestConfigureSpecifier
    {
        #region Constructor
        /// <summary>
        /// Takes the base values in the base constructor's order, with prompt and responseCallback
        /// placed after clientState. All arguments are positional, so reordering them here must be
        /// matched at every call site. Nothing is checked for null.
        /// </summary>
        public AcknowledgementRequestConfigureSpecifier(Common.Data.SystemId sId,
                                                        Common.Contexts.CallContext context,
                                                        ActionId actionId,
                                                        uint callSequenceNumber,
                                                        ActionStateEnum actionStateEnum,
                                                        object clientState,
                                                        string prompt,
                                                        ISimpleActionResponseConfigureCallback responseCallback,
                                                        Reference actionContextReference,
                                                        uint actionContextBit,
                                                        WorkspaceHandle actionContextWorkspaceHandle,
                                                        ActionTypeEnum actionType)
            : base(sId, context, actionId, callSequenceNumber, actionStateEnum, clientState, actionContextReference, actionContextBit, actionContextWorkspaceHandle, actionType)
        {
            this.Prompt = prompt;
            this.ResponseCallback = responseCallback;
        }
        #endregion  // Constructor

        #region Properties

        public string Prompt { get; private set; }
        /// <summary>
        /// Unlike Prompt, any holder of the object can set this, so the callback read later may
        /// differ from the one passed to the constructor.
        /// </summary>
        public ISimpleActionResponseConfigureCallback ResponseCallback { get; set; }

        #endregion
    }
}
