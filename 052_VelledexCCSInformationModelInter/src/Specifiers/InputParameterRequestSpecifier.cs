/*
 * Holds, for one action that asks for input into a parameter, the values needed to prompt for it
 * and return the reply: the action's identity and state, the client's state object, the prompt,
 * the NodeId of the target parameter, the response callback, and the action's context. It mirrors
 * the local input request, but it names a parameter node in place of an initial value, value type
 * and size. Values are set only in the constructor, which rejects null for actionId, prompt,
 * parameterNodeId and responseCallback.
 */
using System;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;

namespace Velledex.CCS.InformationModel.Interfaces.Specifiers
{
    public class InputParameterRequestSpecifier
    {
        private SystemId _id;
        private ActionId _actionId;
        private ActionStateEnum _actionState;
        /// <summary>
        /// Passed back unchanged and never checked for null.
        /// </summary>
        private object _clientState;
        /// <summary>
        /// Empty strings pass, because the constructor rejects only null.
        /// </summary>
        private string _prompt;
        /// <summary>
        /// Required. The constructor throws ArgumentNullException if it is null.
        /// </summary>
        private NodeId _parameterNodeId;
        private IParameterInputActionResponseCallback _responseCallback;
        private NodeId _actionContextNodeId;
        private ActionTypeEnum _actionType;
        private uint _actionContextBit;

        public SystemId Id
        {
            get => _id;
            private set => _id = value;
        }
        /// <summary>
        /// Stored exactly as the constructor receives it, with no range or ordering check.
        /// </summary>
        public uint CallSequenceNumber { get; private set; }

        public ActionId ActionId
        {
            get => _actionId;
            private set => _actionId = value;
        }

        public ActionStateEnum ActionState
        {
            get => _actionState;
            private set => _actionState = value;
        }

        public object ClientState
        {
            get => _clientState;
            private set => _clientState = value;
        }

        public string Prompt
        {
            get => _prompt;
            private set => _prompt = value;
        }       

        public NodeId ParameterNodeId
        {
            get => _parameterNodeId;
            private set => _parameterNodeId = value;
        }

        public IParameterInputActionResponseCallback ResponseCallback
        {
            get => _responseCallback;
            private set => _responseCallback = value;
        }

        /// <summary>
        /// Not checked for null, unlike ParameterNodeId.
        /// </summary>
        public NodeId ActionContextNodeId
        {
            get => _actionContextNodeId;
            private set => _actionContextNodeId = value;
        }

        public ActionTypeEnum ActionType
        {
            get => _actionType;
            private set => _actionType = value;
        }

        public uint ActionContextBit
        {
            get => _actionContextBit;
            private set => _actionContextBit = value;
        }
	
        public InputParameterRequestSpecifier(SystemId id, ActionId actionId, uint callSequenceNumber, ActionStateEnum actionState, object clientState, string prompt, 
                                              NodeId parameterNodeId, IParameterInputActionResponseCallback responseCallback, 
                                               NodeId actionContextNodeId, ActionTypeEnum actionType, uint actionContextBit)
        {
            
            // The checks run in sequence, so when more than one argument is null, the exception
            // names the first of actionId, prompt, parameterNodeId and responseCallback.
            if (actionId == null)
                throw new ArgumentNullException("actionId", "ActionId is null");
            if (prompt == null)
                throw new ArgumentNullException("prompt", "Prompt is null");
            if (parameterNodeId == null)
                throw new ArgumentNullException("parameterNodeId", "ParameterNodeId is null");
            if (responseCallback == null)
                throw new ArgumentNullException("responseCallback", "ResponseCallback is null");
            // All assignments come after the checks, so a failed check produces no object. The
            // remaining arguments are stored without validation.
            Id = id;
            ActionId = actionId;
            ActionState = actionState;
            ClientState = clientState;
            Prompt = prompt;
            ParameterNodeId = parameterNodeId;
            ResponseCallback = responseCallback;
            ActionContextNodeId = actionContextNodeId;
            ActionType = actionType;
            ActionContextBit = actionContextBit;
            CallSequenceNumber = callSequenceNumber;
        }	
    }
}
