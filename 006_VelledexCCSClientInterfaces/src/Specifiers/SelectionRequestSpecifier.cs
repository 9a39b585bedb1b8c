using Velledex.CCS.Common.Actions;
using System;
using System.Collections.Generic;

namespace Velledex.CCS.Client.Interfaces.Specifiers
{
    /// <summary>
    /// To be used when making method calls that are actions with an ISelectionResponseCallback input.
    /// </summary>
    public class SelectionRequestSpecifier : BaseActionSpecifier
    {

        /// <summary>
        /// Prompt that is published by the device and is displayed to the operator.
        /// </summary>
        public string Prompt { get; private set; }

        /// <summary>
        /// A list of Selections. It is the responsibility of the operator to select one of the selections.
        /// </summary>
        public IEnumerable<SelectionItem> Selections { get; private set; }

        /// <summary>
        /// Used to return an action response.
        /// </summary>
        public ISelectionResponseCallback SelectionResponseCallback { get; private set; }

        /// <summary>
        /// Constructor used to make SelectionRequestSpecifier
        /// </summary>
        /// <param name="actionId">Unique identifier of this action.</param>
        /// <param name="callSequenceNumber">Unique identifier of this method call, increments each method call on the device starting at 0.</param>
        /// <param name="actionStateEnum">Enum to indicate proceed or abort action type.</param>
        /// <param name="clientState">Client state object which is return in the selection response to this request. The client can use this to hold state information.</param>
        /// <param name="prompt">Prompt that is published by the device and is displayed to the operator.</param>
        /// <param name="selections">the list of selection's from which the operator can select.</param>
        /// <param name="selectionResponseCallback">Returned Selected Response for this call.</param>
        /// <param name="additionalActionInformation">Interface to be used for returning APA specific information with the request/response pair.</param>
        public SelectionRequestSpecifier(ActionId actionId, uint callSequenceNumber, ActionStateEnum actionStateEnum, object clientState, string prompt,
                                    IEnumerable<SelectionItem> selections, ISelectionResponseCallback selectionResponseCallback, IAdditionalActionInformation additionalActionInformation) :
                                        base(actionId, callSequenceNumber, actionStateEnum, clientState, additionalActionInformation)
        {
            // Each check runs before any property is set, so a rejected argument never leaves a
            // partly built specifier. An empty prompt string is still accepted.
            if (prompt == null)
                throw new ArgumentNullException("prompt", "Prompt cannot be null");
            // An empty selections sequence passes this check; only null is rejected. The sequence
            // is kept as given, not copied, so later changes by the caller show through
            // Selections.
            if (selections == null)
                throw new ArgumentNullException("selections", "Selections cannot be null");
            // The callback is required because it is the only route for the operator's choice to
            // come back to the caller.
            if (selectionResponseCallback == null)
                throw new ArgumentNullException("selectionResponseCallback", "ISelectionResponseCallback cannot be null");

            // Properties have private setters, so these values are fixed once construction
            // succeeds.
            Prompt = prompt;
            Selections = selections;
            SelectionResponseCallback = selectionResponseCallback;
        }
    }
}
