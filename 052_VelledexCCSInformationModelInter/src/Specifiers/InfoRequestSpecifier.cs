using System;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;


namespace Velledex.CCS.InformationModel.Interfaces.Specifiers
{
    /// <summary>
    ///     NextRequest message
    /// </summary>
    public class InfoRequestSpecifier
    {
        /// <summary>
        ///  The id of the message.
        /// </summary>
        public SystemId Id { get; private set; }

        /// <summary>
        /// Uniquely defines the action (as indicated in the data and information model)
        ///that the InformationModel must execute
        /// </summary>
        public ActionId ActionId { get; private set; }

        /// <summary>
        /// The current state of the executing action.
        /// </summary>
        public ActionStateEnum ActionState { get; private set; }

        /// <summary>
        ///  Object containing any client-specific state that should be stored and communicated
        ///verbatim back to the client with each response
        /// </summary>
        public object ClientState { get; private set; }

        /// <summary>
        /// Any prompt text (if any) that the information model wishes to display to the user.
        /// Client can choose to update the prompt or not, depending on the value of PromptUpdate.
        /// If null, the client should ignore it.
        /// </summary>
        public string Prompt { get; private set; }

        /// <summary>
        ///  Flag indicating whether the client should update any external display
        /// with the value of Prompt
        /// </summary>
        public bool PromptUpdate { get; private set; }

        /// <summary>
        /// An optional context node ID the action may use to establish the data
        /// context for the request.
        /// </summary>
        public NodeId ActionContextNodeId { get; private set; }

        /// <summary>
        /// The type of the action (corresponds to information modelling UA type)
        /// </summary>
        public ActionTypeEnum ActionType { get; private set; }

        /// <summary>
        ///  The context bit for this complete operation
        /// </summary>
        public uint ActionContextBit { get; private set; }

        /// <summary>
        /// The current call sequence number. Must be incremented for each sequential message related to this action
        /// </summary>
        public uint CallSequenceNumber { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="id">The id of the message</param>
        /// <param name="actionId">Uniquely defines the action (as indicated in the data and information model)
        ///that the InformationModel must execute (ActionKey)</param>
        /// <param name="callSequenceNumber">The current call sequence number. Must be incremented for each sequential message related to this action</param>
        /// <param name="actionState">The current state of the executing action</param>
        /// <param name="clientState">Object containing any client-specific state that should be stored and communicated
        /// verbatim back to the client with each response</param>
        /// <param name="prompt">Any prompt text (if any) that the information model wishes to display to the user.</param>
        /// <param name="promptUpdate">Flag indicating whether the client should update any external display with the value of Prompt</param>
        /// <param name="actionContextNodeId">An optional context node ID the action may use to establish the data
        /// context for the request.</param>
        /// <param name="actionType">The type of the action (corresponds to information modelling UA type)</param>
        /// <param name="actionContextBit">The context bit for this complete operation</param>
        public InfoRequestSpecifier(SystemId id, ActionId actionId, uint callSequenceNumber,
            ActionStateEnum actionState, object clientState, string prompt, bool promptUpdate,
            NodeId actionContextNodeId, ActionTypeEnum actionType, uint actionContextBit)
        {
            // Only actionId and prompt are required. Every other argument, including id,
            // clientState and actionContextNodeId, may be null or default and is stored unchanged.
            if (actionId == null)
            {
                throw new ArgumentNullException("actionId", "ActionId is null");
            }


            // The property comment says a null Prompt should be ignored by the client. This
            // constructor never lets Prompt be null, so that case cannot arise from here. An empty
            // prompt "" is still accepted.
            if (prompt == null)
            {
                throw new ArgumentNullException("prompt", "Prompt is null");
            }

            // Assignment happens only after both checks pass, so an exception leaves no half-built
            // message.
            Id = id;
            ActionId = actionId;
            ActionState = actionState;
            // ClientState is stored by reference, not copied, so later changes to that object show
            // through this message.
            ClientState = clientState;
            Prompt = prompt;
            PromptUpdate = promptUpdate;
            // A null context node id is allowed because the context node is optional.
            ActionContextNodeId = actionContextNodeId;
            ActionType = actionType;
            // ActionContextBit and CallSequenceNumber are unsigned, which rules out negative
            // values. Any uint, including 0, is accepted.
            ActionContextBit = actionContextBit;
            // Incrementing the sequence number is the caller's duty. Nothing here checks it
            // against earlier messages, so repeated or skipped numbers pass, as does a wrap from
            // uint.MaxValue to 0.
            CallSequenceNumber = callSequenceNumber;
        }
    }
}
