/*
 * Turns one bound device value into display text for a WPF multi-binding, reading the value, a
 * declared type or display format, an arithmetic data type and a value format from the first four
 * binding slots. Enumeration lists and indexed reference lists are resolved to their item
 * descriptions; dates, hexadecimal, floating-point and integer values are formatted through the
 * display format. Hexadecimal output for float, double and integer types is built by
 * ConvertValueWithDisplayFormat, and IsHexadecimalFormat decides when that path applies. Any
 * exception during conversion is swallowed, and the result is whatever text was built before it,
 * or an empty string. The conversion is one-way, since ConvertBack yields null.
 */
namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    #region Using Declarations

    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Windows;

    using Velledex.CCS.Common.Data;
    using Velledex.CCS.Common.Data.Enumeration;
    using Velledex.CCS.Common.Data.ValueData;
    using Velledex.DeviceUI.UidRenderer.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Resources;

    #endregion

    /// <summary>
    ///     This class defines Value to Value with Display format conversion logic.
    /// </summary>
    /// <seealso cref="MultiBindingConverterMarkupExtension&lt;ValueToValueWithDisplayFormat&gt;" />
    public class ValueToValueWithDisplayFormat : MultiBindingConverterMarkupExtension<ValueToValueWithDisplayFormat>
    {
        private const string XCharacter = "X";

        /// <summary>
        ///     This method will call on MultiValue Block.
        /// </summary>
        /// <param name="values">Array of Values.</param>
        /// <param name="targetType">Target Type.</param>
        /// <param name="parameter">Conversion Parameter.</param>
        /// <param name="culture">Culture.</param>
        /// <returns>Returns Value based on Block Parameter.</returns>
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Holds the text that is returned; it stays empty unless a branch completes, so a
            // thrown exception usually ends in an empty result.
            string parameterValue = string.Empty;

            // Stays empty when the second binding value is unset, null or an enumeration list,
            // which later steps such as First() and Split rely on.
            string displayFormat = string.Empty;

            try
            {
                // Slot 0 is the value to show and slot 1 is either an item list or an object whose
                // text is the display format; a call with fewer than two values throws and returns
                // an empty string.
                object blockParameterValue = values[0];
                object declaredType = values[1];

                // A Value wrapper is unwrapped so every later branch works on its raw Data.
                if (blockParameterValue is Value baseVal)
                {
                    blockParameterValue = baseVal.Data;
                }

                if (declaredType != DependencyProperty.UnsetValue
                    && declaredType != null
                    && !(declaredType is List<EnumeratedItem>))
                {
                    displayFormat = declaredType.ToString();
                }

                // Enumeration path: the value is compared as a uint against each item's Value, and
                // the description is shown only when exactly one item matches.
                if (declaredType is List<EnumeratedItem> enumeratedItems)
                {
                    if (blockParameterValue == null)
                    {
                        return string.Empty;
                    }

                    var enumeratedItemLabels = new List<EnumeratedItem>();

                    foreach (var item in enumeratedItems.ToList())
                    {
                        uint tempValue = 0;

                        // If the value is neither IConvertible nor a parameter view model,
                        // tempValue stays 0 and matches only an item whose Value is 0.
                        if (blockParameterValue is IConvertible)
                        {
                            tempValue = System.Convert.ToUInt32(blockParameterValue);
                        }
                        else if (blockParameterValue is IParameterViewModel parameterViewModel)
                        {
                            tempValue = System.Convert.ToUInt32(parameterViewModel.Value.Data);
                        }

                        if (tempValue == item.Value)
                        {
                            enumeratedItemLabels.Add(item);
                        }
                    }

                    // Zero or duplicate matches fall through; for value 7 with items 1 and 2 the
                    // result is "7 " followed by the Undefined text.
                    if (enumeratedItemLabels.Count() == 1)
                    {
                        parameterValue = enumeratedItemLabels.FirstOrDefault().Description;
                    }
                    else if (string.IsNullOrWhiteSpace(blockParameterValue.ToString()))
                    {
                        parameterValue = CommonStrings.Undefined;
                    }
                    else
                    {
                        parameterValue = $"{blockParameterValue} {CommonStrings.Undefined}";
                    }

                    return parameterValue;
                }

                // Indexed reference path works like the enumeration path but matches on Index; a
                // value that cannot become a uint throws and yields an empty string.
                if (declaredType is List<IndexedReferenceArrayDescription> indexedReferenceList)
                {
                    if (blockParameterValue == null || blockParameterValue == DependencyProperty.UnsetValue)
                    {
                        return string.Empty;
                    }

                    var indexedReferences = indexedReferenceList.Where(x => x.Index == System.Convert.ToUInt32(blockParameterValue)).ToList();

                    if (indexedReferences.Count() == 1)
                    {
                        parameterValue = indexedReferences.FirstOrDefault().Description;
                    }
                    else if (string.IsNullOrWhiteSpace(blockParameterValue.ToString()))
                    {
                        parameterValue = CommonStrings.Undefined;
                    }
                    else
                    {
                        parameterValue = $"{blockParameterValue} {CommonStrings.Undefined}";
                    }

                    return parameterValue;
                }

                // A DateTime whose declared type reads "Date" is shown with the current culture's
                // short date pattern, ignoring any display format.
                if (declaredType != null
                    && blockParameterValue is DateTime
                    && declaredType.ToString() == "Date")
                {
                    DateTime dateValue = System.Convert.ToDateTime(values[0]);
                    parameterValue = dateValue.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);
                }
                else if (blockParameterValue != DependencyProperty.UnsetValue && blockParameterValue != null)
                {
                    // Hex applies when the display format holds x or X, or when the fourth binding
                    // value contains an uppercase X; a null fourth value throws here and the
                    // result is empty.
                    if (values.Length >= 4 && this.IsHexadecimalFormat(displayFormat, values[3].ToString()))
                    {
                        char formatCharacter;

                        if (displayFormat.Contains("x"))
                        {
                            formatCharacter = 'x';
                        }
                        else if (displayFormat.Contains("X"))
                        {
                            formatCharacter = 'X';
                        }
                        else
                        {
                            formatCharacter = ' ';
                        }

                        // When the display format itself holds an x or X, the value is formatted
                        // through the display format; a hex request that comes from the fourth
                        // binding value is reformatted below.
                        if (!formatCharacter.Equals(' '))
                        {
                            parameterValue = ConvertValueWithDisplayFormat(blockParameterValue.ToString(), displayFormat, blockParameterValue.GetType());
                        }
                        else
                        {
                            // The length is read from a composite format such as "{0,8}", which
                            // splits into "{0", "8" and ""; a format without a comma throws on
                            // formatParts[1] and the result is empty.
                            string[] formatParts = displayFormat.Split(',', '}');
                            string formatLength = string.Empty;

                            // Only widths 1 to 16 are kept; any other width leaves formatLength
                            // empty so the value is printed without padding.
                            if (int.TryParse(formatParts[1], out int displayLength)
                                && displayLength > 0
                                && displayLength <= 16)
                            {
                                formatLength = displayLength.ToString();
                            }

                            // Upper-case digits are chosen only when the display format mentions
                            // "A-F"; for value 255 and width 4 this gives "00FF", otherwise
                            // "00ff".
                            formatCharacter = displayFormat.Contains("A-F") ? 'X' : 'x';

                            // Only a ulong target parses the value as ulong; every other target
                            // parses it as uint, so negative or larger values throw and produce an
                            // empty result.
                            switch (targetType)
                            {
                                case Type _ when targetType == typeof(ulong):
                                    ulong longDataValue = ulong.Parse(blockParameterValue.ToString());
                                    parameterValue = longDataValue.ToString($"{formatCharacter}{formatLength}");
                                    break;

                                default:
                                    uint dataValue = uint.Parse(blockParameterValue.ToString());
                                    parameterValue = dataValue.ToString($"{formatCharacter}{formatLength}");
                                    break;
                            }
                        }
                    }
                    else if (blockParameterValue is DateTime)
                    {
                        // Other DateTime values use the display format directly as the DateTime
                        // format string.
                        DateTime dateValue = System.Convert.ToDateTime(values[0]);
                        parameterValue = dateValue.ToString(displayFormat);
                    }
                    else if (values.Length < 3)
                    {
                        // Without a third binding value there is no data type, so the value's own
                        // text is shown.
                        parameterValue = blockParameterValue.ToString();
                    }
                    else
                    {
                        object dataType = values[2];

                        // A missing, non-ArithmeticValueType or String data type also falls back
                        // to the value's own text.
                        if (dataType == null
                            || dataType == DependencyProperty.UnsetValue
                            || !(dataType is ArithmeticValueType)
                            || (ArithmeticValueType)dataType == ArithmeticValueType.String)
                        {
                            parameterValue = blockParameterValue.ToString();
                        }
                        else
                        {
                            // A display format that starts with one of these characters is not
                            // used for formatting; the value's plain text is shown instead.
                            string integerFormatCharacters = "uUloOL";
                            // Hex characters never reach here, because IsHexadecimalFormat has
                            // already sent formats containing x or X to the hex branch, so in
                            // practice the integer search matches D, d, N or n.
                            int floatFormatIndex = displayFormat.IndexOfAny("fFeEgG".ToCharArray());
                            int integerFormatIndex = displayFormat.IndexOfAny("DdNnxX".ToCharArray());
                            object convertedValue = System.Convert.ChangeType(blockParameterValue, blockParameterValue.GetType());

                            // An empty display format makes First() throw, so an empty result is
                            // returned.
                            if (integerFormatCharacters.Contains(displayFormat.First()))
                            {
                                parameterValue = convertedValue.ToString();
                            }
                            else
                            {
                                // Float formats convert the value to double first; for 3.14159 and
                                // "F2" the result is "3.14", and a value of no known kind prints
                                // as 0.
                                if (floatFormatIndex >= 0)
                                {
                                    double tempDataValue;

                                    if (blockParameterValue is Value floatValue)
                                    {
                                        tempDataValue = System.Convert.ToDouble(floatValue.Data);
                                    }
                                    else if (blockParameterValue is IParameterViewModel parameterViewModel)
                                    {
                                        tempDataValue = System.Convert.ToDouble(parameterViewModel.Value.Data);
                                    }
                                    else if (blockParameterValue is IConvertible)
                                    {
                                        tempDataValue = System.Convert.ToDouble(blockParameterValue);
                                    }
                                    else
                                    {
                                        tempDataValue = 0d;
                                    }

                                    parameterValue = tempDataValue.ToString(displayFormat);
                                }

                                // When the format matches both searches, this integer result
                                // replaces the float result; Convert.ToInt64 rounds a fractional
                                // value to the nearest whole number.
                                if (integerFormatIndex >= 0)
                                {
                                    if (blockParameterValue is Value integerValue)
                                    {
                                        blockParameterValue = integerValue.Data;
                                    }

                                    long dataValue = System.Convert.ToInt64(blockParameterValue);
                                    parameterValue = dataValue.ToString(displayFormat);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // Null or empty text is normalised to string.Empty so the bound target never receives
            // null.
            if (string.IsNullOrEmpty(parameterValue))
            {
                return string.Empty;
            }

            return parameterValue;
        }

        /// <summary>
        ///     This method will call on MultiValue Convert.
        /// </summary>
        /// <param name="value">Value.</param>
        /// <param name="targetTypes">Target Type List.</param>
        /// <param name="parameter">Parameter.</param>
        /// <param name="culture">Culture.</param>
        /// <returns>Returns null.</returns>
        public override object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Null marks the binding as one-way; edited text is not converted back into values.
            return null;
        }

        /// <summary>
        ///     Checks whether the display format or the value format requests hexadecimal output.
        /// </summary>
        /// <param name="displayFormat">Display format of the value.</param>
        /// <param name="valueFormat">Format given with the value.</param>
        /// <returns>True if a hexadecimal format is requested.</returns>
        private bool IsHexadecimalFormat(string displayFormat, string valueFormat)
        {
            // Either case in the display format counts, while the value format is checked only for
            // an uppercase X.
            if (displayFormat.Contains("x") || displayFormat.Contains("X"))
            {
                return true;
            }

            return valueFormat.Contains("X");
        }

        /// <summary>
        ///     Input Value And Display Format to Get Value And Display format then return value.
        /// </summary>
        /// <param name="value">actual value to convert</param>
        /// <param name="displayFormat">Display format of the value.</param>
        /// <param name="dataType">Data type of the value.</param>
        /// <returns>value as per desing format</returns>
        private static string ConvertValueWithDisplayFormat(string value, string displayFormat, object dataType)
        {
            // Uppercase wins when both cases appear; only the first occurrence of the chosen
            // letter is removed.
            char formatCharacter = displayFormat.Contains('X') ? 'X' : 'x';

            string newDisplayFormat = displayFormat.Remove(displayFormat.IndexOf(formatCharacter), 1);

            if (newDisplayFormat.Contains("0"))
            {
                // Only the first "0" is removed, so "X08" becomes "8" and "X10" becomes "1"; what
                // remains is read as the total width.
                newDisplayFormat = newDisplayFormat.Remove(newDisplayFormat.IndexOf("0"), 1);
            }

            var newValue = new StringBuilder();
            var zeroPadding = new StringBuilder();

            // dataType is the runtime Type of the value, so its text is a full name such as
            // "System.Single".
            string dataTypeName = dataType.ToString();

            switch (dataTypeName)
            {
                case "System.Single":
                    {
                        // The value text must be plain digits with '.' as separator; exponent text
                        // such as "1E-05" fails int.Parse and the caller returns an empty string.
                        var arrayToConvert = value.Split('.');
                        var integerToConvert = int.Parse(arrayToConvert[0]);

                        // Convert in  Hex Then append  in StringBuilder
                        var integerParseValue = integerToConvert.ToString(formatCharacter.ToString());
                        newValue.Append(integerParseValue);

                        if (arrayToConvert.Length <= 1)
                        {
                            break;
                        }

                        float fraction = float.Parse("." + arrayToConvert[1]);
                        newValue.Append(".");

                        // Without a width, fraction digits fill up to 8 characters minus the
                        // significant integer digits; with a width, the integer digits are
                        // subtracted from that width instead.
                        int displayLength = string.IsNullOrEmpty(newDisplayFormat)
                            ? 8 - integerParseValue.TrimStart('0').Length
                            : int.Parse(newDisplayFormat) - integerParseValue.Length;

                        // Each step multiplies the fraction by 16 and emits its integer part as
                        // one hex digit; for 10.5 the first step gives 8 and leaves 0, so the loop
                        // stops at "A.8".
                        for (int tempDecimalValueLength = 0; tempDecimalValueLength < displayLength; tempDecimalValueLength++)
                        {
                            fraction = fraction * 16;

                            // The integer part of fraction is taken from its text form, so the current
                            // culture must use '.' as decimal separator; on other cultures the
                            // split returns the whole text and the parse fails.
                            int curInt = int.Parse(fraction.ToString().Split('.')[0]);

                            newValue.Append(curInt.ToString(formatCharacter.ToString()));

                            fraction = fraction - curInt;

                            if (fraction == 0)
                            {
                                break;
                            }
                        }

                        if (newDisplayFormat.Equals(string.Empty))
                        {
                            newDisplayFormat = "8";
                        }

                        // The whole text, including the point, is left-padded with zeros to the
                        // width; "A.8" with the default width of 8 becomes "00000A.8", and with
                        // "X4" it becomes "0A.8".
                        int paddingLength = int.Parse(newDisplayFormat) - newValue.ToString().Length;

                        while (paddingLength > 0)
                        {
                            zeroPadding.Append("0");
                            paddingLength--;
                        }

                        newValue.Insert(0, zeroPadding.ToString());

                        break;
                    }

                case "System.Double":
                    {
                        // Same algorithm as the single-precision case, but the default width is 16
                        // characters.
                        var arrayToConvert = value.Split('.');
                        var integerToConvert = int.Parse(arrayToConvert[0]);

                        // Convert in  Hex Then append  in StringBuilder
                        var integerParseValue = integerToConvert.ToString(formatCharacter.ToString());
                        newValue.Append(integerParseValue);

                        if (arrayToConvert.Length <= 1)
                        {
                            break;
                        }

                        double fraction = double.Parse("." + arrayToConvert[1]);

                        newValue.Append(".");

                        // For 10.5 with no width the loop may emit up to 15 fraction digits,
                        // though it stops early once the fraction reaches zero.
                        int displayLength = string.IsNullOrEmpty(newDisplayFormat)
                            ? 16 - integerParseValue.TrimStart('0').Length
                            : int.Parse(newDisplayFormat) - integerParseValue.Length;

                        for (int tempDecimalValueLength = 0; tempDecimalValueLength < displayLength; tempDecimalValueLength++)
                        {
                            fraction = fraction * 16;

                            int curInt = int.Parse(fraction.ToString().Split('.')[0]);

                            newValue.Append(curInt.ToString(formatCharacter.ToString()));

                            fraction = fraction - curInt;

                            if (fraction == 0)
                            {
                                break;
                            }
                        }

                        if (newDisplayFormat.Equals(string.Empty))
                        {
                            newDisplayFormat = "16";
                        }

                        // Text already longer than the width is left unchanged, because the
                        // padding loop runs only while the count is positive.
                        int paddingLength = int.Parse(newDisplayFormat) - newValue.ToString().Length;

                        while (paddingLength > 0)
                        {
                            zeroPadding.Append("0");
                            paddingLength--;
                        }

                        newValue.Insert(0, zeroPadding.ToString());

                        break;
                    }

                case "System.UInt32":
                    {
                        // Integer types use the standard hex format with the remaining width;
                        // value 255 with display format "X8" gives "000000FF".
                        newValue.Append(uint.Parse(value).ToString($"{formatCharacter}{newDisplayFormat}"));
                        break;
                    }

                case "System.Int64":
                    {
                        newValue.Append(long.Parse(value).ToString($"{formatCharacter}{newDisplayFormat}"));
                        break;
                    }

                case "System.Int32":
                    {
                        newValue.Append(int.Parse(value).ToString($"{formatCharacter}{newDisplayFormat}"));
                        break;
                    }

                default:
                    {
                        // Any other type is parsed as ulong, so negative or non-numeric text
                        // throws and the caller returns an empty string.
                        newValue.Append(ulong.Parse(value).ToString($"{formatCharacter}{newDisplayFormat}"));
                        break;
                    }
            }

            return newValue.ToString();
        }
    }
}
