/*
 * Describes a request for input against an IParameter: the base action data, a prompt, the
 * parameter and the callback that receives the response.
 */
using System;
using Velledex.CCS.Common.Actions;

namespace Velledex.CCS.Client.Interfaces.Specifiers
{
	public class InputParameterRequestSpecifier : BaseActionSpecifier
	{

		public string Prompt { get; private set; }
		public IParameter Parameter { get; private set; }
		public IParameterInputActionResponseCallback ParameterInputActionResponseCallback { get; private set; }

		public InputParameterRequestSpecifier(ActionId actionId, uint callSequenceNumber, ActionStateEnum actionStateEnum, object clientState, string prompt, IParameter iParameter, IParameterInputActionResponseCallback parameterInputActionResponseCallback, IAdditionalActionInformation additionalActionInformation)
				: base (actionId, callSequenceNumber, actionStateEnum, clientState, additionalActionInformation)
		{
			// Each of the three checks throws ArgumentNullException naming the offending argument.
			// The base constructor's checks on actionId and additionalActionInformation run before
			// these.
			if (prompt == null)
				throw new ArgumentNullException("prompt", "Prompt cannot be null");

			if (iParameter == null)
				throw new ArgumentNullException("iParameter", "IParameter cannot be null");

			if (parameterInputActionResponseCallback == null)
				throw new ArgumentNullException("parameterInputActionResponseCallback", "ISimpleActionResponseCallback cannot be null");

			Prompt = prompt;
			Parameter = iParameter;
			ParameterInputActionResponseCallback = parameterInputActionResponseCallback;
		}
}


}
