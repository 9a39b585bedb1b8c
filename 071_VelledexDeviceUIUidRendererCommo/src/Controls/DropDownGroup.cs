using System.Windows;

namespace Velledex.DeviceUI.UidRenderer.Common.Controls
{
    /// <summary>
    /// Attached property that ties an element's keyboard focus to a bound value: setting it to
    /// true focuses the element, and the element's focus changes set it back.
    /// </summary>
    public static class DropDownGroup
    {
        /// <summary>Whether the element has (or is to get) the keyboard focus.</summary>
        public static readonly DependencyProperty IsFocusedProperty = DependencyProperty.RegisterAttached(
            "IsFocused", typeof(bool), typeof(DropDownGroup),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsFocusedChanged));

        public static bool GetIsFocused(DependencyObject element) => (bool)element.GetValue(IsFocusedProperty);

        public static void SetIsFocused(DependencyObject element, bool value) => element.SetValue(IsFocusedProperty, value);

        private static void OnIsFocusedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is UIElement element))
            {
                return;
            }

            element.GotFocus -= OnGotFocus;
            element.LostFocus -= OnLostFocus;
            element.GotFocus += OnGotFocus;
            element.LostFocus += OnLostFocus;
            if ((bool)e.NewValue && !element.IsFocused)
            {
                element.Focus();
            }
        }

        private static void OnGotFocus(object sender, RoutedEventArgs e) => SetIsFocused((DependencyObject)sender, true);

        private static void OnLostFocus(object sender, RoutedEventArgs e) => SetIsFocused((DependencyObject)sender, false);
    }
}
