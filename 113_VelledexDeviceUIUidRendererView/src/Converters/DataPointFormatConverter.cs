using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System;
using System.Globalization;
using System.Windows;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    /// <summary>
    /// Converter class for parameter Y-values
    /// </summary>
    public class DataPointFormatConverter : NonSingletonConverterMarkupExtension<DataPointFormatConverter>
    {
        #region DataPointFormatConverter Members
        /// <summary>
        /// Converts the source value to the target value using the specified conversion
        /// </summary>
        /// <param name="value">source value</param>
        /// <param name="targetType">target Type</param>
        /// <param name="parameter">NA</param>
        /// <param name="culture">NA</param>
        /// <returns>number format for the Y-axis</returns>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not an arithmetic parameter view model gets the whole-number
            // format.
            if(!(value is IArithmeticParameterViewModel) || value == DependencyProperty.UnsetValue)
            {
                return "N0";
            }
            // Only Float values show decimals: "F3" gives three, e.g. 2.5 shows as 2.500, while
            // "N0" rounds and adds group separators, e.g. 1234.6 shows as 1,235.
            if(((IArithmeticParameterViewModel)value).ArithmeticValueType != Interfaces.ArithmeticValueType.Float)
            {
                return "N0";
            }
            return "F3";
        }

        /// <summary>
        /// Not Implemented
        /// </summary>
        /// <param name="value">NA</param>
        /// <param name="targetType">NA</param>
        /// <param name="parameter">NA</param>
        /// <param name="culture">NA</param>
        /// <returns>not returns</returns>
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
    }
}
