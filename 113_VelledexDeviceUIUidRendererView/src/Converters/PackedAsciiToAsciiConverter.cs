using System;
using System.Globalization;
using System.Text;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    /// <summary>
    /// Shows each ASCII byte of the value's text as a decimal code separated by spaces.
    /// </summary>
    public class PackedAsciiToAsciiConverter : ConverterMarkupExtension<PackedAsciiToAsciiConverter>
    {
        /// <summary>
        /// Convert the packed ascii value to ascii.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Encoding encoding = Encoding.ASCII;
            // A null value is treated as empty text.
            string sourceString = value?.ToString() ?? string.Empty;
            string sGroup = string.Empty;

            // Characters outside ASCII are encoded as the '?' byte, so they show as 63.
            var bytes = encoding.GetBytes(sourceString);
            for (int i = 0; i < bytes.Length; i++)
            {
                var stringByte = bytes[i];

                // Every code is prefixed with a space, so "AB" gives " 65 66" and empty input
                // gives an empty string.
                sGroup = sGroup + " " + stringByte;
            }
            
            char[] chars = encoding.GetString(bytes).ToCharArray();
            return sGroup;
        }

        /// <summary>
        /// Convert the value back.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
