/*
 * Binding converter that maps a vertical axis view model to the axis id a series attaches to;
 * conversion is one-way, and ConvertBack returns null.
 */
using System;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels;

namespace Velledex.DeviceUI.UidRenderer.View.Converters;

public class VerticalAxisObjectToYAxisIdConverter : NonSingletonConverterMarkupExtension<VerticalAxisObjectToYAxisIdConverter>
{
    public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        string axisId;

        if (value is AxisViewModel axisViewModel)
        {
            axisId = axisViewModel.Id;
        }
        else
        {
            // Any value that is not an AxisViewModel, null included, falls back to the fixed id
            // "YPrimary".
            axisId = "YPrimary";
        }

        return axisId;
    }

    public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        return null;
    }
}
