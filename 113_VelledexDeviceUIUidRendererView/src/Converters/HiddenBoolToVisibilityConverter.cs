/*
 * Converts a boolean to Visibility, where false hides the element but keeps its layout space.
 */
using System;
using System.Windows;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    public class HiddenBoolToVisibilityConverter : NonSingletonConverterMarkupExtension<HiddenBoolToVisibilityConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only a boxed boolean false gives Hidden; true, null and non-boolean values all yield
            // Visible.
            if(value is bool && (bool)value == false)
            {
                return Visibility.Hidden;
            }
            else
            {
                return Visibility.Visible;
            }
        }

        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
