using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    /// <summary>
    /// Specifies an action request that requests a parameter value
    /// </summary>
    public class ParameterInputRequestConfigureSpecifier : BaseRequestConfigureSpecifier
	{
		private string _prompt;
		private Items.Reference.Reference _parameterReference;
		/// <summary>
		/// This handle is kept apart from the action context handle passed to the base, so the
		/// parameter and the action context can come from different workspaces.
		/// </summary>
		private WorkspaceHandle _workspaceHandle;
		private IParameterInputActionResponseConfigureCallback _responseCallback;

        /// <summary>
        /// Gets the prompt to be displayed along with the parameter value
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
        /// Gets the reference of the parameter whose value is requested
        /// </summary>
        public Items.Reference.Reference ParameterReference
		{
			get
			{
				return _parameterReference;
			}
			private set
			{
				_parameterReference = value;
			}
		}

        /// <summary>
        /// Gets the handle of the argument value parameters
        /// </summary>
        public WorkspaceHandle WorkspaceHandle
		{
			get
			{
				return _workspaceHandle;
			}
			private set
			{
				_workspaceHandle = value;
			}
		}

        /// <summary>
        /// Gets the function to be called with the provided parameter value
        /// </summary>
        public IParameterInputActionResponseConfigureCallback ResponseCallback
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
		/// All four request-specific values are set once here and only read afterwards, because the
		/// setters are private; the remaining arguments are passed unchanged to the base class. No
		/// argument is checked, so a null prompt, reference, handle or callback is stored as given.
		/// </summary>
		public ParameterInputRequestConfigureSpecifier(SystemId sId, CallContext context, ActionId actionId, uint callSequenceNumber, ActionStateEnum actionStateEnum, object clientState, string prompt, Items.Reference.Reference parameterReference, WorkspaceHandle workspaceHandle, IParameterInputActionResponseConfigureCallback responseCallback, Items.Reference.Reference actionContextReference, uint actionContextBit, WorkspaceHandle actionContextWorkspaceHandle, ActionTypeEnum actionType) : 
			base(sId, context, actionId, callSequenceNumber, actionStateEnum, clientState, actionContextReference, actionContextBit, actionContextWorkspaceHandle, actionType)
		{
			Prompt = prompt;
			ParameterReference = parameterReference;
			WorkspaceHandle = workspaceHandle;
			// The callback is stored, not invoked; this object only carries it to whoever answers
			// the request.
			ResponseCallback = responseCallback;
		}
	}
}
