using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    /// <summary>
    /// Specifies an action request that will instruct the client to make a user message available for the specified duration
    /// </summary>
    public class DelayMessageRequestConfigureSpecifier : BaseRequestConfigureSpecifier
	{
		private string _prompt;
		/// <summary>
		/// Held as uint, so negative delays cannot be expressed; the largest value is uint.MaxValue
		/// seconds.
		/// </summary>
		private uint _secondsOfDelay;
		private ISimpleActionResponseConfigureCallback _responseCallback;

        /// <summary>
        /// Gets the message to be displayed along with the timed delay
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
        /// Gets the number of seconds of delay requested
        /// </summary>
        public uint SecondsOfDelay
		{
			get
			{
				return _secondsOfDelay;
			}
			private set
			{
				_secondsOfDelay = value;
			}
		}

        /// <summary>
        /// Gets the function to be called upon request expiration
        /// </summary>
        public ISimpleActionResponseConfigureCallback ResponseCallback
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
		/// The request-specific values are stored once and are read-only afterwards. A
		/// secondsOfDelay of zero is accepted unchanged; what a zero delay means is left to the
		/// client.
		/// </summary>
		public DelayMessageRequestConfigureSpecifier(SystemId sId, CallContext context, ActionId actionId, uint callSequenceNumber, ActionStateEnum actionStateEnum, object clientState, string prompt, uint secondsOfDelay, ISimpleActionResponseConfigureCallback responseCallback, Items.Reference.Reference actionContextReference, uint actionContextBit, WorkspaceHandle actionContextWorkspaceHandle, ActionTypeEnum actionType) : 
			base(sId, context, actionId, callSequenceNumber, actionStateEnum, clientState, actionContextReference, actionContextBit, actionContextWorkspaceHandle, actionType)
		{
			Prompt = prompt;
			SecondsOfDelay = secondsOfDelay;
			// The callback is stored, not invoked.
			ResponseCallback = responseCallback;
		}
	}
}
