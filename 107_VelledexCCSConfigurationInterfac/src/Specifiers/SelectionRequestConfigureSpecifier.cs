/*
 * Describes a selection request: the shared base fields, a prompt, a sequence of
 * SelectionConfigureItem choices and an ISelectionResponseConfigureCallback. The prompt is fixed
 * once the object is constructed. Selections and ResponseCallback both have public setters, so a
 * holder can swap the choices or the callback after creation.
 */
using System.Collections.Generic;
using ActionId = Velledex.CCS.Common.Actions.ActionId;
using ActionStateEnum = Velledex.CCS.Common.Actions.ActionStateEnum;
using ActionTypeEnum = Velledex.CCS.Common.Actions.ActionTypeEnum;
using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;
using WorkspaceHandle = Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier.WorkspaceHandle;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    public class SelectionRequestConfigureSpecifier : BaseRequestConfigureSpecifier
    {
        #region Constructor
        /// <summary>
        /// Stores the selections sequence as passed, without enumerating it. If it is a deferred
        /// LINQ query, the query runs again each time Selections is enumerated later. A null or
        /// empty sequence is accepted unchanged.
        /// </summary>
        public SelectionRequestConfigureSpecifier(Common.Data.SystemId sId,
                                                          Common.Contexts.CallContext context,
                                                          ActionId actionId,
                                                          uint callSequenceNumber,
                                                          ActionStateEnum actionStateEnum,
                                                          object clientState,
                                                          string prompt,
                                                          IEnumerable<SelectionConfigureItem> selections,
                                                          ISelectionResponseConfigureCallback responseCallback,
                                                          Reference actionContextReference,
                                                          uint actionContextBit,
                                                          WorkspaceHandle actionContextWorkspaceHandle,
                                                          ActionTypeEnum actionType)
            : base(sId, context, actionId, callSequenceNumber, actionStateEnum, clientState, actionContextReference, actionContextBit, actionContextWorkspaceHandle, actionType)
        {
            this.Prompt = prompt;
            this.Selections = selections;
            this.ResponseCallback = responseCallback;
        }
        #endregion  // Constructor

        #region Properties

        public string Prompt { get; private set; }
        /// <summary>
        /// Exposed only as IEnumerable, so consumers can only enumerate it; getting a count
        /// requires a full pass.
        /// </summary>
        public IEnumerable<SelectionConfigureItem> Selections { get; set; }
        public ISelectionResponseConfigureCallback ResponseCallback { get; set; }

        #endregion
    }
}
