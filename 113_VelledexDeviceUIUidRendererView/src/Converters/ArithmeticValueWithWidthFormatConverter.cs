/*
 * Converts a numeric value between its bound source form and display text for a WPF multi-binding,
 * picking hexadecimal or decimal rendering from a format mask. Convert reads seven bound values
 * and caches the format, edit mask, variable type, width and minimum value in fields. It derives a
 * CLR numeric type from them, then either renders hex through Format or trims the integer digits
 * through FormatWithoutWidth. ConvertBack relies on the fields cached by the latest Convert call
 * on the same instance. It parses hex text back through FormatWithWidth or re-trims decimal text,
 * and returns a seven-slot array in the same order.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Common.Helpers;
using Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Parameters;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Data;
using VariableType = Velledex.CCS.Common.Data.VariableTypeEnum;

namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    /// <summary>
    /// Expected binding order: 0 value, 1 format, 2 edit mask, 3 variable type, 4 width, 5 minimum
    /// value, 6 view model.
    /// </summary>
    public class ArithmeticValueWithWidthFormatConverter : IMultiValueConverter
    {
        #region IMultiValueConverter  Members

        /// <summary>
        /// Cached from the bindings on each Convert call and read back by ConvertBack.
        /// </summary>
        private string _format;
        private string _editMask;
        private VariableType _variableType;
        /// <summary>
        /// Compared with 4 in GetBindableType: exactly 4 picks float for Float, and above 4 picks
        /// the 64-bit integer types.
        /// </summary>
        private uint _width;
        /// <summary>
        /// Only its runtime type is used: a float or double here makes integer variable types bind
        /// as double.
        /// </summary>
        private object _minimumValueFromApplication;
        /// <summary>
        /// Null when the variable type matches no case in GetBindableType, and ConvertBack then
        /// returns an all-null array.
        /// </summary>
        private Type _bindableType;
        /// <summary>
        /// Written on each Convert; its IsKeyboardFocusWithin decides between the format and the
        /// edit mask.
        /// </summary>
        private ArithmeticParameterViewModel _viewModel;

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Stays null on early exits and when an exception is caught, so the target receives
            // null in those cases.
            object returnToTarget = null;
            string formattedValue = default;
            string editableText = default;
            bool? isWithinFocus = null;
            // Compared with the nullable focus flag, so only a non-null view model that has
            // keyboard focus counts as focused.
            const bool focusCondition = true;
            string format = default;
            try
            {
                // Fewer than seven bound values leaves every cached field as it was and returns
                // null.
                if (values.Length < 7)
                {
                    return returnToTarget;
                }

                // Each setting is copied only when its binding delivered a real value, so a null
                // or unset binding keeps what an earlier call stored.
                if (values[1] != null && values[1] != DependencyProperty.UnsetValue)
                {
                    _format = values[1].ToString();
                }

                if (values[2] != null && values[2] != DependencyProperty.UnsetValue)
                {
                    _editMask = values[2].ToString();
                }

                if (values[3] != null && values[3] != DependencyProperty.UnsetValue)
                {
                    // Unboxing cast: a value of any other type throws and is logged by the catch
                    // below.
                    _variableType = (VariableType)values[3];
                }

                if (values[4] != null && values[4] != DependencyProperty.UnsetValue)
                {
                    // The width is parsed from its text form, e.g. "8" becomes 8; negative or
                    // non-numeric text throws into the catch.
                    _width = System.Convert.ToUInt32(values[4].ToString());
                }

                if (values[5] != null && values[5] != DependencyProperty.UnsetValue)
                {
                    _minimumValueFromApplication = values[5];
                }

                // Computed before the null-value check, so ConvertBack has a type even when this
                // call returns null.
                _bindableType = (Type)GetBindableType(_variableType, _width, _minimumValueFromApplication);

                if (values[0] == null || values[0] == DependencyProperty.UnsetValue)
                {
                    return returnToTarget;
                }

                formattedValue = string.Format("{0}", CommonConverter.ConvertToTargetType(values[0], targetType));
                _viewModel = values[6] as ArithmeticParameterViewModel;
                editableText = string.Empty;

                isWithinFocus = _viewModel?.IsKeyboardFocusWithin;
                // Focused editing uses _format; unfocused display, including a missing view model,
                // uses _editMask. A null mask makes CheckFormat throw, which the catch logs and
                // turns into a null result.
                format = isWithinFocus == focusCondition ? _format : _editMask;

                if (CheckFormat(format))
                {
                    char formatChar = format.Contains("x") ? 'x' : format.Contains("X") ? 'X' : ' ';
                    if (!formatChar.Equals(' '))
                    {
                        // Hex text is returned as Format built it, without conversion to
                        // targetType.
                        return Format(formattedValue, format, _bindableType);
                    }
                }

                // Decimal path: the same mask choice trims the integer digits, then the text is
                // converted to the target type.
                editableText = FormatWithoutWidth(formattedValue, isWithinFocus == focusCondition ? _format : _editMask);
                returnToTarget = CommonConverter.ConvertToTargetType(editableText, targetType);
            }
            catch (Exception ex)
            {
                LogEntry logEntry = new LogEntry("ArithmeticValueWithWidthFormatConverter: Convert", TraceEventType.Error);

                logEntry.ExtendedProperties.Add("Exception", ex);

                UidRendererServiceLocator.Instance.Logger.Log(logEntry);
            }
            return returnToTarget;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Slots follow the input order of Convert; all stay null when there is no value or no
            // derived type.
            var returnToSource = new object[7];
            if (value == null || _bindableType == null)
            {
                return returnToSource;
            }

            returnToSource[1] = _format;
            returnToSource[2] = _editMask;
            returnToSource[3] = _variableType;
            returnToSource[4] = _width;
            returnToSource[5] = _minimumValueFromApplication;
            // Slot 6 receives true rather than the view model.
            returnToSource[6] = true;
            // Text shown through a hex mask is read back as hex.
            if (_format != null && CheckFormat(_format))
            {
                // Only _format is consulted here, even if Convert displayed the value with
                // _editMask. Parse errors are not caught in this method.
                returnToSource[0] = FormatWithWidth(value, _format, _bindableType);
                return returnToSource;
            }

            // The value is converted to the derived type, turned into text, trimmed by _format and
            // converted back. E.g. with mask "3.2" and "." as separator, 12345.5 becomes "123.5"
            // before conversion.
            var target = string.Format("{0}", CommonConverter.ConvertToTargetType(value, _bindableType));
            string output = FormatWithoutWidth(target, _format);
            returnToSource[0] = CommonConverter.ConvertToTargetType(output, _bindableType);
            return returnToSource;
        }
        #endregion

        #region methods

        /// <summary>
        /// A mask of the form "N.M" keeps at most N characters before the first decimal separator of
        /// the current culture. The text after the last separator is kept whole, so M is never
        /// applied. A mask without a dot, or one starting
        /// with a dot, returns the value unchanged. If N cannot be parsed, the value is returned
        /// untouched.
        /// </summary>
        private string FormatWithoutWidth(string value, string format)
        {
            StringBuilder updatedValue = new StringBuilder();
            try
            {
                if (format.Contains('.'))
                {
                    string[] splitEditMasks = format.Split(new char[] { '.' });
                    if (splitEditMasks.First() != "")
                    {
                        // N is read from the text before the first dot of the mask, so "3.2" gives
                        // 3.
                        int widthStart = int.Parse(splitEditMasks.First());
                        // Splits on the culture's separator, not on the mask's dot: with separator
                        // ".", "12345.678" gives "12345" and "678".
                        string[] splitFormat = value.ToString().Split(new string[] { CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator }, StringSplitOptions.None);
                        if (!string.IsNullOrEmpty(splitFormat.First()) && splitFormat.First().Count() > widthStart)
                        {
                            // Keeps the leftmost N characters, so "12345" with N of 3 becomes
                            // "123"; a minus sign counts as one of them.
                            updatedValue.Append(splitFormat.First().Substring(0, widthStart));
                        }
                        else
                        {
                            updatedValue.Append(splitFormat.First());
                        }

                        if (splitFormat.Count() > 1)
                        {
                            // Only the last piece is appended, so any pieces between the first and
                            // last separator are dropped.
                            updatedValue.Append(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator + splitFormat.Last());
                        }
                    }
                    else
                    {
                        updatedValue.Append(value);
                    }
                }
                else
                {
                    updatedValue.Append(value);
                }
                return updatedValue.ToString();
            }
            catch (Exception)
            {
                // Any failure, such as a null mask or an unparsable N, yields the input unchanged.
                return value;
            }
        }

        /// <summary>
        /// Maps the variable type and width to the CLR numeric type used for parsing and
        /// formatting; variable types outside these four cases give null.
        /// </summary>
        private object GetBindableType(VariableType? variableType, uint width, object minimumValue)
        {
            object bindableType = null;
            if (!variableType.HasValue)
            {
                return bindableType;
            }

            switch (variableType.Value)
            {
                case VariableType.Float:
                    // Only a width of exactly 4 gives float; any other width, 0 included, gives
                    // double.
                    bindableType = width == 4 ? typeof(float) : typeof(double);
                    break;
                case VariableType.Double:
                    bindableType = typeof(double);
                    break;
                case VariableType.Integer:
                    // A floating-point minimum overrides the width and makes an integer variable
                    // bind as double.
                    if (minimumValue != null && (minimumValue is float || minimumValue is double))
                    {
                        bindableType = typeof(double);
                    }
                    else
                    {
                        // Widths up to 4 give int and larger ones give long, e.g. 4 gives int and
                        // 8 gives long.
                        bindableType = width > 4 ? typeof(long) : typeof(int);
                    }
                    break;
                case VariableType.UnsignedInteger:
                    if (minimumValue != null && (minimumValue is float || minimumValue is double))
                    {
                        bindableType = typeof(double);
                    }
                    else
                    {
                        bindableType = width > 4 ? typeof(ulong) : typeof(uint);
                    }
                    break;
            }
            return bindableType;
        }

        /// <summary>
        /// An x of either case anywhere in the mask selects hex handling; a null mask throws.
        /// </summary>
        private static bool CheckFormat(string format)
        {
            return format.Contains("x") || format.Contains("X");
        }

        /// <summary>
        /// Renders decimal text as hex. The mask's x or X sets the letter case, with X preferred
        /// when both appear, and the rest of the mask is the width, e.g. "X8" splits into "X" and
        /// "8".
        /// </summary>
        private static string Format(string value, string formatMask, object dataType)
        {
            char format = formatMask.Contains('X') ? 'X' : 'x';
            string widthEnd = formatMask.Remove(formatMask.IndexOf(format), 1);
            StringBuilder builder = new StringBuilder();
            StringBuilder zeroBuilder = new StringBuilder();
            string dataTypeInT = dataType.ToString();
            switch (dataTypeInT)
            {
                case "System.Single":
                    // The text is split on '.', not on the culture separator, and the integer part
                    // must fit an int.
                    var floatSplitValue = value.Split(new char[] { '.' });
                    int floatIntVal = int.Parse(floatSplitValue[0]);
                    string hexFloatIntVal = floatIntVal.ToString(format.ToString());
                    builder.Append(hexFloatIntVal);
                    // Without a fraction, the integer's hex is returned with no zero padding.
                    if (floatSplitValue.Length <= 1)
                    {
                        break;
                    }
                    float floatDecimalVal = float.Parse("." + floatSplitValue[1]);
                    builder.Append(".");
                    // Number of fraction digits to generate: with no width, 8 minus the
                    // significant hex digits of the integer part; otherwise the width minus the
                    // integer part's hex length.
                    int floatWidthDiff = string.IsNullOrEmpty(widthEnd)
                        ? 8 - hexFloatIntVal.TrimStart(new char[] { '0' }).Length
                        : int.Parse(widthEnd) - hexFloatIntVal.Length;
                    for (int floatWidthCount = 0; floatWidthCount < floatWidthDiff; floatWidthCount++)
                    {
                        // Each pass shifts one hex digit out of the fraction: 0.5 times 16 is 8,
                        // which gives digit 8 and leaves 0, ending the loop.
                        floatDecimalVal = floatDecimalVal * 16;
                        var floatSingleDigit = int.Parse(floatDecimalVal.ToString().Split(new char[] { '.' })[0]);
                        builder.Append(floatSingleDigit.ToString(format.ToString()));
                        floatDecimalVal -= floatSingleDigit;
                        if (floatDecimalVal == 0f)
                        {
                            break;
                        }
                    }
                    if (widthEnd.Equals(string.Empty))
                    {
                        widthEnd = "8";
                    }
                    // Leading zeros pad the whole text, dot and fraction included, to the width.
                    // E.g. 10.5 with mask "X8" gives "A.8", three characters, so five zeros make
                    // "00000A.8".
                    int floatZeroCount = int.Parse(widthEnd) - builder.ToString().Length;
                    for (; floatZeroCount > 0; floatZeroCount--)
                    {
                        zeroBuilder.Append("0");
                    }
                    builder.Insert(0, zeroBuilder.ToString());
                    break;
                case "System.Double":
                    var doubleSplitValue = value.Split(new char[] { '.' });
                    int doubleIntVal = int.Parse(doubleSplitValue[0]);
                    string doubleHexFloatIntVal = doubleIntVal.ToString(format.ToString());
                    builder.Append(doubleHexFloatIntVal);
                    if (doubleSplitValue.Length <= 1)
                    {
                        break;
                    }
                    double doubleDecimalVal = double.Parse("." + doubleSplitValue[1]);
                    builder.Append(".");
                    // Same scheme as the float case, with 16 as the default digit budget and
                    // default width.
                    int doubleWidthDiff = string.IsNullOrEmpty(widthEnd)
                        ? 16 - doubleHexFloatIntVal.TrimStart(new char[] { '0' }).Length
                        : int.Parse(widthEnd) - doubleHexFloatIntVal.Length;
                    for (int doubleWidthCount = 0; doubleWidthCount < doubleWidthDiff; doubleWidthCount++)
                    {
                        doubleDecimalVal *= 16;
                        var doubleSingleDigit = int.Parse(doubleDecimalVal.ToString().Split(new char[] { '.' })[0]);
                        builder.Append(doubleSingleDigit.ToString(format.ToString()));
                        doubleDecimalVal -= doubleSingleDigit;
                        if (doubleDecimalVal == 0d)
                        {
                            break;
                        }
                    }
                    if (widthEnd.Equals(string.Empty))
                    {
                        widthEnd = "16";
                    }
                    int doubleZeroCount = int.Parse(widthEnd) - builder.ToString().Length;
                    for (; doubleZeroCount > 0; doubleZeroCount--)
                    {
                        zeroBuilder.Append("0");
                    }
                    builder.Insert(0, zeroBuilder.ToString());
                    break;
                case "System.Int32":
                    var val = int.Parse(value);
                    // Integer types use the standard hex specifier with the width as the minimum
                    // digit count, e.g. 255 with "X4" gives "00FF". With no width, "x" gives "ff".
                    builder.Append(val.ToString(string.Format("{0}{1}", format, widthEnd)));
                    break;
                case "System.Int64":
                    builder.Append(long.Parse(value).ToString(string.Format("{0}{1}", format, widthEnd)));
                    break;
                case "System.UInt32":
                    builder.Append(uint.Parse(value).ToString(string.Format("{0}{1}", format, widthEnd)));
                    break;
                case "System.UInt64":
                    builder.Append(ulong.Parse(value).ToString(string.Format("{0}{1}", format, widthEnd)));
                    break;
                // Other types fall through and yield an empty string.
                default:
                    break;
            }
            return builder.ToString();
        }

        /// <summary>
        /// Parses display text back to a number of the derived type, undoing Format for the integer
        /// types.
        /// </summary>
        private static object FormatWithWidth(object value, string formatMask, object dataType)
        {
            var format = formatMask.Contains('X') ? 'X' : 'x';
            var editMask = formatMask.Remove(formatMask.IndexOf(format), 1);
            var dataTypeInT = dataType.ToString();
            switch (dataTypeInT)
            {
                case "System.Single":
                    // Float text is split on '.', and the integer part is read with int.Parse as
                    // decimal digits.
                    var floatSplitValue = value.ToString().Split(new char[] { '.' });
                    int floatIntVal = int.Parse(floatSplitValue[0]);
                    float floatFinalValue = 0;
                    if (floatSplitValue.Length <= 1)
                    {
                        // Without a fraction, the integer is returned as an int, not as a float.
                        return floatIntVal;
                    }
                    var floatDigits = (floatSplitValue[1] ?? string.Empty).ToCharArray();
                    // Caps how many fraction characters are read: the width (8 by default) minus
                    // the decimal length of the integer part.
                    int floatEditDiff = string.IsNullOrEmpty(editMask)
                        ? 8 - floatIntVal.ToString().Length
                        : int.Parse(editMask) - floatIntVal.ToString().Length;
                    for (int floatEditCount = 0; floatEditCount < Math.Min(floatEditDiff, floatDigits.Length); floatEditCount++)
                    {
                        int floatWholeNumberVal = int.Parse(floatDigits[floatEditCount].ToString());
                        // The k-th fraction character is parsed as a single decimal digit and
                        // weighted by 16 to the power -(k+1), so a letter digit throws. E.g. "3.8"
                        // with mask "X8" reads one digit, 8/16 = 0.5, and returns 3.5f.
                        floatFinalValue = floatFinalValue + floatWholeNumberVal * (float)Math.Pow(16, (0 - (floatEditCount + 1)));
                    }
                    return floatIntVal + floatFinalValue;
                case "System.Double":
                    var doubleSplitValue = value.ToString().Split(new char[] { '.' });
                    int doubleIntVal = int.Parse(doubleSplitValue[0]);
                    double doubleReturnValue = 0;
                    if (doubleSplitValue.Length <= 1)
                    {
                        return doubleIntVal;
                    }
                    // Same scheme as the float case, with a default width of 16, returning a
                    // double, or an int when there is no fraction.
                    var doubleDigits = (doubleSplitValue[1] ?? string.Empty).ToCharArray();
                    int doubleEditDiff = string.IsNullOrEmpty(editMask)
                        ? 16 - doubleIntVal.ToString().Length
                        : int.Parse(editMask) - doubleIntVal.ToString().Length;
                    for (int doubleEditCount = 0; doubleEditCount < Math.Min(doubleEditDiff, doubleDigits.Length); doubleEditCount++)
                    {
                        int doubleReturnWholeNumber = int.Parse(doubleDigits[doubleEditCount].ToString());
                        doubleReturnValue = doubleReturnValue + doubleReturnWholeNumber * Math.Pow(16, (0 - (doubleEditCount + 1)));
                    }
                    return doubleIntVal + doubleReturnValue;
                case "System.Int32":
                    // Integer text is parsed as hex digits of either case, e.g. "00FF" gives 255;
                    // a "0x" prefix or a sign is not accepted.
                    return int.Parse(value.ToString(), NumberStyles.HexNumber);
                case "System.Int64":
                    return long.Parse(value.ToString(), NumberStyles.HexNumber);
                case "System.UInt32":
                    return uint.Parse(value.ToString(), NumberStyles.HexNumber);
                case "System.UInt64":
                    return ulong.Parse(value.ToString(), NumberStyles.HexNumber);
                default:
                    break;
            }
            // Types outside the handled cases give null, which ConvertBack places in slot 0.
            return null;
        }
        #endregion
    }
}
