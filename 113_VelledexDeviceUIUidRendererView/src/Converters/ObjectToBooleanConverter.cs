using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Data;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.DeviceUI.UidRenderer.Common;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    /// <summary>
    ///     Converter for converting to Boolean based on supplied ConversionType
    /// </summary>
    public class ObjectToBooleanConverter : ConverterMarkupExtension<ObjectToBooleanConverter>
    {

        /// <summary>
        ///     Implementation of IValueConverter's method
        /// </summary>
        /// <param name="value">Input value</param>
        /// <param name="targetType">Target type </param>
        /// <param name="parameter">Optional parameters</param>
        /// <param name="culture">CultureInfo</param>
        /// <returns>Converted value</returns>
        public override object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            var boolValue = false;
            Value uidValue;

            try
            {
                // A null value shows as an empty string rather than "False".
                if (value == null)
                    return string.Empty;

                uidValue = value as Value;
                // Value wrappers are unwrapped to their Data; strings must read "true" or "false"
                // in any case, numbers count as true when non-zero.
                boolValue = System.Convert.ToBoolean(uidValue != null ? uidValue.Data : value);
            }
            catch (Exception)
            {
                // On a failed conversion the error is logged and the value shows as "False".
                UidRendererServiceLocator.Instance.Logger.Log(new CCS.Common.Logging.Interfaces.LogEntry(
                    "ObjectToBooleanConverter: Convert", TraceEventType.Error));
            }
            // Returns display text, not a bool.
            return boolValue ? "True" : "False";
        }

        /// <summary>
        ///     Implementation of IValueConverter's method
        /// </summary>
        /// <param name="value">Input value</param>
        /// <param name="targetType">Target type </param>
        /// <param name="parameter">Optional parameters</param>
        /// <param name="culture">CultureInfo</param>
        /// <returns>Converted value</returns>
        public override object ConvertBack(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            var convertedValue = false;

            try
            {
                // Null is written back as false.
                if (value == null)
                {
                    return false;
                }

                // Anything that cannot be converted is logged and written back as false.
                convertedValue = System.Convert.ToBoolean(value);

            }
            catch (Exception)
            {
                UidRendererServiceLocator.Instance.Logger.Log(new CCS.Common.Logging.Interfaces.LogEntry(
                    "ObjectToBooleanConverter: ConvertBack", TraceEventType.Error));
            }

            return convertedValue;
        }
    }
}
