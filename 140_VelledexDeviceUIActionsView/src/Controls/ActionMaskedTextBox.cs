using System.Windows.Controls.Primitives;

namespace Velledex.DeviceUI.Actions.View.Controls
{
#nullable disable

    //################################################################################################################
    /// <summary>
    /// A customized masked text box.
    /// </summary>
    public class ActionMaskedTextBox : ActiproSoftware.Windows.Controls.Editors.MaskedTextBox
    {
        //************************************************************************************************************
        /// <summary>
        /// Constructor.
        /// </summary>
        public ActionMaskedTextBox()
        {
            // The constructor subscribes to the focus event, so every instance gets the select-all
            // behaviour.
            GotKeyboardFocus += OnKeyboardFocus;
        }

        //************************************************************************************************************
        /// <summary>
        /// Event handler for the event "GotKeyboardFocus".
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event arguments.</param>
        private void OnKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            if ((e != null) && (e.NewFocus != null))
            {
                // Text is selected only when the pointer is not over the newly focused element,
                // which is typically keyboard navigation. A mouse click keeps the caret where the
                // user clicked instead of having SelectAll override it.
                if (e.NewFocus.IsMouseOver == false)
                {
                    SelectAll();
                }
            }
        }
    }
}
