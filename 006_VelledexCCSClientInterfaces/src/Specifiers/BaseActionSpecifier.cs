/*
 * Holds the fields shared by every action request specifier: the action id, its state, opaque
 * caller state, extra information and a call sequence number. Private setters make all of them
 * read-only after construction.
 */
using System;
using Velledex.CCS.Common.Actions;

namespace Velledex.CCS.Client.Interfaces.Specifiers
{
	public abstract class BaseActionSpecifier
	{
		public ActionId ActionId { get; private set; }
		public ActionStateEnum ActionState { get; private set; }
		public object ClientState { get; private set; }
		public IAdditionalActionInformation AdditionalActionInformation { get; private set; }
		public uint CallSequenceNumber { get; private set; }

		protected BaseActionSpecifier(ActionId actionId, uint callSequenceNumber, ActionStateEnum actionStateEnum, object clientState, IAdditionalActionInformation additionalActionInformation)
		{
			// Only the id and the extra information must be non-null; clientState may be null and
			// is kept exactly as passed.
			if (actionId == null)
				throw new ArgumentNullException("actionId", "ActionId cannot be null");

			if (additionalActionInformation == null)
				throw new ArgumentNullException("additionalActionInformation", "additionalActionInformation cannot be null");

			ActionId = actionId;
			ActionState = actionStateEnum;
			ClientState = clientState;
			AdditionalActionInformation = additionalActionInformation;
			CallSequenceNumber = callSequenceNumber;
		}
	}
}
