namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    using System;
    using System.Globalization;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Windows.Data;
    using System.Windows;

    /// <summary>
    /// Defines the <see cref="ByteToBitstringConverter" />
     /// </summary>
    public class ByteToBitstringConverter : IMultiValueConverter
    {
        /// <summary>
        /// Defines the bitWidth
        /// </summary>
        private int bitWidth;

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
            var bitString = string.Empty;
            // The array itself is compared with UnsetValue here, not its elements.
            if (value == DependencyProperty.UnsetValue)
            {
              return bitString;
            }

            if (value != null)
            {
                if (value[0] != null)
                {
                    // The cast throws if the first value is not a byte array. The second value
                    // must parse as an integer bit width and is kept for ConvertBack.
                    var valueBytes = (byte[])value[0];
                    bitWidth = int.Parse(value[1].ToString());
                    bitString = bytesToString(valueBytes);
                }
            }

            return bitString;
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
            var valueString = (string)value;
            // Short edits are padded on the right with zeros up to the bit width, so "101" with
            // width 8 becomes "10100000".
            valueString = valueString.PadRight(bitWidth, '0');
            var convBackObject = new object[2];
            // Text that is not all 0s and 1s is passed back as is, so the binding gets the string
            // instead of bytes.
            if (Regex.IsMatch(valueString.Trim(), @"^[01]+$"))
            {
                convBackObject[0] = stringToBytes(valueString);
            }
            else
            {
                convBackObject[0] = value;
            }

            // The width is handed back unchanged alongside the bytes.
            convBackObject[1] = bitWidth;
            return convBackObject;
        }

        /// <summary>
        /// The bytesToString
        /// </summary>
        /// <param name="bytes">The bytes<see cref="byte[]"/></param>
        /// <returns>The <see cref="string"/></returns>
        private string bytesToString(byte[] bytes)
        {
            var sb = new StringBuilder();
            for (var i = 0; i < bytes.Length; i++)
            {
                var x = bytes[i];
                // Each byte becomes 8 digits, most significant bit first, so 5 gives "00000101".
                sb.Append(System.Convert.ToString(x, 2).PadLeft(8, '0'));
            }

            return sb.ToString();
        }

        /// <summary>
        /// The stringToBytes
        /// </summary>
        /// <param name="s">The s<see cref="string"/></param>
        /// <returns>The <see cref="byte[]"/></returns>
        private byte[] stringToBytes(string s)
        {
            // The width is assumed to be a multiple of 8. Otherwise the last Substring runs past
            // the end or the index leaves the array. Input longer than the width is dropped.
            var v = new byte[bitWidth / 8];

            for (var i = 0; i < bitWidth; i += 8)
            {
                v[i / 8] = System.Convert.ToByte(s.Substring(i, 8), 2);
            }

            return v;
        }
    }
}
