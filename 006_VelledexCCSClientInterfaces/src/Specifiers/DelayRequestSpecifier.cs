/*
 * Describes a delay request: the base action data, a prompt, a time value and the callback used to
 * respond. The prompt and the callback must be non-null.
 */
using System;
using Velledex.CCS.Common.Actions;

namespace Velledex.CCS.Client.Interfaces.Specifiers
{
	public class DelayRequestSpecifier : BaseActionSpecifier
	{
		public string Prompt { get; private set; }
		public uint Time { get; private set; }
		public ISimpleActionResponseCallback SimpleActionResponseCallback { get; private set; }

		public DelayRequestSpecifier(ActionId actionId, uint callSequenceNumber, ActionStateEnum actionStateEnum, object clientState, string prompt, uint time,  ISimpleActionResponseCallback simpleActionResponseCallback, IAdditionalActionInformation additionalActionInformation)
				: base(actionId, callSequenceNumber, actionStateEnum, clientState, additionalActionInformation)
		{
			if (prompt == null)
				throw new ArgumentNullException("prompt", "Prompt cannot be null");

			if (simpleActionResponseCallback == null)
				throw new ArgumentNullException("simpleActionResponseCallback", "ISimpleActionResponseCallback cannot be null");

			Prompt = prompt;
			// Time is unsigned, so zero is the smallest value accepted; no range check or unit
			// conversion happens here.
			Time = time;
			SimpleActionResponseCallback = simpleActionResponseCallback;
		}
	}
}
