/*
 * Resolves the horizontal-axis object bound to a series into an axis identifier string, taken from
 * the AxisViewModel's Id.
 */
using ActiproSoftware.Windows.Data;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels;
using System;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    public class HorizontalAxisObjectToXAxisConverter : NonSingletonConverterMarkupExtension<HorizontalAxisObjectToXAxisConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var axisViewModel = value as AxisViewModel;
            // This fallback identifier is returned when the value is null or not an AxisViewModel;
            // ConvertBack gives null.
            var xPrimary = "XPrimary";
            if (axisViewModel != null)
            {
                return axisViewModel.Id;
            }
            return xPrimary;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
