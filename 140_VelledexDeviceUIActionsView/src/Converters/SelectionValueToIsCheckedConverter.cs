using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Velledex.DeviceUI.Actions.View.Converters
{
#nullable disable

    //################################################################################################################
    /// <summary>
    /// Converter between option selection and a boolean which specifies whether the selection is active.
    /// </summary>
    public class SelectionValueToIsCheckedConverter : IMultiValueConverter
    {
        /// <summary>
        /// The actual selected value (for the list box).
        /// </summary>
        private object _selectedValue;

        /// <summary>
        /// The value of the associated selector (for a radio button).
        /// </summary>
        private object _selectorValue;

        //************************************************************************************************************
        /// <summary>
        /// Converts the multi-values (two: selected value and selector value) into a boolean value.
        /// </summary>
        /// <param name="values">The binding values (selected value and associated selector value).</param>
        /// <param name="targetType">The target type (must be boolean).</param>
        /// <param name="parameter">A parameter (must be null).</param>
        /// <param name="culture">The current culture.</param>
        /// <returns>The result of the conversion (boolean).</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Stays false when values is null, does not hold exactly two entries, or either entry
            // cannot be converted to UInt32, so the radio-style choice shows as unchecked.
            var selected = false;
            if (values != null)
            {
                if (values.Count() == 2)
                {
                    try
                    {
                        // Both values are converted to UInt32 so that, for example, an int 3 and a
                        // uint 3 compare equal as boxed uint values. Values are cached in fields
                        // for ConvertBack, so one converter instance should serve only one
                        // binding.
                        _selectedValue = System.Convert.ToUInt32(values[0]);
                        _selectorValue = System.Convert.ToUInt32(values[1]);
                        // Boxed Equals compares the numeric values here, not the references.
                        selected = _selectedValue.Equals(_selectorValue) ? true : false;
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            return selected;
        }

        //************************************************************************************************************
        /// <summary>
        /// Converts a boolean value back into the multi-values (two: selected value and selector value).
        /// </summary>
        /// <param name="value">The boolean value.</param>
        /// <param name="targetTypes">The target types of the converted values (must both be uint32).</param>
        /// <param name="parameter">A parameter (must be null).</param>
        /// <param name="culture">The current culture.</param>
        /// <returns>The converted two values (selected value and selector value).</returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            var values = new object[2];

            //-----------------------------------------------
            if ((bool)value == true)
            {
                // Checking the option makes its own value the selection. Unchecking leaves the
                // cached selection unchanged.
                _selectedValue = _selectorValue;
            }

            // If no Convert ran before, both fields are null and yield 0. If a cached value cannot
            // be converted, the remaining array entries stay null.
            try
            {
                values[0] = System.Convert.ToUInt32(_selectedValue);
                values[1] = System.Convert.ToUInt32(_selectorValue);
            }
            catch (Exception)
            {
            }

            //-----------------------------------------------
            return values;
        }
    }
}
