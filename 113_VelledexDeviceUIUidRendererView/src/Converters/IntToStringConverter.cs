/*
 * Turns a number into display text for a WPF multi-binding and parses edited text back into a
 * number. Convert reads seven bound values: the number at index 0, two format strings, a variable
 * type, a size, a sample value and a view model whose keyboard-focus flag picks which format
 * applies. The set inputs and the CLR type chosen from them are kept in instance fields.
 * ConvertBack therefore depends on an earlier Convert call, and it returns those fields in the
 * same seven slots. Hex formats are handled here, and any other format leaves the value to
 * CommonConverter.ConvertToTargetType.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Common.Helpers;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Numerics;
using System.Windows;
using System.Windows.Data;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    /// <summary>
    /// Instance fields carry the last inputs from Convert into ConvertBack, so an instance shared
    /// by several bindings would hand one binding's format and type to another.
    /// </summary>
    public class IntToStringConverter : IMultiValueConverter
    {
        /// <summary>
        /// Format used while keyboard focus is within the bound view model; ConvertBack tests this
        /// one for hex whatever the focus.
        /// </summary>
        private string format;
        /// <summary>
        /// Format used when focus is elsewhere or no view model is bound.
        /// </summary>
        private string convertString;
        /// <summary>
        /// Gets or Sets _variableType
        /// </summary>
        private VariableTypeEnum _variableType;

        /// <summary>
        /// Gets or Sets _variableSize
        /// </summary>
        private uint _variableSize;

        /// <summary>
        /// Gets or Sets value
        /// </summary>
        private object _value;

        /// <summary>
        /// Gets or Sets _cType
        /// </summary>
        private Type cType;

        /// <summary>
        /// Taken from index 6 of the bound values; its IsKeyboardFocusWithin chooses between format
        /// and convertString, and ConvertBack echoes it back unchanged.
        /// </summary>
        private IArithmeticParameterViewModel _arithmeticParameterViewModel;
        #region IMultiValueConverter implementation

        /// <summary>
        /// Converts an integer value to its hex string representation
        /// </summary>
        /// <param name="values">values</param>
        /// <param name="targetType">target type</param>
        /// <param name="parameter">additional parameter</param>
        /// <param name="culture">culture info</param>
        /// <returns>Hex string based on integer</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            bool? keyBoardfocus = null;
            // Shadows the format field and ends up holding whichever of the two stored formats
            // applies to this call.
            string format = null;
            bool? keyboardFocusWithIn = false;

            // Each input at indexes 1 to 5 overwrites its field only when set, so a null or
            // DependencyProperty.UnsetValue keeps the value from the previous call. The array must
            // hold at least seven entries, since index 6 is read with no length check.
            if (values[1] != null && values[1] != DependencyProperty.UnsetValue)
            {
                this.format = values[1].ToString();
            }

            if (values[2] != null && values[2] != DependencyProperty.UnsetValue)
            {
                this.convertString = values[2].ToString();
            }

            if (values[3] != null && values[3] != DependencyProperty.UnsetValue)
            {
                // Unboxing cast: values[3] has to be a boxed VariableTypeEnum, or an
                // InvalidCastException is thrown.
                _variableType = (VariableTypeEnum)values[3];
            }

            if (values[4] != null && values[4] != DependencyProperty.UnsetValue)
            {
                // Goes through the string form, so any value whose text parses as a UInt32 is
                // accepted, e.g. int 8 or string "8".
                _variableSize = System.Convert.ToUInt32(values[4].ToString());
            }

            if (values[5] != null && values[5] != DependencyProperty.UnsetValue)
            {
                _value = values[5];
            }
            // cType steers hex parsing in both directions; GetType gives null for an unmatched
            // variable type, and a null cType makes ConvertBack return an empty array.
            var setConvertedType = GetType(_variableType, _variableSize, _value);
            cType = (Type)setConvertedType;
            _arithmeticParameterViewModel = values[6] as IArithmeticParameterViewModel;
            if (_arithmeticParameterViewModel != null)
            {
                keyBoardfocus = _arithmeticParameterViewModel.IsKeyboardFocusWithin;
            }

            keyboardFocusWithIn = keyBoardfocus;
            // Only a true focus flag selects the focused format, so with no view model (null flag)
            // convertString is used.
            format = keyboardFocusWithIn == true ? this.format : this.convertString;

            // A BigInteger bound to a string target skips all formatting and returns its decimal
            // text.
            if (values[0] is BigInteger && targetType == typeof(string))
            {
                object returnValue = values[0].ToString();

                return returnValue;
            }

            if (values[0] != null && values[0] != DependencyProperty.UnsetValue)
            {
                object value = values[0];

                // HexFormatContains is true when the format contains x or X, so hex below is
                // always one of those two letters.
                if (HexFormatContains(format))
                {
                    char hex = (format.Contains("x") || format.Contains("X"))
                        ? (format.Contains("x") ? 'x' : 'X')
                        : ' ';

                    if (!hex.Equals(' '))
                    {
                        bool isHash = false;

                        if (format.Contains("#"))
                        {
                            isHash = true;
                            // Only the first # is removed; the flag later swaps leading zeros for
                            // a 0x or 0X prefix.
                            format = format.Remove(format.IndexOf('#'), 1);
                        }

                        // Removing the first hex letter leaves the digit count, e.g. "#x8" becomes
                        // "x8" and then "8", giving the .NET format "x8".
                        string floatFormat = format.Remove(format.IndexOf(hex), 1);

                        // Unsigned 64-bit values are parsed as UInt64, all others as Int64.
                        if (cType == typeof(Int64))
                        {
                            Int64 conValue = Int64.Parse(value.ToString());
                            value = conValue.ToString(string.Format("{0}{1}", hex, floatFormat));
                        }
                        else
                        {
                            // Int32 and uint types also parse through Int64 here, so a negative
                            // value prints as 16 hex digits, e.g. -1 with "x" gives
                            // ffffffffffffffff.
                            value = cType == typeof(ulong)
                                ? UInt64.Parse(value.ToString()).ToString(string.Format("{0}{1}", hex, floatFormat))
                                : Int64.Parse(value.ToString()).ToString(string.Format("{0}{1}", hex, floatFormat));
                        }

                        if (isHash)
                        {
                            string hexValue = value.ToString();

                            // With "#x8" and 255, "000000ff" starts with two zeros, which are
                            // replaced to give "0x0000ff", keeping the width at eight characters.
                            if (hexValue.Length > 1 && hexValue.Substring(0, 2) == "00")
                            {
                                if (format.Contains("x"))
                                {
                                    value = "0x" + hexValue.Substring(2, hexValue.Length - 2);
                                }
                                else if (format.Contains("X"))
                                {
                                    value = "0X" + hexValue.Substring(2, hexValue.Length - 2);
                                }
                            }
                            else if (hexValue.Substring(0, 1) == "0")
                            {
                                // A single leading zero is replaced, so "0f" from "#x2" becomes
                                // "0xf"; value 0 formatted as "0" becomes a bare "0x", which
                                // ConvertBack reads as zero.
                                if (format.Contains("x"))
                                {
                                    value = "0x" + hexValue.Substring(1, hexValue.Length - 1);
                                }
                                else if (format.Contains("X"))
                                {
                                    value = "0X" + hexValue.Substring(1, hexValue.Length - 1);
                                }
                            }
                            else
                            {
                                // With no leading zero the prefix is simply prepended, e.g. "ff"
                                // becomes "0xff"; the prefix case follows the letter in the
                                // format, with x checked first.
                                if (format.Contains("x"))
                                {
                                    value = "0x" + hexValue;
                                }
                                else if (format.Contains("X"))
                                {
                                    value = "0X" + hexValue;
                                }
                            }
                        }
                    }
                    else
                    {
                        string[] words = values[1].ToString().Split(new char[] { ',', '}' });
                        var caseHex = format.Contains("A-F") ? 'X' : 'x';
                        int size = -1;
                        string precision = "";
                        if (int.TryParse(words[1], out size))
                        {
                            if (size > 0 && size <= 16)
                            {
                                precision = size.ToString();
                            }
                        }

                        if (this.cType == typeof(Int64))
                        {
                            Int64 conValue = Int64.Parse(value.ToString());
                            value = conValue.ToString(string.Format("{0}{1}", caseHex, precision));
                        }
                        else
                        {
                            value = Int64.Parse(value.ToString()).ToString(string.Format("{0}{1}", caseHex, precision));
                        }
                    }
                }

                // Values with a non-hex format arrive here as the raw bound value, hex values as a
                // formatted string.
                return CommonConverter.ConvertToTargetType(value, targetType);
            }

            // Reached when the number at index 0 is null or unset.
            return null;
        }

        /// <summary>
        /// Maps the variable type and byte size to the CLR type used for parsing. For Integer and
        /// UnsignedInteger, a float or double sample value forces double; otherwise sizes up to 4
        /// pick the 32-bit type and larger sizes the 64-bit one, e.g. UnsignedInteger, size 8,
        /// sample 5 gives ulong. Float with size 4 gives float and any other size double; Ascii
        /// gives double; other types give null.
        /// </summary>
        private object GetType(VariableTypeEnum? DataType, uint Size, object Val)
        {
            object result;
            switch (DataType)
            {
                case VariableTypeEnum.Integer:
                    if (Val == null)
                    {
                        if (Size <= 4)
                        {
                            result = typeof(Int32);
                        }
                        else
                        {
                            result = typeof(Int64);
                        }
                    }
                    else if (Val is float)
                    {
                        result = typeof(double);
                    }
                    else if (Val is double)
                    {
                        result = typeof(double);
                    }
                    else if (Size <= 4)
                    {
                        result = typeof(Int32);
                    }
                    else
                    {
                        result = typeof(Int64);
                    }

                    break;

                case VariableTypeEnum.Float:
                    if (Size == 4)
                    {
                        result = typeof(float);
                    }
                    else
                    {
                        result = typeof(double);
                    }

                    break;

                case VariableTypeEnum.UnsignedInteger:
                    if (Val == null)
                    {
                        if (Size <= 4)
                        {
                            result = typeof(uint);
                        }
                        else
                        {
                            result = typeof(ulong);
                        }
                    }
                    else if (Val is float)
                    {
                        result = typeof(double);
                    }
                    else if (Val is double)
                    {
                        result = typeof(double);
                    }
                    else if (Size <= 4)
                    {
                        result = typeof(uint);
                    }
                    else
                    {
                        result = typeof(ulong);
                    }

                    break;

                case VariableTypeEnum.Ascii:
                    result = typeof(double);
                    break;
                default: result = null; break;
            }

            return result;
        }

        /// <summary>
        /// Returns true exactly when the format contains x or X; the loop returns on its first pass
        /// if x is present and otherwise exits at once, since its condition is then false.
        /// </summary>
        private static bool HexFormatContains(string format)
        {
            do
            {
                if (format.Contains("x"))
                {
                    return true;
                 }
            }
            while (format.Contains("x") == true);
            if (format.Contains("X"))
            {
                if (format.Contains("X"))
                {
                    return true;
                }
            }
            return format.Contains("X");
        }
        /// <summary>
        /// Converts a hex string to it's actual integer value
        /// </summary>
        /// <param name="value">value</param>
        /// <param name="targetTypes">target types</param>
        /// <param name="parameter">additional parameter</param>
        /// <param name="culture">culture info</param>
        /// <returns>Integer based on hex string</returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Seven slots in the order of Convert's values; the array stays all null when there is
            // no text or no type from an earlier Convert.
            object[] objConvertedArray = new object[7];

            if (value == null)
            {
                return objConvertedArray;
            }

            if (cType == null)
            {
                return objConvertedArray;
            }

            // Tests the stored focused format, not the one chosen for display; with a non-hex
            // format the edited value is passed back unparsed.
            if (HexFormatContains(format.ToString()))
            {
                try
                {
                    // NumberStyles.HexNumber does not accept a "0x" prefix, so the prefix is
                    // removed before parsing. A bare prefix stands for zero.
                    string hexText = value.ToString().Trim();
                    if (hexText.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                    {
                        hexText = hexText.Substring(2);
                        if (hexText.Length == 0)
                        {
                            hexText = "0";
                        }
                    }

                    // Int64 parsing with HexNumber reads 16 digits as two's complement, so
                    // "ffffffffffffffff" gives -1 and round-trips the display form; Int32 and uint
                    // types also come back as a boxed Int64.
                    if (cType == typeof(Int64))
                    {
                        value = Int64.Parse(hexText, NumberStyles.HexNumber);
                    }
                    else
                    {
                        value = cType == typeof(ulong)
                            ? (object)UInt64.Parse(hexText, NumberStyles.HexNumber)
                            : Int64.Parse(hexText, NumberStyles.HexNumber);
                    }
                }
                catch (Exception e)
                {
                    // On any parse failure, e.g. text "0xzz", the error and its exception go to
                    // the service locator's logger and the all-null array is returned.
                    var errorLogEntry = new UidRendererLogEntry(string.Format("Failed to convert value {0} to hex format.", value), TraceEventType.Error);
                    errorLogEntry.ExtendedProperties.Add("Exception", e);
                    UidRendererServiceLocator.Instance.Logger.Log(errorLogEntry);
                    return objConvertedArray;
                }
            }

            // Slot 0 is the parsed number; slots 1 to 6 echo the stored inputs, with slot 1
            // holding the focused format even when convertString was displayed.
            objConvertedArray[0] = value;
            objConvertedArray[1] = format;
            objConvertedArray[2] = convertString;
            objConvertedArray[3] = _variableType;
            objConvertedArray[4] = _variableSize;
            objConvertedArray[5] = _value;
            objConvertedArray[6] = _arithmeticParameterViewModel;
            return objConvertedArray;
        }
        #endregion
    }
}
