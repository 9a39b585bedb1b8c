/*
 * Carries an acknowledgement request: the base action data plus a prompt and the callback to
 * respond through. Both are checked before anything is stored, so a constructed instance always
 * has them.
 */
using System;
using Velledex.CCS.Common.Actions;

namespace Velledex.CCS.Client.Interfaces.Specifiers
{
	public class AcknowledgementRequestSpecifier : BaseActionSpecifier
	{

		public string Prompt { get; private set; }
		public ISimpleActionResponseCallback SimpleActionResponseCallback { get; private set; }

		public AcknowledgementRequestSpecifier(ActionId actionId, uint callSequenceNumber, ActionStateEnum actionStateEnum, object clientState, string prompt, ISimpleActionResponseCallback simpleActionResponseCallback, IAdditionalActionInformation additionalActionInformation)
				: base (actionId, callSequenceNumber, actionStateEnum, clientState, additionalActionInformation)
		{
			// An empty prompt passes and only null is rejected; by this point the base constructor
			// has already checked actionId and additionalActionInformation.
			if (prompt == null)
				throw new ArgumentNullException("prompt", "Prompt cannot be null");

			if (simpleActionResponseCallback == null)
				throw new ArgumentNullException("simpleActionResponseCallback", "ISimpleActionResponseCallback cannot be null");

			Prompt = prompt;
			SimpleActionResponseCallback = simpleActionResponseCallback;
		}
}


}
