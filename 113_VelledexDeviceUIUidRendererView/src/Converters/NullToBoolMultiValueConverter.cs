/*
 * Returns false as soon as one bound value is non-null, set and has non-empty text. Otherwise it
 * returns true, which includes an empty values array. ConvertBack throws NotSupportedException.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    public class NullToBoolMultiValueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool isFalse = true;
            object[] valuesArr = values;
            for (int i = 0; i < valuesArr.Length; i++)
            {
                object value = values[i];
                if (value != null)
                {
                    // UnsetValue and empty text count the same as null, so {null, "", "x"} gives
                    // false, and {null, ""} gives true.
                    if (value == DependencyProperty.UnsetValue || string.IsNullOrEmpty(value.ToString()))
                    {
                        continue;
                    }
                    isFalse = false;
                    break;
                }
            }
            return isFalse;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
