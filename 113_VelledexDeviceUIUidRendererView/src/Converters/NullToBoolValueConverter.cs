/*
 * Returns true for null, DependencyProperty.UnsetValue or a value whose text is empty. ConvertBack
 * passes the value back unchanged.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    public class NullToBoolValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool isFalse = true;
            if (value != null)
            {
                if (value != DependencyProperty.UnsetValue)
                {
                    // Only empty text counts as missing, so 0 gives false because "0" is not
                    // empty.
                    isFalse = string.IsNullOrEmpty(value.ToString());
                }
            }
            return isFalse;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
