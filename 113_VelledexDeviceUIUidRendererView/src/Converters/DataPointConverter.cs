using Velledex.CCS.Common.Data;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    /// <summary>
    /// Converter class for parameter Y-values
    /// </summary>
    public class DataPointConverter : IMultiValueConverter
    {
        /// <summary>
        /// Kept from the last Convert call so ConvertBack can clamp against the same range and hand
        /// back the same pair and type.
        /// </summary>
        private MinMaxPair minMaxPair;
        private ArithmeticValueType arithmeticValueType;

        #region IMultiValueConverter Members

        /// <summary>
        /// Converts the source value to the target value using the specified conversion
        /// </summary>
        /// <param name="value">array of input objects: the value, its min/max pair and its arithmetic value type</param>
        /// <param name="targetType">NA</param>
        /// <param name="parameter">NA</param>
        /// <param name="culture">NA</param>
        /// <returns>value to be displayed in the Y-axis as parameter value</returns>
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            double data = 0.0;
            if(value[0] != null && value[0] != DependencyProperty.UnsetValue)
                data = System.Convert.ToDouble(value[0]);

            // An unset or null pair or type leaves the earlier value in place rather than clearing
            // it.
            if(value[1] != null && value[1] != DependencyProperty.UnsetValue)
                minMaxPair = (MinMaxPair)value[1];

            if(value[2] != null && value[2] != DependencyProperty.UnsetValue)
                arithmeticValueType = (ArithmeticValueType)value[2];

            return data;
        }

        /// <summary>
        /// Converts the target value back to the source value using the specified conversion
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetTypes"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            object[] result = new object[3];
            IComparable data = ToComparable(value);
            // Throws if no min/max pair has arrived yet, because MinMaxPair is then null.
            IComparable minimum = ToComparable(minMaxPair.MinValue);
            IComparable maximum = ToComparable(minMaxPair.MaxValue);
            // Clamps the edited value into the range, e.g. 150 with limits 0 and 100 gives 100,
            // and -5 gives 0.
            IComparable clamped = Median<IComparable>(data, minimum, maximum);
            result[0] = clamped;
            result[1] = minMaxPair;
            result[2] = arithmeticValueType;
            return result;
        }

        /// <summary>
        /// Text that fails to parse for the current type becomes 0, e.g. "-3" as Unsigned or "2.5"
        /// as an integer.
        /// </summary>
        private IComparable ToComparable(object input)
        {
            switch(arithmeticValueType)
            {
                case ArithmeticValueType.Unsigned:
                    {
                        uint unsignedValue = 0;
                        uint.TryParse(input.ToString(), out unsignedValue);
                        return unsignedValue;
                    }
                case ArithmeticValueType.Float:
                    {
                        double floatValue = 0;
                        double.TryParse(input.ToString(), out floatValue);
                        return floatValue;
                    }
                default:
                    {
                        int intValue = 0;
                        int.TryParse(input.ToString(), out intValue);
                        return intValue;
                    }
            }
        }

        private T Median<T>(T value1, T value2, T value3) where T : IComparable
        {
            // Sorting three values and taking the middle one clamps without knowing which limit is
            // lower; all three must be the same boxed type for the sort to compare them.
            List<T> lst = new List<T> { value2, value1, value3 };
            lst.Sort();
            return lst[1];
        }

        #endregion
    }
}
