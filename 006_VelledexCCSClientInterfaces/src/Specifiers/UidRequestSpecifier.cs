using Velledex.CCS.Common.Actions;
using System;
using System.Collections.Generic;

namespace Velledex.CCS.Client.Interfaces.Specifiers
{
    /// <summary>
    /// To be used when making method calls that are actions with a UidPage input.
    /// </summary>
    public class UidRequestSpecifier : BaseActionSpecifier
    {
        /// <summary>
        /// An instance of a View or Block the Server creates to pass back to the client. This will
        /// be the current display page.
        /// </summary>
        public IUid Uid    { get;  private set; }

        /// <summary>
        /// A collection of buttons from which the operator can select an action.
        /// </summary>
        public IEnumerable<SelectionItem> Buttons { get;  private set; }

        /// <summary>
        /// Used to return an action response.
        /// </summary>
        public ISelectionResponseCallback SelectionResponseCallback { get;  private set; }

        /// <summary>
        /// Constructor used to make UidRequestSpecifier
        /// </summary>
        /// <param name="actionId">Unique identifier of this action.</param>
        /// <param name="callSequenceNumber">Unique identifier of this method call, increments each method call on the device starting at 0.</param>
        /// <param name="actionStateEnum">Enum to indicate proceed or abort action type.</param>
        /// <param name="clientState">Client state object which is return in the selection response to this request. The client can use this to hold state information.</param>
        /// <param name="uid">An instance of a View or Block the Server creates to pass back to the client. This will be the current display page.</param>
        /// <param name="buttons">A collection of buttonss from which the operator can select an action.</param>
        /// <param name="selectionResponseCallback">Returned Selected Response for this call.</param>
        /// <param name="additionalActionInformation">Interface to be used for returning APA specific information with the request/response pair.</param>
        public UidRequestSpecifier(ActionId actionId, uint callSequenceNumber, ActionStateEnum actionStateEnum, object clientState, IUid uid,
                                    System.Collections.Generic.IEnumerable<SelectionItem> buttons, ISelectionResponseCallback selectionResponseCallback, IAdditionalActionInformation additionalActionInformation) :
                                        base(actionId, callSequenceNumber, actionStateEnum, clientState, additionalActionInformation)
        {
            // Arguments are checked before any property is set, so a failed construction assigns
            // nothing.
            if (uid == null)
                throw new ArgumentNullException("uid", "IUid cannot be null");
            // An empty buttons sequence is accepted; only null is rejected. The sequence is stored
            // as given, so caller changes remain visible through Buttons.
            if (buttons == null)
                throw new ArgumentNullException("buttons", "Buttons cannot be null");
            // The button the operator chooses is returned through this callback, so it cannot be
            // missing.
            if (selectionResponseCallback == null)
                throw new ArgumentNullException("selectionResponseCallback", "ISelectionResponseCallback cannot be null");

            // Setters are private, so these values cannot change after construction.
            Uid = uid;
            Buttons = buttons;
            SelectionResponseCallback = selectionResponseCallback;
        }
    }
}
