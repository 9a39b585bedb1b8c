/*
 * Turns a bound class-flag value into a boolean for WPF bindings: true when the Diagnostic flag is
 * set, and false for null, unset or non-ClassEnum input. Conversion back is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Velledex.CCS.Common.Data;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    public class ClassDiagnosticToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool result = false;
            if(value != DependencyProperty.UnsetValue && value != null && value is ClassEnum)
            {
                ClassEnum classValue = (ClassEnum)value;

                // The check is bitwise, so a value that combines Diagnostic with other flags still
                // yields true.
                if((classValue & ClassEnum.Diagnostic) != 0)
                    result = true;
            }
            return result;
        }

        public object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
