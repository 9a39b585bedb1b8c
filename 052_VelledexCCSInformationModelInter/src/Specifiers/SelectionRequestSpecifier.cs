using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.InformationModel.Data;

namespace Velledex.CCS.InformationModel.Interfaces.Specifiers
{
    /// <summary>
    /// Describes one request asking an operator to choose among offered selections for an action.
    /// Every property has a private setter, so the values fixed by the constructor stay as they are
    /// for the object's lifetime.
    /// </summary>
    public class SelectionRequestSpecifier
    {
        /// <summary>
        /// The unique identifier for the system for which the selection request is to be sent
        /// </summary>
        public SystemId Id { get; private set; }

        /// <summary>
        /// The action ID to be used in the request for the current selection state
        /// </summary>
        public ActionId ActionId { get; private set; }

        /// <summary>
        /// The current selection state
        /// </summary>
        public ActionStateEnum ActionState { get; private set; }

        /// <summary>
        /// The client state. May be a string or an object (perhaps a serialized array). This is echoed back to the client in the 
        /// details of the response to help support synchronization. The API does not reply on the contents of this data. 
        /// The client will take care of providing and then interpreting custom state if so desired.
        /// </summary>
        public object ClientState { get; private set; }

        /// <summary>
        /// The Prompt to be shown to the user.
        /// </summary>
        public string Prompt { get; private set; }

        /// <summary>
        /// The set of potential responses that can be presented to the user.
        /// </summary>
        public IEnumerable<SelectionItem> Selections { get; private set; }

        /// <summary>
        /// The ReponseCallback that will receive the eventual responses.
        /// </summary>
        public ISelectionResponseCallback ResponseCallback { get; private set; }

        /// <summary>
        /// The node identifier of the action context.
        /// </summary>
        public NodeId ActionContextNodeId { get; private set; }

        /// <summary>
        /// Stored as given; the constructor applies no check to this value.
        /// </summary>
        public ActionTypeEnum ActionType { get; private set; }

        /// <summary>
        /// Stored as given with no range check, so any uint value, zero included, is accepted.
        /// </summary>
        public uint ActionContextBit { get; private set; }

        /// <summary>
        /// Passed as the third constructor argument but assigned last; assignment order has no
        /// effect because the setters only store values.
        /// </summary>
        public uint CallSequenceNumber { get; private set; }

        /// <summary>
        /// SelectionRequestSpecifier.
        /// </summary>
        public SelectionRequestSpecifier(
            SystemId id,
            ActionId actionId,
            uint callSequenceNumber,
            ActionStateEnum actionState,
            object clientState,
            string prompt,
            IEnumerable<SelectionItem> selections,
            ISelectionResponseCallback responseCallback,
            NodeId actionContextNodeId,
            ActionTypeEnum actionType,
            uint actionContextBit)
        {
            // Only actionId, prompt, selections and responseCallback are required. The id,
            // clientState and actionContextNodeId arguments may be null and are stored without a
            // check.
            if (actionId == null)
            {
                throw new ArgumentNullException("actionId", "ActionId is null");
            }

            // An empty prompt passes this check; only null is rejected.
            if (prompt == null)
            {
                throw new ArgumentNullException("prompt", "Prompt is null");
            }

            if (selections == null)
            {
                // An empty sequence is accepted. The reference is kept as passed, not copied, so
                // later changes to a mutable collection show through Selections.
                throw new ArgumentNullException("selections", "Selections are null");
            }

            if (responseCallback == null)
            {
                // Without a callback the eventual response would have nowhere to go, so creation
                // fails at once.
                throw new ArgumentNullException("responseCallback", "ResponseCallback is null");
            }

            Id = id;
            ActionId = actionId;
            ActionState = actionState;
            ClientState = clientState;
            Prompt = prompt;
            Selections = selections;
            ResponseCallback = responseCallback;
            ActionContextNodeId = actionContextNodeId;
            ActionType = actionType;
            ActionContextBit = actionContextBit;
            CallSequenceNumber = callSequenceNumber;
        }
    }
}
