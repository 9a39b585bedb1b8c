/*
 * Holds the fields that each specifier in this folder shares: system id, call context, action id
 * and state, action type, a call sequence number, an opaque client state object, and the action
 * context reference, bit and workspace handle. Each derived specifier passes these ten values
 * through its own constructor. Every property here has a private setter, so after construction the
 * values can change only from inside this class.
 */
using ActionId = Velledex.CCS.Common.Actions.ActionId;
using ActionStateEnum = Velledex.CCS.Common.Actions.ActionStateEnum;
using ActionTypeEnum = Velledex.CCS.Common.Actions.ActionTypeEnum;
using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;
using WorkspaceHandle = Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier.WorkspaceHandle;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    public class BaseRequestConfigureSpecifier
    {
        #region Properties

        public ActionId ActionId { get; private set; }
        public ActionStateEnum ActionState { get; private set; }
        public Reference ActionContextReference { get; private set; }
        /// <summary>
        /// An unsigned value kept exactly as given; this class applies no range or mask check to
        /// it.
        /// </summary>
        public uint ActionContextBit { get; private set; }
        public WorkspaceHandle ActionContextWorkspaceHandle { get; private set; }
        public ActionTypeEnum ActionType { get; private set; }
        /// <summary>
        /// Typed as object and never inspected here; it is carried unchanged so the caller can read
        /// it back.
        /// </summary>
        public object ClientState { get; private set; }
        public uint CallSequenceNumber { get; private set; }
        public Common.Data.SystemId Id { get; private set; }
        public Common.Contexts.CallContext Context { get; private set; }

        #endregion  //Properties

        #region Constructor
        /// <summary>
        /// Assigns each argument to its property without validation or null checks, so null
        /// references such as context or actionContextReference are stored as they are.
        /// </summary>
        public BaseRequestConfigureSpecifier(Common.Data.SystemId sId,
                                             Common.Contexts.CallContext context,
                                             ActionId actionId,
                                             uint callSequenceNumber,
                                             ActionStateEnum actionStateEnum,
                                             object clientState,      
                                             Reference actionContextReference,
                                             uint actionContextBit,
                                             WorkspaceHandle actionContextWorkspaceHandle,
                                             ActionTypeEnum actionType)
        {
            this.ActionId = actionId;
            this.ActionState = actionStateEnum;
            this.ClientState = clientState;
            this.ActionContextReference = actionContextReference;
            this.ActionContextBit = actionContextBit;
            this.ActionContextWorkspaceHandle = actionContextWorkspaceHandle;
            this.ActionType = actionType;
            this.CallSequenceNumber = callSequenceNumber;
            this.Id = sId;
            this.Context = context;
        }
        #endregion // Constructor


    }
}
