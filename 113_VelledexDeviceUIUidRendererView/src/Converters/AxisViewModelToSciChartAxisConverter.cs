/*
 * Makes one SciChart axis view from bound values: scaling, axis view model, width, height and an
 * optional major-tick flag. Logarithmic scaling yields a LogarithmicNumericAxisView. Any other
 * scaling, including a non-enum value that isn't unset, yields a NumericAxisView whose
 * GraphTickProvider gets the sizes and the flag. Either axis takes the view model's Id.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows;

using Velledex.CCS.Common.Data;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.View.ItemView.Graphs;
using Velledex.DeviceUI.UidRenderer.View.ItemView.Graphs.NumericAxis;

using SciChart.Charting.Visuals.Axes;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    public class AxisViewModelToSciChartAxisConverter : MultiBindingConverterMarkupExtension<AxisViewModelToSciChartAxisConverter>
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            object scaling = values[0];

            // Get the axis view model
            IAxisViewModel axisViewModel = values[1] as IAxisViewModel;

            // Get the width and height enum.
            HeightAndWidthEnum width = HeightAndWidthEnum.UNDEFINED;
            HeightAndWidthEnum height = HeightAndWidthEnum.UNDEFINED;
            if (values[2] != DependencyProperty.UnsetValue && axisViewModel != null)
            {
                width = (HeightAndWidthEnum)values[2];
            }

            if (values[3] != DependencyProperty.UnsetValue && axisViewModel != null)
            {
                height = (HeightAndWidthEnum)values[3];
            }

            // Get ShowMajorTick flag.
            var showMajorTicks = false;
            // The flag slot is optional: with only four values, or a non-bool fifth value, major
            // ticks stay off.
            if (values.Length > 4 && values[4] is bool value)
            {
                showMajorTicks = value;
            }

            AxisBase axis = null;

            // An unset scaling or a missing view model returns null, which the collection
            // converter skips.
            if (scaling == DependencyProperty.UnsetValue)
            {
                return axis;
            }
            else if (axisViewModel == null)
            {
                return axis;
            }
            else if (scaling is ScalingEnum scale && scale == ScalingEnum.Logarithmic)
            {
                axis = new LogarithmicNumericAxisView(axisViewModel);
            }
            else
            {
                // Only this branch builds a tick provider, so width, height and the flag never
                // reach a logarithmic axis.
                axis = new NumericAxisView(axisViewModel)
                {
                    TickProvider = new GraphTickProvider(width, height, showMajorTicks)
                };
            }

            // Set the Axis ID property.
            axis.Id = axisViewModel.Id;

            return axis;
        }

        public override object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
