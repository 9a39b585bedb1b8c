using Velledex.CCS.Common.Status;
using StatusCodes = Velledex.CCS.Common.Status.StatusCodes;
using System;
using System.Globalization;
using System.Text;

namespace Velledex.CCS.Common.Data
    {
    public class VariableTypeConverter
        {
        /// <summary>
        /// Returns a boxed value whose runtime type depends on both type and size. For example,
        /// Integer gives int when size &lt;= 4 and long otherwise, so callers must not assume one
        /// CLR type per variable type.
        /// </summary>
        public object Parse(VariableTypeEnum type, uint size, string valueAsString)
            {
            switch (type)
                {
                case VariableTypeEnum.Float:
                    {
                    // Only the trimmed text is compared with the infinity markers, so " +INF " is
                    // accepted. Any other text is converted using the current culture.
                    var valueString = valueAsString.Trim();

                    if (valueString == "+INF")
                        {
                        return float.PositiveInfinity;
                        }
                    else if (valueString == "-INF")
                        {
                        return float.NegativeInfinity;
                        }

                    return Convert.ToSingle(valueAsString);
                    }

                case VariableTypeEnum.PackedAscii:
                    return Convert.ToString(valueAsString);

                case VariableTypeEnum.Boolean:
                    return Convert.ToBoolean(valueAsString);

                case VariableTypeEnum.BitEnumerated:
                case VariableTypeEnum.Enumerated:
                case VariableTypeEnum.Index:
                    // These types share the uint path, so they accept decimal or a "0x"-prefixed
                    // hexadecimal value.
                    return ParseIntegral(valueAsString);

                case VariableTypeEnum.Integer:
                    {
                    // Sizes up to 4 octets fit in a 32-bit value. Larger sizes are parsed as
                    // 64-bit.
                    if (size <= 4)
                        {
                        return int.Parse(valueAsString);
                        }

                    return long.Parse(valueAsString);
                    }

                case VariableTypeEnum.Ascii:
                case VariableTypeEnum.Visible:
                case VariableTypeEnum.Password:
                case VariableTypeEnum.Euc:
                    return valueAsString;

                case VariableTypeEnum.UnsignedInteger:
                    {
                    if (size <= 4)
                        {
                        // Small unsigned values go through ParseIntegral, which returns uint and
                        // also accepts a "0x" prefix. The ulong path below accepts decimal only.
                        return ParseIntegral(valueAsString);
                        }

                    return ulong.Parse(valueAsString);
                    }

                case VariableTypeEnum.Date:
                case VariableTypeEnum.DateTime:
                case VariableTypeEnum.Time:
                    // Date, DateTime and Time all become DateTime, parsed using the current
                    // culture.
                    return Convert.ToDateTime(valueAsString);

                case VariableTypeEnum.Double:
                    return Convert.ToDouble(valueAsString);

                case VariableTypeEnum.Duration:
                    return TimeSpan.Parse(valueAsString);

                case VariableTypeEnum.TimeValue:
                    {
                    if (size <= 4)
                        {
                        return ParseIntegral(valueAsString);
                        }

                    return ulong.Parse(valueAsString);
                    }

                case VariableTypeEnum.Octet:
                case VariableTypeEnum.BitString:
                    // Returns a byte[], not a number. This holds whatever the size.
                    return ParseHexadecimal(valueAsString);

                default:
                    // Any type not listed above is reported as a status error rather than returned
                    // as the raw string.
                    throw new StatusException(
                        new Status.Status(
                            StatusCodes.ConfigurationStatusCode.Fpi_value_not_supported,
                            StatusType.Error),
                        $"Unable to parse [{type}]");
                }
            }

        /// <summary>
        /// Parses the string as a base 10 unsigned integer, or as hexadecimal when prefixed with 0x
        /// </summary>
        private uint ParseIntegral(string valueAsString)
            {
            // Surrounding whitespace is ignored. The prefix check is case-sensitive, so "0X10"
            // goes to decimal parsing and fails.
            var valueAsStringTrimmed = valueAsString.Trim();

            if (valueAsStringTrimmed.StartsWith("0x"))
                {
                // Example: "0x1F" gives 31. The prefix is removed because AllowHexSpecifier does
                // not accept it.
                return uint.Parse(valueAsStringTrimmed.Substring(2), NumberStyles.AllowHexSpecifier);
                }

            return uint.Parse(valueAsStringTrimmed);
            }

        /// <summary>
        /// Converts OCTETSTRING into byte[]
        ///
        /// The value of an OCTETSTRING
        /// shall be encoded as an even-length sequence of hexadecimal characters
        /// representing octets in network order.  This notation provides no
        /// provision for padding the encoding to a multiple of octets. If the
        /// object’s specified size is two octets then the example shown above is
        /// the maximum value allowed; the textual value “FF” would be rejected as
        /// being too short. Conversely, if the object’s specified size is one
        /// octet then the textual value is too long. If it is desired to express
        /// a object size that is odd number of bits, then round the object size
        /// up to the next larger number of octets. For instance, if the object’s
        /// declared size is nine bits then the textual value shall be one of
        ///     00XX
        ///     01XX
        /// where ‘XX’ is replaced by 2 hexadecimal characters, for a total of 4.
        /// </summary>
        private byte[] ParseHexadecimal(string valueAsString)
            {
            byte[] bytes;
            int destinationCounter;
            int stringCounter;

            // The length check counts the whole string, including any "0x" prefix. Each octet
            // needs exactly two characters.
            if (valueAsString.Length % 2 != 0)
                {
                throw new StatusException(new Status.Status($"Cannot convert to byte array - not an even count", StatusType.Exception), "Cannot convert type");
                }
            else if (string.IsNullOrEmpty(valueAsString))
                {
                bytes = new byte[0];
                }
            else
                {
                // The prefix check is ordinal and case-sensitive, so only lowercase "0x" is
                // skipped.
                var offset = valueAsString.StartsWith("0x", StringComparison.Ordinal) ? 2 : 0;
                // Example: "0xB7" gives offset 2 and length 1, producing one byte of 0xB7 (183).
                var length = (valueAsString.Length - offset) / 2;
                bytes = new byte[length];
                destinationCounter = 0;
                stringCounter = offset;

                while (stringCounter < valueAsString.Length)
                    {
                    // The first character of each pair is the high nibble and is shifted left by
                    // 4. Octets are written in the order they appear in the text.
                    var left = GetValue(valueAsString[stringCounter], stringCounter, 4);
                    var right = GetValue(valueAsString[stringCounter + 1], stringCounter + 1);

                    // The high and low nibbles do not overlap, so OR combines them into one byte.
                    bytes[destinationCounter++] = (byte)(left | right);

                    stringCounter += 2;
                    }
                }

            return bytes;
            }

        /// <summary>
        /// Returns the value 0..15 of one hexadecimal character, shifted left by bitShiftLeft. The
        /// index is used only in the error message.
        /// </summary>
        private static byte GetValue(char value, int index, int bitShiftLeft = 0)
            {
            var targetValue = (byte)value;
            // These ranges are 'A'..'F' and 'a'..'f', since '@' and '`' come just before 'A' and
            // 'a'.
            if ((targetValue > '@' && targetValue < 'G') || (targetValue > '`' && targetValue < 'g'))
                {
                // Bit 0x20 is clear for uppercase ASCII letters. Example: 'b' is 98, 98 + 10 - 97
                // = 11, and shifted by 4 this gives 176 (0xB0).
                if ((byte)(0x20 & targetValue) != 0x20)
                    {
                    return (byte)((targetValue + 10 - 'A') << bitShiftLeft);
                    }

                return (byte)((targetValue + 10 - 'a') << bitShiftLeft);
                }

            // Any character that is neither a hexadecimal letter nor a digit throws, and the
            // message reports its position.
            if (!(targetValue >= '0' && targetValue <= '9'))
                {
                throw new InvalidOperationException($"Character '{value}' at index '{index}' is not valid alphanumeric character.");
                }

            return (byte)((targetValue - '0') << bitShiftLeft);
            }
        }
    }
