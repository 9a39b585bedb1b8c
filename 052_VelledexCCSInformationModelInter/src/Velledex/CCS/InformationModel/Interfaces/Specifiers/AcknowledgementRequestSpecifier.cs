namespace Velledex.CCS.InformationModel.Interfaces.Specifiers
{
    using Velledex.CCS.Common.Actions;
    using Velledex.CCS.Common.Data;
    using Velledex.CCS.InformationModel.Data;

    /// <summary>
    /// Class that stores the input data required to perform Acknowledgement request delivery.This is used by IAppContext interfaces.
    /// </summary>
    public class AcknowledgementRequestSpecifier
    {
        /// <summary>
        /// All setters are private, so the values set by the constructor are the only values an
        /// instance ever carries.
        /// </summary>
        private SystemId systemId;
        private ActionId actionId;
        private ActionStateEnum actionState;
        /// <summary>
        /// clientState is opaque to this class and not checked; it may be null and is stored as
        /// passed.
        /// </summary>
        private object clientState;
        private string prompt;
        private ISimpleActionResponseCallback responseCallback;
        private NodeId actionNodeId;
        private ActionTypeEnum actionType;
        /// <summary>
        /// Both numbers are unsigned, so no negative value can reach the consumer; zero is accepted
        /// here even though callSequenceNumber is documented as running from 1 to 255, and values
        /// above 255 are not rejected either.
        /// </summary>
        private uint actionContextBit;
        private uint sequenceNumber;

        /// <summary>
        /// Gets or sets unique identifier for matching a condition to a system.
        /// </summary>
        public SystemId Id
        {
            get
            {
                return systemId;
            }

            private set
            {
                systemId = value;
            }
        }

        /// <summary>
        /// Gets or sets unique identifier for a particular action.
        /// </summary>
        public ActionId ActionId
        {
            get
            {
                return actionId;
            }

            private set
            {
                actionId = value;
            }
        }

        /// <summary>
        /// Gets or sets state of an action. Specific action states correspond directly to actions.
        /// </summary>
        public ActionStateEnum ActionState
        {
            get
            {
                return actionState;
            }

            private set
            {
                actionState = value;
            }
        }

        /// <summary>
        /// Gets or sets state of client sending this data.
        /// </summary>
        public object ClientState
        {
            get
            {
                return clientState;
            }

            private set
            {
                clientState = value;
            }
        }

        /// <summary>
        /// Gets or sets caption which contains text that is displayed to the user when the action is triggered. 
        /// </summary>
        public string Prompt
        {
            get
            {
                return prompt;
            }

            private set
            {
                prompt = value;
            }
        }

        /// <summary>
        /// Gets or sets call back object which contains delegate that is called when system responds to an invoke action request.
        /// </summary>
        public ISimpleActionResponseCallback ResponseCallback
        {
            get
            {
                return responseCallback;
            }

            private set
            {
                responseCallback = value;
            }
        }

        /// <summary>
        /// Gets or sets node ID of a node containing an action i.e instance of RecordItem containing RecordContainingActions, used when performing action request.
        /// </summary>
        public NodeId ActionContextNodeId
        {
            get
            {
                return actionNodeId;
            }

            private set
            {
                actionNodeId = value;
            }
        }

        /// <summary>
        /// Gets or sets type of an action method that is being invoked.
        /// </summary>
        public ActionTypeEnum ActionType
        {
            get
            {
                return actionType;
            }

            private set
            {
                actionType = value;
            }
        }

        /// <summary>
        /// Gets or sets value of action task that is an index into a vector of bit flags with each bit representing one action method. 
        /// </summary>
        public uint ActionContextBit
        {
            get
            {
                return actionContextBit;
            }

            private set
            {
                actionContextBit = value;
            }
        }

        /// <summary>
        /// Gets or sets each call to a modifying method must have an increasing sequence number to ensure that a duplicate call was not issued by the client
        /// </summary>
        public uint CallSequenceNumber
        {
            get
            {
                return sequenceNumber;
            }

            private set
            {
                sequenceNumber = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AcknowledgementRequestSpecifier"/> class.
        /// </summary>
        /// <param name="id">ID of system in which the action is being performed.</param>
        /// <param name="actionId">ID of action to be invoked.</param>
        /// <param name="callSequenceNumber">CallSequenceNumber that represents a number from 1 to 255 that increments monotonically.</param>
        /// <param name="actionState">State of the action.</param>
        /// <param name="clientState">User defined data for a particular action and client.</param>
        /// <param name="prompt">The text specifies how will the prompt be presented to the user.</param>
        /// <param name="responseCallback">Callback delegate for sending response from the system.</param>
        /// <param name="actionContextNodeId">Node ID of a node containing an action i.e instance of RecordItem containing RecordContainingActions, used when performing action request.</param>
        /// <param name="actionType">Type of an action method that is being invoked.</param>
        /// <param name="actionContextBit">Value of action task that is an index into a vector of bit flags with each bit representing one action method.</param>
        public AcknowledgementRequestSpecifier(SystemId id, ActionId actionId, uint callSequenceNumber, ActionStateEnum actionState, object clientState, string prompt, ISimpleActionResponseCallback responseCallback, NodeId actionContextNodeId, ActionTypeEnum actionType, uint actionContextBit)
        {
            // Only actionId, prompt and responseCallback are required; id, clientState and
            // actionContextNodeId are stored even when null.
            if (actionId == null)
            {
                throw new System.ArgumentNullException("actionId", "ActionId is null");
            }

            // Prompt is checked only for null, so an empty string is accepted and passed on as the
            // text shown to the user.
            if (prompt == null)
            {
                throw new System.ArgumentNullException("prompt", "Prompt is null");
            }

            // The callback is required because the response to the request is delivered through
            // it; without one there would be nowhere to send the reply.
            if (responseCallback == null)
            {
                throw new System.ArgumentNullException("responseCallback", "ResponseCallback is null");
            }

            // Assignments follow the checks so an exception leaves no partly built instance.
            this.Id = id;
            this.ActionId = actionId;
            this.ActionState = actionState;
            this.ClientState = clientState;
            this.Prompt = prompt;
            this.ResponseCallback = responseCallback;
            this.ActionContextNodeId = actionContextNodeId;
            this.ActionType = actionType;
            this.ActionContextBit = actionContextBit;
            this.CallSequenceNumber = callSequenceNumber;
        }
    }
}
