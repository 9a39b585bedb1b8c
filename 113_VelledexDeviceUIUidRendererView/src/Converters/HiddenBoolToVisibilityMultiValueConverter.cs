/*
 * Chooses a Visibility from two bound values, both compared as strings: the first is an
 * attribute-visible flag and the second a display mode.
 */
using ActiproSoftware.Windows.Data;
using System;
using System.Windows;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    public class HiddenBoolToVisibilityMultiValueConverter : MultiBindingConverterMarkupExtension<HiddenBoolToVisibilityMultiValueConverter>
    {
        public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string isAttributeVisible = values[0].ToString();
            string dataDisplayMode = values[1].ToString();
            if (isAttributeVisible.Equals("True"))
                return Visibility.Visible;

            // A visible flag reading exactly "True" wins; otherwise table mode collapses the
            // element so it frees its space, while any other mode hides it and keeps its layout
            // slot.
            if (!dataDisplayMode.Equals("Table"))
                return Visibility.Hidden;
            else
                return Visibility.Collapsed;
        }

        public override object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
