using Velledex.CCS.Common.Data.ValueData;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Velledex.DeviceUI.Actions.View.Converters
{
#nullable disable

    //################################################################################################################
    /// <summary>
    /// Converter between a base value and a value of a (customized) target type.
    /// </summary>
    public class ValueToTargetTypeConverter : IValueConverter
    {
        /// <summary>
        /// The type of the source value.
        /// </summary>
        private Type _sourceType;

        //************************************************************************************************************
        /// <summary>
        /// Converts a base value into a value of a target type.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">A parameter (must be null).</param>
        /// <param name="culture">The current culture.</param>
        /// <returns>The converted value.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A Value wrapper is unwrapped so that only its Data is converted and shown.
            if (value is Value)
            {
                value = ((Value)value).Data;
            }

            object targetValue = value;
            // Null and DependencyProperty.UnsetValue pass through unchanged and leave the
            // remembered source type as it was.
            if ((value != null) && (value != DependencyProperty.UnsetValue))
            {
                // The type of the last converted value is remembered so that ConvertBack can
                // restore it. If one instance is shared by several bindings, the last Convert
                // decides the type for all of them.
                _sourceType = value.GetType();
                targetValue = Helper.CommonConverter.ConvertToTargetType(value, targetType);
            }

            return targetValue;
        }

        //************************************************************************************************************
        /// <summary>
        /// Converts a target value back into a base value.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">A parameter (must be null).</param>
        /// <param name="culture">The current culture.</param>
        /// <returns>The converted value.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            object outValue = value;
            if (value != null)
            {
                // Before any non-null Convert, _sourceType is still null when passed here.
                outValue = Helper.CommonConverter.ConvertToTargetType(value, _sourceType);
            }

            return outValue;
        }
    }
}
