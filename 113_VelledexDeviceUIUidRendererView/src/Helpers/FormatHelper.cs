using Velledex.CCS.Common.Data;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System;
using System.Linq;

namespace Velledex.DeviceUI.UidRenderer.View.Helpers
{
    /// <summary>
    /// Helper class to convert an UID type presentation format to WPF type presentation format
    /// </summary>
    public static class FormatHelper
    {
        #region Properties

        // Type of the current variable
        private static VariableTypeEnum TypeValue { get; set; }

        #endregion
        /// <summary>
        /// Returns the fixed pattern "HH:mm:ss" when the format holds any listed letter, which
        /// includes .NET standard date and time specifiers. Only the percent tokens below are
        /// rewritten, for example "%H:%M" becomes "HH:mm".
        /// </summary>
        public static string TranslateFormatTime(string DisplayFormat)
        {
            char[] format = { 'c', 'g', 'G', 'd', 'D', 'f', 'F', 'O', 'o', 'r', 'R', 's', 't', 'T', 'u', 'U', 'y', 'Y' };
            if (DisplayFormat.IndexOfAny(format) == -1)
            {
                int i = 0;
                string[] dataFormat = DisplayFormat.Split(':');
                if (dataFormat.Length == 0)
                    return DisplayFormat;
                while (i < dataFormat.Length)
                {
                    //change %H to HH has two digit hour format
                    if (DisplayFormat.Contains("%H"))
                    {
                        // Must run before the "%I" replacement, so "%H" becomes a two-digit
                        // 24-hour field and is not touched by the later token checks.
                        DisplayFormat = DisplayFormat.Replace("%H", "HH");
                    }
                    //change %I to hh, the 12-hour format
                    if (DisplayFormat.Contains("%I"))
                    {
                        DisplayFormat = DisplayFormat.Replace("%I", "hh");
                    }
                    //change %T to HH:mm:ss has two digit hour format
                    if (DisplayFormat.Contains("%T"))
                    {
                        DisplayFormat = DisplayFormat.Replace("%T", "HH:mm:ss");
                    }
                    //change %M to mm
                    if (DisplayFormat.Contains("%M"))
                    {
                        DisplayFormat = DisplayFormat.Replace("%M", "mm");
                    }
                    //change %R to HH:mm has two digit hour format
                    if (DisplayFormat.Contains("%R"))
                    {
                        DisplayFormat = DisplayFormat.Replace("%R", "HH:mm");
                    }
                    //change %S to ss
                    if (DisplayFormat.Contains("%S"))
                    {
                        DisplayFormat = DisplayFormat.Replace("%S", "ss");

                    }
                    //change %p to tt
                    if (DisplayFormat.Contains("%p"))
                    {
                        DisplayFormat = DisplayFormat.Replace("%p", "tt");
                    }
                    i++;
                }
                return DisplayFormat;
            }
            // Fallback for formats that already contain .NET specifier letters; they are not
            // translated.
            DisplayFormat = "HH:mm:ss";
            return DisplayFormat;
        }
        /// <summary>
        /// Convert batch conversion UID numerical type presentation format to WPF mask type format
        /// </summary>
        /// <param name="strFormat"></param>
        /// <returns></returns>
        public static string TranslateFormatToMask(string strFormat)
        {
            return ConvertToMask(strFormat);
        }

