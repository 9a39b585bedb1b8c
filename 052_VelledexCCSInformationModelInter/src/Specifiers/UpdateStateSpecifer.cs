namespace Velledex.CCS.InformationModel.Interfaces.Specifiers
{
    using System;
    using Velledex.CCS.Common.Actions;
    using Velledex.CCS.Common.Data;
    using Velledex.CCS.InformationModel.Data;

    /// <summary>
    /// This is the UpdateState Specifer class
    /// </summary>
    public class UpdateStateSpecifer
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateStateSpecifer"/> class
        /// </summary>
        /// <param name="id">System Id</param>
        /// <param name="actionId">Action Id</param>
        /// <param name="callSequenceNumber">Call Sequence Number</param>
        /// <param name="actionState">Action State</param>
        /// <param name="clientState">clientState</param>
        /// <param name="actionContextNodeId">Action Context Node Id</param>
        /// <param name="actionType">Action Type</param>
        /// <param name="actionContextBit">Action Context Bit</param>
        public UpdateStateSpecifer(SystemId id, ActionId actionId, uint callSequenceNumber, ActionStateEnum actionState, object clientState, NodeId actionContextNodeId, ActionTypeEnum actionType, uint actionContextBit)
        {
            // Only the action id is checked here; the system id, client state and context node id
            // may all be null, so readers of this specifier must tolerate null in those
            // properties.
            if (actionId == null)
            {
                throw new ArgumentNullException(nameof(actionId), "ActionId is null");
            }

            // Every property has a private setter and is set only here, so a specifier keeps the
            // values it was built with for its whole life.
            this.Id = id;
            this.ActionId = actionId;
            this.ActionState = actionState;
            // The client state is stored as the same object reference that was passed in and is
            // never inspected here, so the caller chooses what it holds.
            this.ClientState = clientState;
            this.ActionContextNodeId = actionContextNodeId;
            this.ActionType = actionType;
            this.ActionContextBit = actionContextBit;
            // The call sequence number is a uint and is kept exactly as given; zero is accepted,
            // and no range or ordering check happens here.
            this.CallSequenceNumber = callSequenceNumber;
        }

        /// <summary>
        /// Gets System Id
        /// </summary>
        public SystemId Id { get; private set; }

        /// <summary>
        /// Gets Action Id
        /// </summary>
        public ActionId ActionId { get; private set; }

        /// <summary>
        /// Gets Action State 
        /// </summary>
        public ActionStateEnum ActionState { get; private set; }

        /// <summary>
        /// Gets Client State
        /// </summary>
        public object ClientState { get; private set; }

        /// <summary>
        /// Gets Action Context NodeId
        /// </summary>
        public NodeId ActionContextNodeId { get; private set; }

        /// <summary>
        /// Gets Action Type
        /// </summary>
        public ActionTypeEnum ActionType { get; private set; }

        /// <summary>
        /// Gets Action Context Bit
        /// </summary>
        public uint ActionContextBit { get; private set; }

        /// <summary>
        /// Gets Call Sequence Number
        /// </summary>
        public uint CallSequenceNumber { get; private set; }
    }
}
