using System;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    /// <summary>
    /// Specifies an action request that requests an action response value
    /// </summary>
    public class InputRequestConfigureSpecifier : BaseRequestConfigureSpecifier
	{
		private string _prompt;
		/// <summary>
		/// Maximum size of the response value; its unit is not fixed here.
		/// </summary>
		private uint _valueSize;
		private InputRequestValueType _valueType;
		/// <summary>
		/// Held as object, so the starting value's runtime type is not tied to ValueType by this
		/// class.
		/// </summary>
		private object _startingValue;
		private IInputResponseConfigureCallback _responseCallback;

        /// <summary>
        /// Gets the prompt to be displayed along with the input value request
        /// </summary>
        public string Prompt
		{
			get
			{
				return _prompt;
			}
			private set
			{
				_prompt = value;
			}
		}

        /// <summary>
        /// Gets the maximum response value size
        /// </summary>
        public uint ValueSize
		{
			get
			{
				return _valueSize;
			}
			private set
			{
				_valueSize = value;
			}
		}

        /// <summary>
        /// Gets the response value type of the request
        /// </summary>
        public InputRequestValueType ValueType
		{
			get
			{
				return _valueType;
			}
			private set
			{
				_valueType = value;
			}
		}

        /// <summary>
        /// Gets the input request starting value
        /// </summary>
        public object StartingValue
		{
			get
			{
				return _startingValue;
			}
			private set
			{
				_startingValue = value;
			}
		}

        /// <summary>
        /// Gets the function to be called with the input response
        /// </summary>
        public IInputResponseConfigureCallback ResponseCallback
		{
			get
			{
				return _responseCallback;
			}
			private set
			{
				_responseCallback = value;
			}
		}

		/// <summary>
		/// The values are copied into read-only properties with no checks. A valueSize of zero, a
		/// null starting value or one whose type differs from valueType is stored as given.
		/// </summary>
		public InputRequestConfigureSpecifier(SystemId sId, CallContext context, ActionId actionId, uint callSequenceNumber, ActionStateEnum actionStateEnum, object clientState, string prompt, uint valueSize, InputRequestValueType valueType, object startingValue, IInputResponseConfigureCallback responseCallback, Items.Reference.Reference actionContextReference, uint actionContextBit, WorkspaceHandle actionContextWorkspaceHandle, ActionTypeEnum actionType) : 
			base(sId, context, actionId, callSequenceNumber, actionStateEnum, clientState, actionContextReference, actionContextBit, actionContextWorkspaceHandle, actionType)
		{
			Prompt = prompt;
			ValueSize = valueSize;
			ValueType = valueType;
			StartingValue = startingValue;
			// The callback is stored, not invoked; the response comes back through it.
			ResponseCallback = responseCallback;
		}
	}
}
