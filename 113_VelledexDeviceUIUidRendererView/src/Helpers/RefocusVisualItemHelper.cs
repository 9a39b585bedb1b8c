using System;
using System.Windows;
using System.Windows.Input;

namespace Velledex.DeviceUI.UidRenderer.View.Helpers
{
    /// <summary>
    /// Interface to attach custom focus implementation.
    /// </summary> 
    public class RefocusVisualItemHelper
    {
        /// <summary>
        /// Setting this on an element makes it the focused element of its own focus scope; only the
        /// transition triggers it, so setting the same value twice does nothing the second time.
        /// </summary>
        public static DependencyProperty RefocusProperty = DependencyProperty.RegisterAttached("Refocus", typeof(bool), typeof(RefocusVisualItemHelper), new PropertyMetadata(OnRefocusChanged));

        /// <summary>
        /// Sets the custom focused to the particular control.
        /// </summary>
        /// <param name="d"></param>
        /// <param name="m"></param>
        public static void SetRefocus(DependencyObject d, bool m)
        {
            d.SetValue(RefocusVisualItemHelper.RefocusProperty, m);
        }

        /// <summary>
        /// Property changed implementation for custom focus to update the focus flag to the particular UIelement.
        /// </summary>
        /// <param name="d">source</param>
        /// <param name="e">event arguments</param>
        private static void OnRefocusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                UIElement element = null;

                if ((d is UIElement))
                    element = d as UIElement;

                // Skips clearing of the value.
                if (e.NewValue == DependencyProperty.UnsetValue) return;

                if (element != null)
                {
                    // The element is passed as its own scope; this sets logical focus within that
                    // scope and does not by itself force keyboard focus when the element is not a
                    // focus scope.
                    FocusManager.SetFocusedElement(d, element);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
