/*
 * Like the two-value variant, picks a Visibility from bound values read as strings, but takes a
 * third value that must also be set before the element can show.
 */
using ActiproSoftware.Windows.Data;
using System;
using System.Windows;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    public class ImageHiddenBoolToVisibilityMultiValueConverter : MultiBindingConverterMarkupExtension<ImageHiddenBoolToVisibilityMultiValueConverter>
    {
        public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string isAttributeVisible = values[0].ToString();
            string dataDisplayMode = values[1].ToString();

            // Both the third value and the attribute-visible flag must read exactly "True" for
            // Visible; otherwise table mode gives Collapsed and every other mode gives Hidden.
            if (values[2].ToString().Equals("True") && isAttributeVisible.Equals("True"))
                return Visibility.Visible;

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