        /// <summary>
        /// Convert UID numerical type presentation format to WPF mask type format
        /// </summary>
        /// <param name="DisplayFormat"></param>
        /// <returns></returns>
        public static string ConvertToMask(string DisplayFormat)
        {
            string[] dataFormat;
            string strFormat = string.Empty;
            int decimalNumber = 0;
            int maxIntegralNumber = 0;
            char NumericType = ' ';

            //find the numeric type character of the format
            if (DisplayFormat.Contains("f") || DisplayFormat.Contains("F"))
                NumericType = 'f';
            if (DisplayFormat.Contains("e") || DisplayFormat.Contains("E"))
                NumericType = 'e';
            if (DisplayFormat.Contains("g") || DisplayFormat.Contains("G"))
                NumericType = 'g';
            if (DisplayFormat.Contains("d") || DisplayFormat.Contains("D"))
                NumericType = 'd';
            if (DisplayFormat.Contains("g") || DisplayFormat.Contains("G"))
                NumericType = 'g';
            if (DisplayFormat.Contains("n") || DisplayFormat.Contains("N"))
                NumericType = 'n';
            if (DisplayFormat.Contains("l") || DisplayFormat.Contains("L"))
                NumericType = 'l';
            if (DisplayFormat.Contains("o") || DisplayFormat.Contains("O"))
                NumericType = 'o';
            if (DisplayFormat.Contains("u") || DisplayFormat.Contains("U"))
                NumericType = 'u';
            if (DisplayFormat.Contains("x") || DisplayFormat.Contains("X"))
                NumericType = 'x';

            // The uppercase form is kept when the format contains it, so the check below finds
            // the letter as written.
            if (DisplayFormat.Contains(char.ToUpper(NumericType)))
                NumericType = char.ToUpper(NumericType);

            //remove the first type letter and what follows it, e.g. "lu" of "8lu"
            if (DisplayFormat.Contains(NumericType))
                DisplayFormat = DisplayFormat.Remove(NumericType == ' ' ? DisplayFormat.IndexOf(NumericType) : DisplayFormat.IndexOfAny("FfEeGgDdNnLlOoUuXx".ToCharArray()));

            //Convert format
            if (DisplayFormat != "")
            {
                // Example: "8.2f" is cut to "8.2", split into "8" and "2", giving 2 decimals and 8
                // total digits. int.Parse throws on a non-numeric part, and this method does not
                // catch it.
                dataFormat = DisplayFormat.Split('.');
                if (dataFormat.Count() > 0)
                {
                    decimalNumber = int.Parse(dataFormat[dataFormat.Count() - 1]);
                    if (dataFormat.Count() > 1 && dataFormat[dataFormat.Count() - 2] != "")
                    {
                        maxIntegralNumber = int.Parse(dataFormat[dataFormat.Count() - 2]);
                    }
                    else
                    {
                        // Reached for ".3f" or "3f": 0 - (3 + 1) = -4, which the clamp below turns
                        // into 0, meaning no limit on integral digits.
                        maxIntegralNumber = maxIntegralNumber - (decimalNumber + 1);
                    }
                }
            }

            if (maxIntegralNumber <= 0)
            {
                maxIntegralNumber = 0;
            }
            else
            {
                // The first number counts all digits, so 8 with 2 decimals leaves 8 - (2 - 1) = 7
                // here. Example: "8.2f" gives "-?([0-9]{1,7}\.[0-9]{1,2}|[0-9]{1,})".
                maxIntegralNumber = maxIntegralNumber - (decimalNumber - 1);
            }

            // no limit of the integral digits
            if (maxIntegralNumber == 0)
            {
                strFormat = "-?([0-9]{1,}";
                if (decimalNumber <= 0)
                {
                    // The second alternative accepts an unsigned whole number of any length in
                    // every branch.
                    strFormat += @"|[0-9]{1,})";
                }
                else
                {
                    strFormat += @"\.[0-9]{1," + decimalNumber + @"}|[0-9]{1,})";
                }
            }
            // {Maximum Integer Digits for Value Entry}{optional decimal point}{Maximum Decimal Digits for Value Entry}
            else
            {
                strFormat = @"-?([0-9]{1," + maxIntegralNumber;
                if (decimalNumber <= 0)
                {
                    strFormat += @"}|[0-9]{1,})";
                }
                else
                {
                    strFormat += @"}\.[0-9]{1," + decimalNumber + @"}|[0-9]{1,})";
                }
            }
            return strFormat;
        }

