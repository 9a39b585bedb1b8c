/*
 * Holds, for one local input request made by an action, the values needed to show a prompt and
 * send back the reply: the action's identity and state, the client's state object, the prompt, an
 * initial value with its type and size, the callback for the response, and the action's context.
 * The constructor is the only code that sets these values, because every setter is private.
 * Afterwards they can only be read. Four arguments are required to be non-null, and the rest are
 * stored unchecked.
 */
using System;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;


namespace Velledex.CCS.InformationModel.Interfaces.Specifiers
{
    /// <summary>
    /// Assignment happens only in the constructor, so the values a reader sees are the ones the
    /// object was built with.
    /// </summary>
    public class InputLocalRequestSpecifier
    {
        private SystemId _id;
        private ActionId _actionId;
        private ActionStateEnum _actionState;
        /// <summary>
        /// Kept as an opaque object and handed back unchanged. It is not checked for null, so
        /// readers must allow for null.
        /// </summary>
        private object _clientState;
        /// <summary>
        /// Only null is rejected, so an empty prompt is accepted.
        /// </summary>
        private string _prompt;
        /// <summary>
        /// Must be non-null. Its runtime type is not compared with ValueType here.
        /// </summary>
        private object _initialValue;
        private InputRequestValueType _valueType;
        /// <summary>
        /// There is no range check, so zero and any other uint are accepted as given.
        /// </summary>
        private uint _valueSize;
        private IInputLocalResponseCallback _responseCallback;
        private NodeId _actionContextNodeId;
        private ActionTypeEnum _actionType;
        private uint _actionContextBit;

        public SystemId Id
        {
            get => _id;
            private set => _id = value;
        }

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

        public String Prompt
        {
            get => _prompt;
            private set => _prompt = value;
        }

        public object InitialValue
        {
            get => _initialValue;
            private set => _initialValue = value;
        }

        public InputRequestValueType ValueType
        {
            get => _valueType;
            private set => _valueType = value;
        }

        public uint ValueSize
        {
            get => _valueSize;
            private set => _valueSize = value;
        }

        public IInputLocalResponseCallback ResponseCallback
        {
            get => _responseCallback;
            private set => _responseCallback = value;
        }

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
        
        /// <summary>
        /// Unlike the other properties this one is an auto-property, but it is also set only by the
        /// constructor.
        /// </summary>
        public uint CallSequenceNumber { get; private set; }



        /// <summary>
        /// In this parameter list valueSize comes before valueType. The fields declare them the
        /// other way round, so callers must follow this list.
        /// </summary>
        public InputLocalRequestSpecifier(SystemId id, ActionId actionId, uint callSequenceNumber, ActionStateEnum actionState, object clientState, string prompt, object initialValue, uint valueSize,
            InputRequestValueType valueType, IInputLocalResponseCallback responseCallback, NodeId actionContextNodeId, ActionTypeEnum actionType, uint actionContextBit)
        {
            // The checks run in this order, so if several arguments are null, the exception names
            // actionId first, then prompt, initialValue and responseCallback.
            if (actionId == null)
                throw new ArgumentNullException("actionId", "ActionId is null");
            if (prompt == null)
                throw new ArgumentNullException("prompt", "Prompt is null");
            if (initialValue == null)
                throw new ArgumentNullException("initialValue", "InitialValue is null");
            if (responseCallback == null)
                throw new ArgumentNullException("responseCallback", "ResponseCallback is null");
            // Nothing is assigned until every check has passed, so a null argument leaves no
            // half-built object. Id, ClientState, ActionContextNodeId and the numeric values are
            // taken as given.
            Id = id;
            ActionId = actionId;
            ActionState = actionState;
            ClientState = clientState;
            Prompt = prompt;
            InitialValue = initialValue;
            ResponseCallback = responseCallback;
            ValueType = valueType;
            ValueSize = valueSize;
            ActionContextNodeId = actionContextNodeId;
            ActionType = actionType;
            ActionContextBit = actionContextBit;
            CallSequenceNumber = callSequenceNumber;
        }
    }
}
