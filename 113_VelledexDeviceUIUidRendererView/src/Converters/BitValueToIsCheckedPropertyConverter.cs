namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    using System;
    using System.Globalization;

    using Velledex.DeviceUI.UidRenderer.Common.Helpers;

    /// <summary>
    /// Defines the <see cref="BitValueToIsCheckedPropertyConverter" />
    /// </summary>
    public class BitValueToIsCheckedPropertyConverter : ConverterMarkupExtension<BitValueToIsCheckedPropertyConverter>
    {
        #region Methods

        /// <summary>
        /// The ConvertBack
        /// </summary>
        /// <param name="value">The value<see cref="object"/></param>
        /// <param name="targetType">The targetType<see cref="Type"/></param>
        /// <param name="parameter">The parameter<see cref="object"/></param>
        /// <param name="culture">The culture<see cref="CultureInfo"/></param>
        /// <returns>The <see cref="object"/></returns>
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast throws for anything that isn't a bool, even though the result is unused.
            // ToUInt32 then maps true to 1 and false to 0.
            var boolValue = (bool)value;

            return System.Convert.ToUInt32(value);
        }

        /// <summary>
        /// The Convert
        /// </summary>
        /// <param name="value">The value<see cref="object"/></param>
        /// <param name="targetType">The targetType<see cref="Type"/></param>
        /// <param name="parameter">The parameter<see cref="object"/></param>
        /// <param name="culture">The culture<see cref="CultureInfo"/></param>
        /// <returns>The <see cref="object"/></returns>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var isChecked = 0;
            if (value != null)
            {
               // Any value above zero, in any bit, counts as checked; null is unchecked.
               value = CommonConverter.GetValueData(value);

              // ToUInt32 throws on negative or non-numeric data, and nothing here catches it.
              if (System.Convert.ToUInt32(value) > 0)
                isChecked = 1;
            }

            return isChecked != 0;
        }

        #endregion Methods
    }
}
