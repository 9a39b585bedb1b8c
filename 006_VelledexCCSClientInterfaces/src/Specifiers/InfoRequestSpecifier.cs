using System;
using Velledex.CCS.Common.Actions;

namespace Velledex.CCS.Client.Interfaces.Specifiers
{
	/// <summary>
	/// Informational prompt. Unlike the other prompt specifiers, it carries no response callback.
	/// </summary>
	public class InfoRequestSpecifier : BaseActionSpecifier
	{
		public string Prompt { get; private set; }

		/// <summary>
		/// Indicates that an initial informational response is expected immediately which updates the prompt and is followed up with 
		/// asynchronously a confirm or discard request.AcknowledgeRequest after the update is complete. If false then the request will immediately
		/// go into the state where it is waiting on the specified action.
		/// </summary>
		public bool PromptUpdate { get; private set; }

		/// <summary>
		/// Only a null prompt is rejected; PromptUpdate is stored as given.
		/// </summary>
		public InfoRequestSpecifier(ActionId actionId, uint callSequenceNumber, ActionStateEnum actionStateEnum, object clientState, string prompt, bool promptUpdate, IAdditionalActionInformation additionalActionInformation)
				: base (actionId, callSequenceNumber, actionStateEnum, clientState, additionalActionInformation)
		{
			if (prompt == null)
				throw new ArgumentNullException("prompt", "Prompt cannot be null");

			Prompt = prompt;
			PromptUpdate = promptUpdate;
		}
}


}
