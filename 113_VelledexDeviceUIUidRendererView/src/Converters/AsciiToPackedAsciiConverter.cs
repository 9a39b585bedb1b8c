/*
 * Turns a bound value's text into a list of decimal byte values. It packs each group of four ASCII
 * characters into three bytes, keeping the low six bits of each character. Convert calls
 * to6bitPacked and puts a space before each byte. Any exception, including one from a null value,
 * is written to the console, and the text built so far is returned. ConvertBack hands the value
 * back unchanged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Text;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    public class AsciiToPackedAsciiConverter : ConverterMarkupExtension<AsciiToPackedAsciiConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var packedText = string.Empty;
            try
            {
                var encoding = Encoding.ASCII;
                var packed = this.to6bitPacked(value.ToString());
                for (int i = 0; i < packed.Length; i++)
                {
                    var d = packed[i];
                    packedText += " " + d;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
            return packedText;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        private byte[] to6bitPacked(string value)
        {
            byte[] groupBytes;
            byte[] b;
            var pack = new List<byte>();
            int i = 0;
            int n = 0;

            // Pads with spaces to a multiple of four, at least eight: "ABCDE" has length 5, so
            // (5+3)/4*4 = 8 and three spaces are added, giving two groups.
            b = Encoding.ASCII.GetBytes(value.PadRight(Math.Max(8, (value.Length + 3) / 4 * 4), ' '));
            while (n < b.Length)
            {
                // Four six-bit fields fill the low 24 bits of the int; 'A' is 0x41, masked to
                // 0x01, so "AAAA" gives 0x041041 with a zero top byte.
                groupBytes = BitConverter.GetBytes(((b[i] & 0x3F) << 18)
                    + ((b[i + 1] & 0x3F) << 12)
                    + ((b[i + 2] & 0x3F) << 6)
                    + ((b[i + 3] & 0x3F)));

                if (BitConverter.IsLittleEndian)
                {
                    // Reversing puts the most significant byte first, so starting at index 1 drops
                    // the zero top byte and keeps 0x04, 0x10 and 0x41.
                    Array.Reverse(groupBytes);

                    for (int j = 1; j < 4; j++)
                    {
                        pack.Add(groupBytes[j]);
                    }
                }
                else
                {
                    for (int k = 0; k < 3; k++)
                    {
                        pack.Add(groupBytes[k]);
                    }
                }
                i += 4;
                n += 4;
            }

            return pack.ToArray();
        }
    }
}
