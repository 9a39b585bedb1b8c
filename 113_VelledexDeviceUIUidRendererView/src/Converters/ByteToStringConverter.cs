/*
 * Converts between a byte array and display text for a WPF multi-binding whose second value picks
 * the format: "s" for ASCII, "U" for UTF-8, "o" for space-separated octal, and any format
 * containing x or X for hex with a prefix built from the format. Convert stores the format in a
 * field and ConvertBack reads it back, so text is turned back into bytes using whatever format
 * Convert saw last. Conversion errors and unknown formats are logged through the service locator's
 * logger and give empty text instead of an exception.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    public class ByteToStringConverter : IMultiValueConverter
    {
        /// <summary>
        /// Shared by Convert and ConvertBack. It keeps its last value when the format binding is
        /// null or unset, and it starts empty, which Convert treats as an unknown format.
        /// </summary>
        private string _format = string.Empty;

        /// <summary>
        /// Expects value[0] to be a byte array and value[1] to be the format. A missing second
        /// value or a first value that is not a byte array throws inside the try, is logged, and
        /// gives empty text.
        /// </summary>
        public object Convert(object[] value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string data = string.Empty;

            // Null or unset bytes return empty text before _format is read or changed.
            if ((value[0] == null) || (value[0] == DependencyProperty.UnsetValue))
            {
                return data;
            }
            try
            {
                var bytes = (byte[])value[0];

                if ((value[1] != null) && (value[1] != DependencyProperty.UnsetValue))
                {
                    _format = value[1].ToString();
                }

                if (_format.Equals("s"))
                {
                    // TrimEnd with a one-element char array removes trailing NUL characters, and
                    // the second TrimEnd removes trailing whitespace, so "AB\0\0" shows as "AB".
                    data = Encoding.ASCII.GetString(bytes).TrimEnd(new Char[1]).TrimEnd();
                }
                else if (_format.Equals("U"))
                {
                    data = Encoding.UTF8.GetString(bytes);
                }
                else if (_format.Equals("u"))
                {
                    // The "u", "d" and "i" formats throw here, and the catch below logs the
                    // exception and returns empty text.
                    throw new NotSupportedException();
                }
                else if (_format.Equals("o"))
                {
                    var sb = new StringBuilder();

                    byte[] bytesArray = bytes;
                    int index = 0;

                    while (index < bytesArray.Length)
                    {
                        byte represent = bytesArray[index];
                        // Each byte becomes its octal digits followed by a space, so {8, 255}
                        // gives "10 377 " with a trailing space.
                        sb.Append(System.Convert.ToString(represent, 8));
                        sb.Append(" ");
                        index++;
                    }

                    data = sb.ToString();
                }
                else if (_format.Equals("d"))
                {
                    throw new NotSupportedException();
                }
                else if (_format.Equals("i"))
                {
                    throw new NotSupportedException();
                }
                else if (_format.ToLower().Contains("x"))
                {
                    // Walks from the last byte to the first and prepends each pair, so the text
                    // keeps array order: {0x1A, 0x2B} gives "1A2B".
                    int index = bytes.Length - 1;

                    while (index >= 0)
                    {
                        var lowerDigit = '\0';
                        if (!FromLowerByteToHexCharacter(ref lowerDigit, bytes[index]))
                        {
                            break;
                        }

                        var upperDigit = '\0';
                        if (!FromLowerByteToHexCharacter(ref upperDigit, (byte)(bytes[index] >> 4)))
                        {
                            break;
                        }

                        data = upperDigit.ToString() + lowerDigit.ToString() + data;
                        index--;
                    }

                    // Each '#' in the format becomes '0', so format "#x" turns the example above
                    // into "0x1A2B".
                    data = _format.Replace("#", "0") + data;

                    // The prefix decides the case of the whole text. A lowercase x lowercases it
                    // to "0x1a2b", otherwise an uppercase X uppercases it. The hex digits
                    // themselves are always produced uppercase.
                    if (data.Contains("x"))
                    {
                        data = data.ToLower();
                    }
                    else if (data.Contains("X"))
                    {
                        data = data.ToUpper();
                    }
                }
                else
                {
                    // An unknown format, including the initial empty one, logs an error and shows
                    // empty text.
                    data = string.Empty;
                    var entry = new LogEntry("Format \"" + _format + "\" is NOT yet supported.", new List<string>() { "ByteToStringConverter" }, TraceEventType.Error);
                    UidRendererServiceLocator.Instance.Logger.Log(entry);
                }

                return data;
            }
            catch (Exception ex)
            {
                var entry = new LogEntry("An exception was encountered while converting byte to string.", new List<string>() { "ByteToStringConverter" }, TraceEventType.Error);
                entry.ExtendedProperties.Add("Exception", ex);
                UidRendererServiceLocator.Instance.Logger.Log(entry);
                return string.Empty;
            }
        }

        /// <summary>
        /// Uses _format from the latest Convert call and tests it with Contains, so branch order
        /// decides which letter wins. The second output hands the format back to its binding
        /// unchanged.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            var outputs = new object[2];
            var data = value as string;

            if (string.IsNullOrEmpty(data))
            {
                // Empty or non-string input gives null for the bytes.
                outputs[0] = null;
            }
            else if (_format.Contains("s"))
            {
                outputs[0] = Encoding.ASCII.GetBytes(data);
            }
            else if (_format.Contains("U"))
            {
                outputs[0] = Encoding.UTF8.GetBytes(data);
            }
            else if (_format.Contains("u"))
            {
                // Parses the text as a 64-bit number, which always yields eight bytes in
                // BitConverter's machine byte order. The "d" and "i" branch below works the same
                // way.
                outputs[0] = BitConverter.GetBytes(System.Convert.ToUInt64(data));
            }
            else if (_format.Contains("o"))
            {
                // Reverses Convert's octal text: "10 377 " splits into "10" and "377" with the
                // empty entry dropped, giving {8, 255}.
                var splits = data.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                var bytes = new byte[splits.Length];
                int index = 0;

                while (index < bytes.Length)
                {
                    bytes[index] = System.Convert.ToByte(splits[index], 8);
                    index++;
                }

                outputs[0] = bytes;
            }
            else if (_format.Contains("d") || _format.Contains("i"))
            {
                outputs[0] = BitConverter.GetBytes(System.Convert.ToInt64(data));
            }
            else
            {
                var bytes = new byte[0];

                try
                {
                    var leadingZerosCount = _format.Count(character => character == '#');
                    var prefix = string.Empty;

                    // The loop adds one '0' for each '#' character, so "#x" builds the prefix
                    // "0x", matching the text that Convert produces.
                    for (int count = 0; count < leadingZerosCount; count++)
                    {
                        prefix += "0";
                    }

                    // The x or X after the zeros follows the format's case, matching the prefix
                    // Convert writes.
                    prefix += _format.Contains("x") ? "x" : "X";

                    // The prefix is stripped only on an exact ordinal match. Text without the
                    // prefix is parsed whole.
                    if (data.StartsWith(prefix, StringComparison.Ordinal))
                    {
                        data = data.Substring(prefix.Length);
                    }

                    // Odd-length text gets a leading '0', so "abc" parses as the two bytes 0x0a
                    // and 0xbc, and even-length text is left alone.
                    if (data.Length % 2 == 1)
                    {
                        data = data.PadLeft(data.Length + 1, '0');
                    }

                    bytes = new byte[data.Length / 2];
                    int index = bytes.Length - 1;

                    // Pairs are read from the end. For "1a2b" the cursor visits index 3 and then
                    // index 1, setting bytes[1] = 0x2b and then bytes[0] = 0x1a.
                    for (int cursor = data.Length - 1; cursor >= 0; cursor -= 2)
                    {
                        byte lowerHalf = 0;
                        if (!FromCharacterToByte(ref lowerHalf, data[cursor], 0))
                        {
                            // A non-hex character stops the loop, and bytes not yet filled stay
                            // zero.
                            break;
                        }

                        byte upperHalf = 0;
                        if (cursor > 0 && !FromCharacterToByte(ref upperHalf, data[cursor - 1], 4))
                        {
                            break;
                        }

                        bytes[index--] = (byte)(upperHalf | lowerHalf);
                    }
                }
                catch (Exception)
                {
                    UidRendererServiceLocator.Instance.Logger.Log(new LogEntry("ByteToStringConverter: ConvertBack", TraceEventType.Error));
                }
                finally
                {
                    // Runs even after a logged exception, so the binding receives whatever array
                    // was built, possibly empty.
                    outputs[0] = bytes;
                }
            }

            outputs[1] = _format;
            return outputs;
        }

        /// <summary>
        /// Turns only the low four bits of element into one uppercase hex character. Convert shifts
        /// the byte right by four to get the high digit.
        /// </summary>
        private bool FromLowerByteToHexCharacter(ref char value, byte element)
        {
            var result = true;

            try
            {
                if ((15 & element) > 9)
                {
                    value = (char)((15 & element) + ('7')); // 'A' - 10 = 55
                }
                else if ((15 & element) < 10)
                {
                    value = (char)((15 & element) + ('0'));
                }
                else
                {
                    result = false;
                }
            }
            catch (Exception)
            {
                UidRendererServiceLocator.Instance.Logger.Log(new LogEntry("ByteToStringConverter: FromLowerByteToHexCharacter", TraceEventType.Error));
            }

            return result;
        }

        /// <summary>
        /// Accepts 0-9, A-F and a-f and writes the digit's value shifted left by shift, so 'f' with
        /// shift 4 gives 0xF0. Any other character returns false and leaves value untouched. The
        /// char is cast to a byte first, so only its low eight bits are tested.
        /// </summary>
        private bool FromCharacterToByte(ref byte value, char element, int shift = 0)
        {
            var result = true;
            var b = (byte)element;

            try
            {
                // 47 and 58 bound the digits '0' to '9'. The nested tests use 64 and 71 for 'A' to
                // 'F', and 96 and 103 for 'a' to 'f'.
                if (47 >= b || b >= 58)
                {
                    if (64 >= b || b >= 71)
                    {
                        if (96 >= b || b >= 103)
                        {
                            result = false;
                        }
                        else
                        {
                            if ((32 & b) == 32)
                            {
                                value = (byte)((b - ('a' - 10)) << shift);
                            }
                        }
                    }
                    else
                    {
                        if ((64 & b) == 64)
                        {
                            value = (byte)((b - ('A' - 10)) << shift);
                        }
                    }
                }
                else
                {
                    value = (byte)((b - '0') << shift);
                }
            }
            catch (Exception)
            {
                UidRendererServiceLocator.Instance.Logger.Log(new LogEntry("ByteToStringConverter: FromCharacterToByte", TraceEventType.Error));
            }

            return result;
        }
    }
}
