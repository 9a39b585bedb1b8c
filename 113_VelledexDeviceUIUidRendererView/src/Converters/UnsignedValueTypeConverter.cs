/*
 * Converts an unsigned integer from a multi-binding into display text, optionally in hexadecimal,
 * and parses edited text back into a number. Convert reads seven bound values in fixed slots
 * (source value, display format, data type, offset, format, result value and data mask) and keeps
 * them in fields. GetType picks the storage type from the data type and offset, and IsHexFormat
 * decides from the display format or the mask whether hex applies. ConvertBack depends on the
 * fields left by the last Convert call on the same instance, and returns the stored slots
 * unchanged beside the parsed value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using Velledex.CCS.Common.Data;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.CCS.Common.Data.ValueData;
using System.Numerics;
using System.Windows;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
using System.Diagnostics;
using Velledex.DeviceUI.UidRenderer.Common.Helpers;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    /// <summary>
    /// Unisgned Value Converter
    /// </summary>
    public class UnsignedValueTypeConverter : IMultiValueConverter
    {
        private const string HEX_FORMAT_SYMBOL = "X";

        /// <summary>
        /// Storage type chosen by GetType: typeof(uint), typeof(ulong), typeof(double) or null.
        /// ConvertBack converts edited input into this type and returns an all-null array when it
        /// is null.
        /// </summary>
        private object convertedValue;
        /// <summary>
        /// Display format text from the last Convert call. ConvertBack uses it to decide on hex
        /// parsing and returns it in slot 1.
        /// </summary>
        private object backConvertedValue;

        /// <summary>
        /// This field and the ones below keep the last value of their slot that was neither null
        /// nor unset. A slot that arrives null or unset leaves the earlier value in place, and
        /// ConvertBack writes each field back to its slot.
        /// </summary>
        private VariableTypeEnum DataType;

        private uint Offset;

        private string Format;

        private object ResultValue;

        private string DataMask;


        /// <summary>
        /// Converts the value.
        /// </summary>
        /// <param name="values">The values.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns></returns>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object returnValue = null;
            if (values[0] is Value)
            {
               // Replaces the array element with the Data of a Value, so the rest of the method
               // works on the raw number.
               values[0] = ((Value)values[0]).Data;
            }

            // Fallback result: an unset value becomes null, and the raw value is kept if no branch
            // below applies.
            returnValue = values[0] == DependencyProperty.UnsetValue ? null : values[0];
            this.backConvertedValue = values[1].ToString();

            if (values[2] != null && values[2] != DependencyProperty.UnsetValue)
            {
                this.DataType = (VariableTypeEnum)values[2];
            }

            if (values[3] != null && values[3] != DependencyProperty.UnsetValue)
            {
                this.Offset = System.Convert.ToUInt32(values[3].ToString());
            }

            if (values[4] != null && values[4] != DependencyProperty.UnsetValue)
            {
                this.Format = values[4].ToString();
            }

            if (values[6] != null && values[6] != DependencyProperty.UnsetValue)
            {
                this.DataMask = values[6].ToString();
            }

            // For example, UnsignedInteger with offset 8 gives ulong, with offset 4 gives uint,
            // and any other data type gives null.
            this.convertedValue = GetType(this.DataType, Offset, this.Format);

            // A BigInteger bound to a string target is shown in plain decimal and skips hex
            // formatting.
            if (values[0] is BigInteger && targetType == typeof(string))
            {
                returnValue = values[0].ToString();
            }
            else if (values[0] != null && values[0] != DependencyProperty.UnsetValue)
            {
                var displayValue = values[0];
                if (this.IsHexFormat(values[1].ToString()))
                {
                    var displayText = values[1].ToString();

                    char symbol = ' ';
                    if (displayText.Contains("x"))
                    {
                        symbol = 'x';
                    }
                    else if (displayText.Contains("X"))
                    {
                        symbol = 'X';
                    }

                    // No x in the display format means the data mask asked for hex. The digit
                    // count comes from the part after the comma, so "{0,4}" splits into "{0", "4",
                    // "" and gives four digits. A count that is not a number or lies outside 1..16
                    // leaves the precision empty, which gives the shortest hex string.
                    if (symbol.Equals(' '))
                    {
                        var displayFormat = values[1].ToString().Split(new char[] { ',', '}' });
                        // Uppercase hex letters are used only when the display text contains
                        // "A-F".
                        char hexSymbol = displayText.Contains("A-F") ? 'X' : 'x';
                        int digits = -1;
                        string precision = "";
                        if (int.TryParse(displayFormat[1], out digits) && digits > 0 && digits <= 16)
                        {
                            precision = digits.ToString();
                        }

                        // Any storage type other than ulong, including null, goes through
                        // uint.Parse.
                        if ((Type)this.convertedValue == typeof(ulong))
                        {
                            var hex = ulong.Parse(displayValue.ToString()).ToString(string.Format("{0}{1}", hexSymbol, precision));
                            displayValue = hex;
                        }
                        else
                        {
                            var hex = uint.Parse(displayValue.ToString()).ToString(string.Format("{0}{1}", hexSymbol, precision));
                            displayValue = hex;
                        }
                    }
                    else
                    {
                        // Removes the first x or X and uses the rest as the precision. For
                        // example, "X8" leaves "8", so 255 becomes "000000FF", and a lone "x"
                        // turns 255 into "ff".
                        var precision = displayText.Remove(displayText.IndexOf(symbol), 1);

                        if ((Type)this.convertedValue == typeof(ulong))
                        {
                            var hex = ulong.Parse(displayValue.ToString()).ToString(string.Format("{0}{1}", symbol, precision));
                            displayValue = hex;
                        }
                        else
                        {
                            var hex = uint.Parse(displayValue.ToString()).ToString(string.Format("{0}{1}", symbol, precision));
                            displayValue = hex;
                        }
                    }
                }

                returnValue = CommonConverter.ConvertToTargetType(displayValue, targetType);
            }

            // Stored only so that ConvertBack can return it in slot 5.
            this.ResultValue = values[5];

            return returnValue;
        }

        /// <summary>
        /// Convert Back method.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetTypes">The target types.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns></returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // The seven slots match the seven bindings, and they stay null when there is nothing
            // to convert back.
            object[] returnValue = new object[7];

            if (value == null)
            {
                return returnValue;
            }

            if (this.convertedValue == null)
            {
                return returnValue;
            }

            // Hex text is parsed as a hexadecimal number, so "FF" becomes 255. A uint result is
            // widened to ulong here and narrowed again by the conversion below.
            if (this.IsHexFormat(this.backConvertedValue.ToString()))
            {
                try
                {
                    ulong newValue;
                    if ((Type)this.convertedValue == typeof(ulong))
                    {
                        newValue = ulong.Parse(value.ToString(), System.Globalization.NumberStyles.HexNumber);
                    }
                    else
                    {
                        newValue = uint.Parse(value.ToString(), System.Globalization.NumberStyles.HexNumber);
                    }

                    value = newValue;
                }
                catch (Exception ex)
                {
                    // If the text is not valid hex for the storage type, including a value too
                    // large for uint, the error is logged and every slot comes back null.
                    var logEntry = new UidRendererLogEntry(String.Format("Failed to convert value {0} to hex format.", value), TraceEventType.Error);
                    logEntry.ExtendedProperties.Add("Exception", ex);
                    UidRendererServiceLocator.Instance.Logger.Log(logEntry);
                    return returnValue;
                }
            }

            // Converts the parsed or raw value to the storage type that Convert chose, so the
            // source gets the same numeric type it supplied.
            returnValue[0] = CommonConverter.ConvertToTargetType(value, (Type)this.convertedValue);
            returnValue[1] = this.backConvertedValue;
            returnValue[2] = this.DataType;
            returnValue[3] = this.Offset;
            returnValue[4] = this.Format;
            returnValue[5] = this.ResultValue;
            returnValue[6] = this.DataMask;
            return returnValue;
        }

        /// <summary>
        /// Determines whether the specified display format or the data mask asks for hexadecimal output.
        /// </summary>
        /// <param name="input">The input string.</param>
        /// <returns>
        ///   <c>true</c> if the value is shown as hexadecimal; otherwise, <c>false</c>.
        /// </returns>
        private bool IsHexFormat(string input)
        {
            // Either letter case in the display format selects hex, while the mask selects hex
            // only with an uppercase X.
            if (input.Contains("x") || input.Contains("X"))
            {
                return true;
            }

            return this.DataMask != null && this.DataMask.Contains("X");
        }

        /// <summary>
        /// Gets the type.
        /// </summary>
        /// <param name="dataType">Type of the data.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="format">The format.</param>
        /// <returns></returns>
        private object GetType(VariableTypeEnum? dataType, UInt32 offset, object format)
        {
            object returnValue = default;

            // Only UnsignedInteger data gets a storage type, and the HasValue check also covers a
            // missing type.
            if (!dataType.HasValue || dataType.GetValueOrDefault() != VariableTypeEnum.UnsignedInteger)
            {
                return null;
            }

            if (format == null)
            {
                // Offsets above 4 get 64-bit storage, so 8 gives ulong while 4 or less gives uint.
                if (offset > 4)
                {
                    returnValue = typeof(ulong);
                }
                else
                {
                    returnValue = typeof(uint);
                }
            }
            else if (format is float)
            {
                // A float or double format maps to double whatever the offset.
                returnValue = typeof(double);
            }
            else if (format is double)
            {
                returnValue = typeof(double);
            }
            else
            {
                if (offset > 4)
                {
                    returnValue = typeof(ulong);
                }
                else
                {
                    returnValue = typeof(uint);
                }
            }

            return returnValue;
        }
    }
}
