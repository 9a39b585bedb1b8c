/*
 * Decides whether a gauge pointer is shown from three bound values: two optional boolean flags and
 * a value that must be a real number. Either flag set to false hides the pointer. A null or unset
 * flag is ignored. A missing value leaves the pointer visible, and any value that is not a non-NaN
 * double or float hides it.
 */
using System;
using System.Windows;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    /// <summary>
    /// Value converter that decides whether a gauge pointer is visible.
    /// </summary>
    public class ActiproGaugePointerVisibilityConverter : MultiBindingConverterMarkupExtension<ActiproGaugePointerVisibilityConverter>
    {
        /// <summary>
        /// Convert
        /// </summary>
        public override object Convert(object[] value, Type targetType,
                                       object parameter, System.Globalization.CultureInfo culture)
        {
            // A null or unset flag does not hide the pointer; only an explicit false does.
            if (value[0] != null && value[0] != DependencyProperty.UnsetValue && !(bool)value[0])
                return Visibility.Hidden;

            if (value[1] != null && value[1] != DependencyProperty.UnsetValue && !(bool)value[1])
                return Visibility.Hidden;

            // A missing value counts as visible; only a value that is present is checked further.
            if (value[2] == null || value[2] == DependencyProperty.UnsetValue)
                return Visibility.Visible;

            bool? isNaN = IsNaN(value[2]);
            // IsNaN returns null for types other than double and float, so an int 5 hides the
            // pointer, just like double.NaN.
            if (isNaN != false) return Visibility.Hidden;

            // Only a non-NaN double or float reaches this line, for example 3.5, which is shown.
            return double.TryParse(value[2].ToString(), out _) ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Returns true or false for double and float values, and null for any other type.
        /// </summary>
        private bool? IsNaN(object value)
        {
            switch (value)
            {
                case double dbl:
                    return double.IsNaN(dbl);
                case float flt:
                    return float.IsNaN(flt);
                default:
                    return new Nullable<bool>();
            }
        }

        // No need to implement converting back on a one-way binding
        /// <summary>
        /// Convert back
        /// </summary>
        public override object[] ConvertBack(object value, Type[] targetType,
                               object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
