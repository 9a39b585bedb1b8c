/*
 * Turns an item view model's read-only flag into an enabled flag, where enabled is the inverse of
 * IsReadOnly.
 */
using System;
using System.Windows;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    public class ReadOnlyToIsEnabledFlagConverter : ConverterMarkupExtension<ReadOnlyToIsEnabledFlagConverter>
    {
        public override object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            IItemViewModel itemViewModel = value as IItemViewModel;
            // Anything that is not an IItemViewModel, including null, yields false and so disables
            // the control.
            if (itemViewModel == null)
            {
                return false;
            }

            return !itemViewModel.IsReadOnly;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Passes the value back unchanged.
            return value;
        }
    }
}
