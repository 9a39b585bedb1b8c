/*
 * Describes a request for a local input value: the base action data, a prompt, an initial value
 * and the callback that receives the result.
 */
using System;
using Velledex.CCS.Common.Actions;

namespace Velledex.CCS.Client.Interfaces.Specifiers
{
	public class InputLocalRequestSpecifier : BaseActionSpecifier
	{
		public string Prompt { get; private set; }
		/// <summary>
		/// Typed as object, so any value fits; the constructor refuses only null.
		/// </summary>
		public object InitialValue { get; private set; }
		public IInputLocalResponseCallback InputLocalResponseCallback { get; private set; }

		public InputLocalRequestSpecifier(ActionId actionId, uint callSequenceNumber, ActionStateEnum actionStateEnum, object clientState, string prompt, object initialValue, IInputLocalResponseCallback inputLocalResponseCallback, IAdditionalActionInformation additionalActionInformation)
				: base (actionId, callSequenceNumber, actionStateEnum, clientState, additionalActionInformation)
		{
			// The checks run in parameter order, so when several arguments are null, the prompt is
			// reported first.
			if (prompt == null)
				throw new ArgumentNullException("prompt", "Prompt cannot be null");

			if (initialValue == null)
				throw new ArgumentNullException("initialValue", "InitialValue cannot be null");

			if (inputLocalResponseCallback == null)
				throw new ArgumentNullException("inputLocalResponseCallback", "InputLocalResponseCallback cannot be null");

			Prompt = prompt;
			InitialValue = initialValue;
			InputLocalResponseCallback = inputLocalResponseCallback;
		}
}


}
