namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    using System;
    using System.Globalization;

    using Velledex.CCS.Common.Data.BitEnumeration;

    /// <summary>
    /// Defines the <see cref="BitEnumItemToHexConverter" />
    /// </summary>
    public class BitEnumItemToHexConverter : NonSingletonConverterMarkupExtension<BitEnumItemToHexConverter>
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
            return null;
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
            if (value == null)
            {
                return string.Empty;
            }

            // A bit item is shown without the "0x" prefix, while plain values get one.
            if (value is BitEnumeratedItem)
            {
                var result = ((BitEnumeratedItem)value).Value;
                return result.ToString("X");
            }

            // Text that already carries the prefix passes through unchanged, which keeps "0x" from
            // being added twice.
            if (value.ToString().StartsWith("0x"))
            {
                return value.ToString();
            }

            // The X format only applies to integral values; other types come out as their ToString
            // text with "0x" in front.
            var hex = string.Format("{0:X}", value);
            return "0x" + hex;
        }

        #endregion Methods
    }
}
