using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;

namespace Velledex.CCS.InformationModel.Interfaces.Specifiers
{
    /// <summary>
    /// Specifier used when requesting a UID during action execution. 
    /// </summary>
    public class UidRequestSpecifier
    {
        /// <summary>
        /// ID of the owning SAL
        /// </summary>
        public SystemId Id { get; private set; }

        /// <summary>
        /// Context of the ongoing action.
        /// </summary>
        public ActionId ActionId { get; private set; }

        /// <summary>
        /// Up to date state of the action.
        /// </summary>
        public ActionStateEnum ActionState { get; private set; }

        /// <summary>
        /// Reference to the client's state (defined by the client).
        /// N.B., shouldn't be used to control domain state, but more for UI purposes only.
        /// </summary>
        public object ClientState { get; private set; }

        /// <summary>
        /// UID provider's node.
        /// </summary>
        public NodeId UidNodeId { get; private set; }

        /// <summary>
        /// Buttons being provided by the UID provider.
        /// </summary>
        public IEnumerable<SelectionItem> Buttons { get; private set; }

        /// <summary>
        /// Reference to the UID provider's callback.
        /// </summary>
        public ISelectionResponseCallback ResponseCallback { get; private set; }

        /// <summary>
        /// Indicates which node is the "context" for the Action to be executed
        /// </summary>
        public NodeId ActionContextNodeId { get; private set; }

        /// <summary>
        /// The context Node of type ActionsNode has a value that defines its ActionType
        /// </summary>
        public ActionTypeEnum ActionType { get; private set; }

        /// <summary>
        /// The bit used for context
        /// </summary>
        public uint ActionContextBit { get; private set; }

        /// <summary>
        /// Call sequence number to identify which part of the action requested the UID.
        /// </summary>
        public uint CallSequenceNumber { get; private set; }

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="id">ID of the owning SAL.</param>
        /// <param name="actionId">Context of the ongoing action.</param>
        /// <param name="callSequenceNumber">Call sequence number to identify which part of the action requested the UID.</param>
        /// <param name="actionState">Up to date state of the action.</param>
        /// <param name="clientState">Reference to the client's state (defined by the client).</param>
        /// <param name="uidNodeId">UID provider's node</param>
        /// <param name="buttons">Buttons being provided by the UID provider.</param>
        /// <param name="responseCallback">Reference to the UID provider's response callback.</param>
        /// <param name="actionContextNodeId">Indicates which node is the "context" for the Action to be executed.</param>
        /// <param name="actionType">The context Node of type ActionsNode has a value that defines its ActionType.</param>
        /// <param name="actionContextBit">The bit used for context.</param>
        public UidRequestSpecifier(SystemId id,
                                   ActionId actionId,
                                   uint callSequenceNumber,
                                   ActionStateEnum actionState,
                                   object clientState,
                                   NodeId uidNodeId,
                                   IEnumerable<SelectionItem> buttons,
                                   ISelectionResponseCallback responseCallback,
                                   NodeId actionContextNodeId,
                                   ActionTypeEnum actionType,
                                   uint actionContextBit)
        {
            // Only the action ID, provider node, buttons and callback are checked here; the system
            // ID, client state and action context node are stored as given, so null is accepted
            // for the reference-typed ones and zero for the value-typed ones.
            if (actionId == null) throw new ArgumentNullException(nameof(actionId), "ActionId is null");

            if (uidNodeId == null) throw new ArgumentNullException(nameof(uidNodeId), "UidNodeId is null");

            // An empty button sequence passes this check; only null is rejected. The sequence is
            // held by reference and not enumerated here, so a lazily built sequence is evaluated
            // later by whoever reads Buttons.
            if (buttons == null) throw new ArgumentNullException(nameof(buttons), "Buttons are null");

            // Without a callback the operator's selection would have nowhere to go, so the request
            // is refused before any property is set.
            if (responseCallback == null) throw new ArgumentNullException(nameof(responseCallback), "ResponseCallback is null");

            // All checks run before the first assignment, so a failed construction never leaves a
            // partly filled object; properties have private setters and stay fixed after this
            // point.
            Id = id;
            ActionId = actionId;
            ActionState = actionState;
            ClientState = clientState;
            UidNodeId = uidNodeId;
            Buttons = buttons;
            ResponseCallback = responseCallback;
            ActionContextNodeId = actionContextNodeId;
            ActionType = actionType;
            ActionContextBit = actionContextBit;
            // The sequence number is taken second in the parameter list but stored last; the order
            // of assignment has no effect, since none depends on another.
            CallSequenceNumber = callSequenceNumber;
        }
    }
}
