using System;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;

namespace Velledex.CCS.InformationModel.Interfaces.Specifiers
{
    /// <summary>
    /// Data for generating a delayed request response
    /// </summary>
    public class DelayRequestSpecifier
    {
        /// <summary>
        /// System ID
        /// </summary>
        public SystemId Id { get; private set; }
        
        /// <summary>
        /// Action ID
        /// </summary>
        public ActionId ActionId { get; private set; }
        
        /// <summary>
        /// Current action state for the action requested
        /// </summary>
        public ActionStateEnum ActionState { get; private set; }
        
        /// <summary>
        /// An opaque client state object to be supplied with the delayed response
        /// </summary>
        public object ClientState { get; private set; }
        
        /// <summary>
        /// String prompt requesting the action...this will be transmitted back from client to server with delayed response
        /// </summary>
        public string Prompt { get; private set; }
        
        /// <summary>
        /// Time of the action the user is requesting...this will be transmitted back from client to server with the delayed response
        /// </summary>
        public uint Time { get; private set; }
        
        /// <summary>
        /// Function to be called when response to this delayed request arrives back at server
        /// </summary>
        public ISimpleActionResponseCallback ResponseCallback { get; private set; }

        /// <summary>
        /// Node Id of the node containing the action
        /// </summary>
        public NodeId ActionContextNodeId { get; private set; }

        /// <summary>
        /// Type of action
        /// </summary>
        public ActionTypeEnum ActionType { get; private set; }

        /// <summary>
        /// Action context bit
        /// </summary>
        public uint ActionContextBit { get; private set; }

        /// <summary>
        /// Set by device.  Used when a new action request comes in while one is pending and we want to know if the new request has a later CSN that the one already Pending.
        /// </summary>
        public uint CallSequenceNumber { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="id">System ID</param>
        /// <param name="actionId">Action ID</param>
        /// <param name="callSequenceNumber">Action request call sequence number</param>
        /// <param name="actionState">Current action state</param>
        /// <param name="clientState">An opaque client provided state object</param>
        /// <param name="prompt">Message presented to operator</param>
        /// <param name="time">The time the action was requested for if this is a time-based action</param>
        /// <param name="responseCallback">Function to be called when response arrives back from client</param>
        /// <param name="actionContextNodeId">Node Id of the node containing the action</param>
        /// <param name="actionType">Type of action</param>
        /// <param name="actionContextBit">Action context bit</param>
        public DelayRequestSpecifier(SystemId id, ActionId actionId, uint callSequenceNumber, ActionStateEnum actionState, object clientState, string prompt,
            uint time, ISimpleActionResponseCallback responseCallback, NodeId actionContextNodeId, ActionTypeEnum actionType, uint actionContextBit)
        {
            // Only the action ID, prompt and callback are required; the system ID, client state
            // and action context node ID may all be null.
            if (actionId == null)
            {
                throw new ArgumentNullException(nameof(actionId), "ActionId is null");
            }
            // An empty prompt passes this check; only null is rejected, since the prompt is sent
            // to the client and returned with the delayed response.
            if (prompt == null)
            {
                throw new ArgumentNullException(nameof(prompt), "Prompt is null");
            }
            // The callback is the only route by which the client's delayed response reaches the
            // server, so a specifier without one could never complete.
            if (responseCallback == null)
            {
                throw new ArgumentNullException(nameof(responseCallback), "ResponseCallback is null");
            }
            Id = id;            
            ActionId = actionId;
            ActionState = actionState;
            // Held as given and never inspected here; it travels with the request so the same
            // object can be handed back when the response arrives.
            ClientState = clientState;
            Prompt = prompt;
            // Kept as an unsigned value with no range check; zero is accepted like any other
            // value, including for actions that are not time-based.
            Time = time;
            ResponseCallback = responseCallback;
            ActionContextNodeId = actionContextNodeId;
            ActionType = actionType;
            // Stored as given with no check on which bits are set.
            ActionContextBit = actionContextBit;
            // Set last but read independently of order; kept so a pending request can be compared
            // with a newer one by sequence number, and no ordering or wraparound handling is done
            // here.
            CallSequenceNumber = callSequenceNumber;
        }
    }
}
