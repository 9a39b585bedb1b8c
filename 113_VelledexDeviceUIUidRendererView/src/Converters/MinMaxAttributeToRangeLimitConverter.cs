namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    using SciChart.Data.Model;
    using System;

    /// <summary>
    /// This MultiBinding converter will take the max and min values and convert to a SciChart.Data.Model DoubleRange
    /// </summary>
    public class MinMaxAttributeToRangeLimitConverter : MultiBindingConverterMarkupExtension<MinMaxAttributeToRangeLimitConverter>
    {
        /// <summary>
        /// values[0] is the minimum and values[1] the maximum. Either one missing or unparseable
        /// keeps its default, -5000 or 50000.
        /// </summary>
        public override object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var min = -5000.0;
            var max = 50000.0;
            object minValue = values[0];
            object maxValue = values[1];
            double parsedValue;

            // Min and Max cannot be null and have to be double()
            if (minValue != null && double.TryParse(minValue.ToString(), out parsedValue))
            {
                min = parsedValue;
            }

            if (maxValue != null && double.TryParse(maxValue.ToString(), out parsedValue))
            {
                max = parsedValue;
            }

            // Reversed limits are swapped so the range is always ascending. For example, min 80
            // and max 20 give a range of 20 to 80.
            if (min > max)
            {
                var swap = max;
                max = min;
                min = swap;
            }
              
            return new DoubleRange(min, max);
        }

        /// <summary>
        /// One-way only; the converted value is never written back.
        /// </summary>
        public override object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
