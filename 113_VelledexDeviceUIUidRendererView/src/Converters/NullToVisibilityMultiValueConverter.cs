/*
 * Shows the target when at least one bound value is non-null, set and has non-empty text, and
 * collapses it otherwise, including for an empty array. The scan is the same as the boolean
 * multi-value converter's, with Visibility instead of false and true.
 */
using System;
using System.Windows;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    public class NullToVisibilityMultiValueConverter : MultiBindingConverterMarkupExtension<NullToVisibilityMultiValueConverter>
    {

        public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Visibility isVisible = Visibility.Collapsed;
            object[] valuesArr = values;
            for (int i = 0; i < valuesArr.Length; i++)
            {
                object value = values[i];
                if (value != null)
                {
                    // For example, {UnsetValue, "", 5} stops at 5 and gives Visible, while {null,
                    // ""} stays Collapsed.
                    if (value == DependencyProperty.UnsetValue || string.IsNullOrEmpty(value.ToString()))
                    {
                        continue;
                    }
                    isVisible = Visibility.Visible;
                    break;
                }
            }
            return isVisible;
        }

        public override object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns null, so the converter gives nothing back to its sources.
            return null;
        }
    }
}
