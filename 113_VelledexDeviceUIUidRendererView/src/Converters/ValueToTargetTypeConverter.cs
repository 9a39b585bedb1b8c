using System;
using System.Linq;
using System.Windows.Data;
using Velledex.DeviceUI.UidRenderer.Common.Helpers;
using Velledex.CCS.Common.Data.ValueData;
using System.Windows;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    /// <summary>
    /// Value to target type converter 
    /// </summary>
    public class ValueToTargetTypeConverter : IValueConverter
    {
        /// <summary>
        /// Remembers the unwrapped source type from the last Convert so ConvertBack can restore it;
        /// shared across all bindings using this instance.
        /// </summary>
        private Type sourceType;

        /// <summary>
        /// Converter class value from source to target.
        /// </summary>
        /// <param name="value">Source value.</param>
        /// <param name="targetType">Target type.</param>
        /// <param name="parameter">Parameter.</param>
        /// <param name="culture">Culture.</param>
        /// <returns>Converted value.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object returnValue = value;
            // Unset and null pass through unchanged, and sourceType keeps its earlier value.
            if (value == DependencyProperty.UnsetValue || value == null)
            {
                return returnValue;
            }

            if (value is Value)
            {
                value = ((Value)value).Data;
            }

            // A Value whose Data is null returns the original wrapper, not null.
            if (value == null || value == DependencyProperty.UnsetValue)
            {
                return returnValue;
            }

            this.sourceType = value.GetType();

            returnValue = CommonConverter.ConvertToTargetType(value, targetType);
            return returnValue;
        }

        /// <summary>
        /// Converter class value from target to source
        /// </summary>
        /// <param name="value">Target value.</param>
        /// <param name="targetType">Source type.</param>
        /// <param name="parameter">Parameter.</param>
        /// <param name="culture">Culture.</param>
        /// <returns>Orginal value.</returns>       
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object returnValue = value;
            if (value != null)
            {
                // If Convert never ran with a non-null value, sourceType is still null when this
                // is called.
                returnValue = CommonConverter.ConvertToTargetType(value, sourceType);
            }
            return returnValue;
        }
    }
}
