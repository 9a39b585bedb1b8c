/*
 * Lets XAML mark any element as holding a valid or invalid value through the attached bool
 * IsValueValid.
 */
using System.Windows;

namespace Velledex.DeviceUI.Actions.View.Helper
{
    public partial class InvalidInputPopupBalloonHelper
    {
        #region Property IsValueValid

        public static DependencyProperty IsValueValidProperty
            = DependencyProperty.RegisterAttached(
                "IsValueValid",
                typeof(bool), typeof(InvalidInputPopupBalloonHelper),
                new PropertyMetadata(OnIsValueValidChanged));

        /// <summary>
        /// Setting a value different from the element's current one runs OnIsValueValidChanged for
        /// that element.
        /// </summary>
        public static void SetIsValueValid(DependencyObject d, bool value)
        {
            d.SetValue(IsValueValidProperty, value);
        }
        #endregion Property IsValueValid

    }
}
