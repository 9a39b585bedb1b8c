/*
 * Builds the visible Y range for a graph from a min and a max attribute, falling back to a
 * supplied range when either attribute is missing. With the fallback range, a zero-height range is
 * widened by 3 on each side in place, and that same object is returned. Otherwise the parsed
 * attributes, defaulting to 0 and 100, are nudged away from matching range ends and ordered so
 * that min never exceeds max.
 */
using SciChart.Data.Model;
using System;
using System.Globalization;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    public class GraphMinMaxAttributeToVisibleRangeConverter : MultiBindingConverterMarkupExtension<GraphMinMaxAttributeToVisibleRangeConverter>
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var minValue = values[0];
            var maxValue = values[1];
            var yRangeToGraph = values[2] as IRange;

            double min = 0;
            double max = 100;
            double minAttributeData;
            double maxAttributeData;

            double returnMinValue;
            double returnMaxValue;

            // Example: a fallback range of 5 to 5 is changed to 2 to 8, so the chart has some
            // height.
            if (yRangeToGraph != null && (minValue == null || maxValue == null))
            {
                min = (double)yRangeToGraph.Min;
                max = (double)yRangeToGraph.Max;
                if (yRangeToGraph.Min.Equals(yRangeToGraph.Max))
                {
                    yRangeToGraph.SetMinMax(min - 3, max + 3);
                }
                return yRangeToGraph;
            }

            if (minValue != null)
            {
                if (double.TryParse(minValue.ToString(), out minAttributeData))
                {
                    min = minAttributeData;
                }

                // A min equal to the fallback range's minimum is moved just below it by 0.00001,
                // and a max equal to its maximum is moved just above it in the same way.
                if (yRangeToGraph != null && min == (double)yRangeToGraph.Min)
                {
                    min = min - 0.00001;
                }
            }

            if (maxValue != null)
            {
                if (double.TryParse(maxValue.ToString(), out maxAttributeData))
                {
                    max = maxAttributeData;
                }

                if (yRangeToGraph != null && max == (double)yRangeToGraph.Max)
                {
                    max = max + 0.00001;
                }
            }

            returnMinValue = min;
            returnMaxValue = max;

            // Example: min "50" and max "10" give the range 10 to 50.
            if (min > max)
            {
                returnMinValue = max;
                returnMaxValue = min;
            }

            return new DoubleRange(returnMinValue, returnMaxValue);
        }

        /// <summary>
        /// Range changes are not written back to the attributes; this always returns null.
        /// </summary>
        public override object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
