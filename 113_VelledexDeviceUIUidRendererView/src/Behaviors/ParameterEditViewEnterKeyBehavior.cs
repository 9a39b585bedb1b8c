namespace Velledex.DeviceUI.UidRenderer.View.Behaviors
{
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Interactivity;

    /// <summary>
    /// Represents a behavior that allows processing the Parameter value after the user removes the focus
    /// </summary>
    public class ParameterEditViewEnterKeyBehavior : Behavior<UIElement>
    {
        /// <summary>
        /// Called when [attached].
        /// </summary>
        protected override void OnAttached()
        {
            // PreviewKeyDown tunnels, so Enter is seen before the focused editor can handle it and
            // swallow the key.
            this.AssociatedObject.PreviewKeyDown += this.OnKeyDown;
        }

        /// <summary>
        /// Called when [detaching].
        /// </summary>
        protected override void OnDetaching()
        {
            // Unsubscribing here keeps the element from holding a handler for a detached behavior.
            this.AssociatedObject.PreviewKeyDown -= this.OnKeyDown;
        }

        /// <summary>
        /// Called when [key down].
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="args">
        /// The <see cref="KeyEventArgs"/> instance containing the event data.
        /// </param>
        private void OnKeyDown(object sender, KeyEventArgs args)
        {
            // Only Return is handled; every other key passes through untouched and args.Handled
            // stays false.
            switch (args.Key)
            {
                case Key.Return:
                    {
                        // The cast result is unused; focus moves from Keyboard.FocusedElement, not
                        // from the sender, so they may differ.
                        if (sender is UIElement element)
                        {
                            this.MoveFocus(args);
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Focuses on the UIElement
        /// </summary>
        /// <param name="args"> <see cref="KeyEventArgs"/> instance containing the event data. </param>
        private void MoveFocus(KeyEventArgs args)
        {
            var traversalRequest = new TraversalRequest(FocusNavigationDirection.Next);
            // If nothing has keyboard focus or no next element exists, Handled stays false and the
            // editor still receives Enter.
            if (Keyboard.FocusedElement is UIElement keyboardFocus && keyboardFocus.MoveFocus(traversalRequest))
            {
                // Marking the key handled only after a successful move stops the editor from also
                // acting on Enter.
                args.Handled = true;
            }
        }
    }
}
