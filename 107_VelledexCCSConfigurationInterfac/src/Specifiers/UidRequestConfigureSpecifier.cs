/*
 * Describes a request tied to the item named by UidReference. Besides the shared base fields, it
 * holds that Reference and a WorkspaceHandle, a sequence of SelectionConfigureItem buttons and an
 * ISelectionResponseConfigureCallback. All four added properties have private setters, so unlike
 * SelectionRequestConfigureSpecifier, none of them can be replaced after construction.
 */
using System.Collections.Generic;
using ActionId = Velledex.CCS.Common.Actions.ActionId;
using ActionStateEnum = Velledex.CCS.Common.Actions.ActionStateEnum;
using ActionTypeEnum = Velledex.CCS.Common.Actions.ActionTypeEnum;
using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;
using WorkspaceHandle = Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier.WorkspaceHandle;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    public class UidRequestConfigureSpecifier : BaseRequestConfigureSpecifier
    {
        #region Constructor
        /// <summary>
        /// The signature takes two Reference parameters and two WorkspaceHandle parameters.
        /// Swapping uidReference with actionContextReference, or workspaceHandle with
        /// actionContextWorkspaceHandle, still compiles; only position decides which pair goes to
        /// the base class.
        /// </summary>
        public UidRequestConfigureSpecifier(Common.Data.SystemId sId,
                                            Common.Contexts.CallContext context,
                                            ActionId actionId,
                                            uint callSequenceNumber,
                                            ActionStateEnum actionStateEnum,
                                            object clientState,
                                            Reference uidReference,
                                            WorkspaceHandle workspaceHandle,
                                            IEnumerable<SelectionConfigureItem> buttons,
                                            ISelectionResponseConfigureCallback responseCallback,
                                            Reference actionContextReference,
                                            uint actionContextBit,
                                            WorkspaceHandle actionContextWorkspaceHandle,
                                            ActionTypeEnum actionType)
            : base(sId, context, actionId, callSequenceNumber, actionStateEnum, clientState, actionContextReference, actionContextBit, actionContextWorkspaceHandle, actionType)
        {
            this.UidReference = uidReference;
            this.WorkspaceHandle = workspaceHandle;
            this.Buttons = buttons;
            this.ResponseCallback = responseCallback;
        }
        #endregion // Constructor

        #region Properties
        public Reference UidReference { get; private set; }
        public WorkspaceHandle WorkspaceHandle { get; private set; }
        /// <summary>
        /// Stored as passed, not enumerated here. The private setter prevents reassignment but does
        /// not stop changes to the underlying collection.
        /// </summary>
        public IEnumerable<SelectionConfigureItem> Buttons { get; private set; }
        public ISelectionResponseConfigureCallback ResponseCallback { get; private set; }

        #endregion
    }
}
