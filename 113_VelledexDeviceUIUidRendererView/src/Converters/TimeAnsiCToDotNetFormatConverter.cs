using Velledex.DeviceUI.UidRenderer.View.Helpers;
using System;
using System.Globalization;
using System.Windows;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    /// <summary>
    /// Convert AnsiC Format time to the appropriate dotNet string format.
    /// </summary>
    public class TimeAnsiCToDotNetFormatConverter : ConverterMarkupExtension<TimeAnsiCToDotNetFormatConverter>
    {
        /// <summary>
        /// Convert the time.  We have to test if the value is the DependencyProperty.UnsetValue because
        /// older versions of the .Net Framework (less then 4.5) will throw an exception instead of returning value.
        /// </summary>
        /// <param name="value">format date time marked in ASNI C Date/Time format standards</param>
        /// <param name="targetType">Format time type</param>
        /// <param name="parameter">Unused</param>
        /// <param name="culture">Unsued</param>
        /// <returns></returns>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null and UnsetValue are passed through unchanged, so a binding with no value yet
            // returns that value rather than an error.
            if (value == null || value == DependencyProperty.UnsetValue)
            {
                return value;
            }

            // Any value is formatted with ToString before translation, so non-string inputs are
            // translated from their text form; parameter and culture are ignored.
            return (FormatHelper.TranslateFormatTime(value.ToString()));
        }

        /// <summary>
        ///  No ConvertBack Implemented.
        /// </summary>
        /// <param name="value">Unused</param>
        /// <param name="targetType">Unused</param>
        /// <param name="parameter">Unused</param>
        /// <param name="culture">Unused</param>
        /// <returns></returns>
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only; a TwoWay binding through this converter throws on write-back.
            throw new NotImplementedException();
        }
    }
}
