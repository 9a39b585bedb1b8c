namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    using System;

    /// <summary>
    /// This converter will take the Max Parameter value from the MeterChartViewModel and convert to a valid percentage range
    /// </summary>
    public class MaxParameterToActiproNumericConverter : NonSingletonConverterMarkupExtension<MaxParameterToActiproNumericConverter>
    {
        /// <summary>
        /// Null, UnsetValue and NaN all become 100.0. Other values go through their string form, so
        /// "250" gives 250.0, and text that does not parse gives 0.0.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool? isValueNaN = default(bool?);

            if (value == null)
            {
                return 100.0;
            }
            else
            {
                // A type other than float, double or long yields null, and null counts as "not
                // false", so the next test also returns 100.0 for it. An int or decimal therefore
                // becomes 100.0 rather than its own value.
                isValueNaN = IsNaN(value);

                // Do some cleanup behind the scenes
                if (value == System.Windows.DependencyProperty.UnsetValue ||
                    isValueNaN != false)
                {
                    return 100.0;
                }
                else
                {
                    var numericValue = 0.0;
                    // The parse uses the current culture, and its result is ignored, so a failed
                    // parse returns 0.0.
                    double.TryParse(value.ToString(), out numericValue);
                    return numericValue;
                }
            }
        }

        /// <summary>
        /// Checks for NaN on floating point types
        /// </summary>
        /// <param name="value">The expression to check</param>
        /// <returns>True if NaN, false for a long, null for any other type</returns>
        private bool? IsNaN(object value)
        {
            // Each type is tested separately because a boxed value must be unboxed to its exact
            // type.
            if (value is float)
            {
                return float.IsNaN((float)value);
            }

            if (value is double)
            {
                return double.IsNaN((double)value);
            }

            if (value is long)
            {
                return false;
            }

            return null;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
