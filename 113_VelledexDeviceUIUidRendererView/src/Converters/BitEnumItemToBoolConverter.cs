namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    using Velledex.CCS.Common.Data.BitEnumeration;
    using Velledex.DeviceUI.UidRenderer.Common.Helpers;

    /// <summary>
    /// Defines the <see cref="BitEnumItemToBoolConverter" />
    /// </summary>
    public class BitEnumItemToBoolConverter : IMultiValueConverter
    {
        #region Fields

        /// <summary>
        /// Defines the _value
        /// </summary>
        private object _value;

        /// <summary>
        /// Defines the _enumeratedItem
        /// </summary>
        private BitEnumeratedItem _enumeratedItem;

        #endregion Fields

        #region Methods

        /// <summary>
        /// The Convert
        /// </summary>
        /// <param name="value">The value<see cref="object[]"/></param>
        /// <param name="targetType">The targetType<see cref="Type"/></param>
        /// <param name="parameter">The parameter<see cref="object"/></param>
        /// <param name="culture">The culture<see cref="CultureInfo"/></param>
        /// <returns>The <see cref="object"/></returns>
        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unchecked is the fallback when the inputs are unset, null or not a bit item, and
            // also when any conversion throws.
            var result = false;
            try
            {
                if (value[0] != DependencyProperty.UnsetValue && value[1] != DependencyProperty.UnsetValue && value[0] != null && value[1] != null && value[1] is BitEnumeratedItem)
                {
                    // The raw value and item are kept on the instance so ConvertBack can rebuild
                    // the flags, which ties each instance to one binding.
                    _value = value[0];
                    _enumeratedItem = (BitEnumeratedItem)value[1];
                    // The bound value is unwrapped before conversion, because ToUInt32 needs a
                    // numeric value or a numeric string.
                    _value = CommonConverter.GetValueData(_value);
                    var convertedValue = System.Convert.ToUInt32(_value);
                    var convertedEnumItem = System.Convert.ToUInt32(_enumeratedItem.Value);
                    // Any shared bit counts as checked, so an item mask of 0x6 against a value of
                    // 0x2 shows as checked.
                    result = (convertedValue & convertedEnumItem) != 0;
                }
            }
            catch (Exception)
            {
                // Do nothing if there's an exception
            }

            return result;
        }

        /// <summary>
        /// The ConvertBack
        /// </summary>
        /// <param name="value">The value<see cref="object"/></param>
        /// <param name="targetTypes">The targetTypes<see cref="Type[]"/></param>
        /// <param name="parameter">The parameter<see cref="object"/></param>
        /// <param name="culture">The culture<see cref="CultureInfo"/></param>
        /// <returns>The <see cref="object[]"/></returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            var boolValue = (bool)value;
            var newValue = new object[2];
            try
            {
                var valueExtracted = System.Convert.ToUInt32(_value);
                var enumItem = System.Convert.ToUInt32(_enumeratedItem.Value);
                var mergedValue = valueExtracted;

                // Clearing the box turns off every bit of the item mask, and checking it turns
                // them all on. With 0x5 and item 0x4, unchecking gives 0x1 and checking again
                // gives 0x5.
                switch (boolValue)
                {
                    case false:
                        // When the state already matches, mergedValue keeps the old value.
                        if ((valueExtracted & enumItem) != 0)
                        {
                            mergedValue = valueExtracted & ~enumItem;
                        }
                        break;
                    case true:
                        if ((valueExtracted & enumItem) == 0)
                        {
                            mergedValue = valueExtracted | enumItem;
                        }
                        break;
                }

                // The result is stored back so the next ConvertBack starts from the value just
                // written.
                _value = mergedValue;
                newValue[0] = _value;
                newValue[1] = _enumeratedItem;
            }
            catch (Exception)
            {
                // Do nothing if there's an exception
            }

            // If the cast or a conversion throws, both slots in the returned array stay null.
            return newValue;
        }

        #endregion Methods
    }
}