        /// <summary>
        /// Convert UID numerical type presentation format to DOTNET string type presentation format
        /// X, U, N,  O, L, E and uppercase adjust value as well
        /// </summary>
        /// <param name="DisplayFormat"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string TranslateNumericFormatToDOTNET(string DisplayFormat, ArithmeticValueType type)
        {
            char charUid = ' ';
            int decimalNumber = 0;
            int maxIntegralNumber = 0;
            try
            {
                string[] dataFormat;

                char[] chars = "FfEeGgDdNnLlOoUuXx".ToCharArray();
                // IndexOfAny returns -1 when no type letter exists. ElementAt then throws, and the
                // catch returns the format unchanged.
                var pos = DisplayFormat.IndexOfAny(chars);
                var item = DisplayFormat.ElementAt(pos);

                if (DisplayFormat.Contains("f") || DisplayFormat.Contains("F"))
                {
                    charUid = 'f';
                }
                if (DisplayFormat.Contains("e") || DisplayFormat.Contains("E"))
                {
                    charUid = 'e';
                }
                //general and integral types are shown as fixed point or general number depending on the value type
                if (DisplayFormat.Contains("g") || DisplayFormat.Contains("G") || DisplayFormat.Contains("d") || DisplayFormat.Contains("D") || DisplayFormat.Contains("l") || DisplayFormat.Contains("L") || DisplayFormat.Contains("o") || DisplayFormat.Contains("O") || DisplayFormat.Contains("u") || DisplayFormat.Contains("U"))
                {
                    // With the default value type, integral and general letters become fixed
                    // point, for example "5d" becomes "F5". Other value types get general format,
                    // "G5".
                    if (type == default(ArithmeticValueType))
                        charUid = 'f';
                    else
                        charUid = 'g';
                }
                if (DisplayFormat.Contains("n") || DisplayFormat.Contains("N"))
                {
                    charUid = 'n';
                }
                if (DisplayFormat.Contains("x") || DisplayFormat.Contains("X"))
                {
                    charUid = 'x';
                }

                // Only the letter's case is tested here. The result is upper-cased at the end
                // anyway.
                if (DisplayFormat.Contains(char.ToUpper(charUid)))
                    charUid = char.ToUpper(charUid);

                //remove the type character and what follows it
                if (DisplayFormat.Contains(DisplayFormat.ElementAt(pos)))
                    DisplayFormat = DisplayFormat.Remove(DisplayFormat.IndexOf(item));

                if (DisplayFormat != "")
                {
                    dataFormat = DisplayFormat.Split('.');

                    // A trailing dot, as in "8.f", leaves an empty last part. It is read as zero
                    // decimals, so the result is "F0".
                    if (dataFormat[dataFormat.Count() - 1] == string.Empty)
                        dataFormat[dataFormat.Count() - 1] = "0";

                    if (dataFormat.Count() > 0)
                    {
                        decimalNumber = int.Parse(dataFormat[dataFormat.Count() - 1]);

                        if (dataFormat.Count() > 1 && dataFormat[dataFormat.Count() - 2] != "")
                        {
                            // The integral digit count is computed but only decimalNumber goes
                            // into the result. Example: "8.2f" becomes "F2".
                            maxIntegralNumber = int.Parse(dataFormat[dataFormat.Count() - 2]);
                        }
                        else
                        {
                            maxIntegralNumber = maxIntegralNumber - (decimalNumber + 1);
                        }
                    }
                }

                // Any exception before this line leaves DisplayFormat as it was at that point,
                // possibly already truncated by the Remove above.
                DisplayFormat = char.ToUpper(charUid).ToString() + decimalNumber;
            }
            catch (Exception)
            { }
            // Returns the input unchanged when parsing failed before truncation.
            return DisplayFormat;
        }

        /// <summary>
        /// Convert object data to selected ConvertType
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <returns></returns>
        public static object ConvertToTargetType(object value, Type targetType)
        {
            object convertedValue = value;
            // Type.GetTypeCode gives Empty for a null type and Object for any type other than the
            // primitives, DateTime, DBNull and String, including Nullable<T>.
            TypeCode typeCode = Type.GetTypeCode(targetType);
            try
            {
                switch (typeCode)
                {
                    case TypeCode.Boolean:
                    case TypeCode.Byte:
                    case TypeCode.Char:
                    case TypeCode.DateTime:
                    case TypeCode.DBNull:
                    case TypeCode.Decimal:
                    case TypeCode.Double:
                    case TypeCode.Empty:
                    case TypeCode.Int16:
                    case TypeCode.Int32:
                    case TypeCode.Int64:
                    case TypeCode.SByte:
                    case TypeCode.Single:
                    case TypeCode.String:
                    case TypeCode.UInt16:
                    case TypeCode.UInt32:
                    case TypeCode.UInt64:
                        // Convert.ChangeType throws on null input for value types, on unparsable
                        // strings and on overflow. The catch below then returns the original
                        // value.
                        convertedValue = Convert.ChangeType(value, targetType);
                        break;
                    case TypeCode.Object:
                        if (targetType.IsGenericType)
                        {
                            if (targetType.GetGenericTypeDefinition() == typeof(Nullable<>))
                            {
                                Type underlyingType = System.Nullable.GetUnderlyingType(targetType);
                                // Nullable<T> is handled by converting to T. The boxed T is usable
                                // wherever T? is expected.
                                return ConvertToTargetType(value, underlyingType);
                            }
                        }
                        // Other object types, including non-nullable generics, are returned as
                        // given without conversion.
                        break;
                    default:
                        break;
                }
                return convertedValue;
            }
            catch (Exception)
            {

            }
            // On any conversion failure the original, unconverted value is returned, so callers
            // must not assume it has the target type.
            return convertedValue;
        }

    }
}
