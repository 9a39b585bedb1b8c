/*
 * Turns an arithmetic parameter's printf-like mask string into a FormatMaskParts value holding the
 * mask's type character, width, precision, variable size and a .NET numeric format string.
 * GetFormatParts is the entry point. With no mask it copies the value type's default conversion;
 * otherwise it parses the mask and looks up a conversion definition in the
 * ArithmeticFormatSpecifier list, matched by type character and variable size, falling back to the
 * value type's default entry. Errors in either GetFormatParts overload are logged with the
 * parameter view model's details, and the caller gets whatever parts were filled so far.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velledex.DeviceUI.UidRenderer.Common.Helpers
{
    public class ArithmeticMaskFormatHelper
    {
        private readonly ILogger logger;
        private readonly IParameterViewModel parameterViewModel;
        /// <summary>
        /// Built from the same logger; it supplies SupportedTypes, which is used to find the mask's
        /// type character, and the conversion definition list.
        /// </summary>
        private ArithmeticFormatSpecifier formatSpecifier;
        /// <summary>
        /// Read once at construction and searched on every lookup, grouped by ArithmeticValueType.
        /// </summary>
        private readonly List<ArithmeticFormatSpecifier.GroupedParamFormatConversionType> defaultFormatConversionTypeList;

        public ArithmeticMaskFormatHelper(ILogger logger, IParameterViewModel parameterViewModel)
        {
            this.logger = logger;
            this.parameterViewModel = parameterViewModel;
            formatSpecifier = new ArithmeticFormatSpecifier(logger);
            defaultFormatConversionTypeList = formatSpecifier.DefaultFormatConversionTypeList;
        }

        /// <summary>
        /// Parses a non-empty mask. Width and precision come from the mask text, while the type
        /// character, variable size and any missing values come from the matched conversion
        /// definition.
        /// </summary>
        private FormatMaskParts ExtractFormatPartsFromConversionType(ArithmeticValueType formatType, string formatString, int varSize)
        {
            var result = new FormatMaskParts();
            try
            {
                // Uppercasing happens before the lookup and the hex check, so both are
                // case-insensitive; the lookup still sees '#' and '%', which IndexOfAny skips.
                formatString = formatString.ToUpper();
                var currentFormatConversion = GetDefaultFormatConversionType(formatType, formatString, varSize);
                formatString = formatString.Replace("#", "");
                formatString = formatString.Replace("%", "");
                var maskWidth = string.Empty;
                var maskPrecision = string.Empty;

                result.FormatType = formatType;
                result.MaskTypeChar = currentFormatConversion.ConversionType;
                result.VarSize = currentFormatConversion.VarSize;

                if (formatString.Contains("X"))
                {
                    result.UnderLyingFormat = "#X";
                }
                else
                {
                    if (formatString.Contains("x"))
                    {
                        result.UnderLyingFormat = "#x";
                    }
                    else
                    {
                        result.UnderLyingFormat = formatString;
                    }
                }

                // With a dot, the text before it is the width and the digits after it are the
                // precision. For example "%8.2F" becomes "8.2F", giving width 8, precision 2 and,
                // if the matched type is 'F', DotNetFormat "F2".
                if (formatString.Contains("."))
                {
                    var formatValues = formatString.Split('.');
                    maskWidth = formatValues[0];
                    maskPrecision = ExtractNumberFromFormatPart(formatValues[1]);

                    if (string.IsNullOrEmpty(maskWidth))
                    {
                        maskWidth = currentFormatConversion.VarWidth.ToString("D");
                    }

                    if (string.IsNullOrEmpty(maskPrecision))
                    {
                        maskPrecision = "0";
                    }

                    // The width part is not filtered to digits, so text such as "A" or a value
                    // outside the Int16 range throws here and is logged by the catch below.
                    result.MaskWidth = Convert.ToInt16(maskWidth);
                    result.MaskPrecision = Convert.ToInt16(maskPrecision);
                    result.DotNetFormat = $"{result.MaskTypeChar}{result.MaskPrecision}";

                    // For 'G', precision is capped at the width, so "5.8G" gives precision 5 and
                    // the definition's .NET format followed by 5.
                    if (char.ToUpper(currentFormatConversion.ConversionType) == 'G')
                    {
                        if (result.MaskPrecision > result.MaskWidth)
                        {
                            result.MaskPrecision = result.MaskWidth;
                        }
                        result.DotNetFormat = $"{currentFormatConversion.DotNetFormat}{result.MaskPrecision}";
                    }
                }
                else
                {
                    // Without a dot, every digit in the mask forms the width, and the precision
                    // comes from the definition, so "%10F" gives width 10.
                    maskWidth = ExtractNumberFromFormatPart(formatString);

                    if (string.IsNullOrEmpty(maskWidth))
                    {
                        maskWidth = currentFormatConversion.VarWidth.ToString("D");
                    }
                    result.MaskWidth = Convert.ToInt16(maskWidth);
                    result.MaskPrecision = currentFormatConversion.VarPrecision;
                    result.DotNetFormat = currentFormatConversion.DotNetFormat;

                    // For 'G', the width becomes the significant-digit count, so "%10G" with type
                    // 'G' yields "G10".
                    if (char.ToUpper(currentFormatConversion.ConversionType) == 'G')
                    {
                        result.DotNetFormat = $"{currentFormatConversion.ConversionType}{result.MaskWidth}";
                    }
                }

            }
            catch (Exception ex)
            {
                // The logged mask is formatString as modified up to the point of failure, not
                // necessarily the caller's original text.
                var logEntry = new ParameterLogEntry("Error in ArithmeticMaskHelper::ExtractFormatPartsFromConversionType", System.Diagnostics.TraceEventType.Error);
                logEntry.ExtendedProperties.Add("parameterVM ", parameterViewModel?.GetType().Name);
                logEntry.ExtendedProperties.Add("parameterVM Label", parameterViewModel?.Label);
                logEntry.ExtendedProperties.Add("Value data type", formatType);
                logEntry.ExtendedProperties.Add("Mask", formatString);
                logEntry.ExtendedProperties.Add("Exception", ex);
                logger.Log(logEntry);
            }
            return result;
        }

        /// <summary>
        /// Concatenates every numeric character in order, even if they are separated: "1A2" gives
        /// "12", and no digits give an empty string. A null argument throws on ToCharArray.
        /// </summary>
        public string ExtractNumberFromFormatPart(string formatPart)
        {
            string result = string.Empty;
            char[] charArray = formatPart.ToCharArray();
            for (int i = 0; i < charArray.Length; i++)
            {
                char c = charArray[i];
                if (char.IsNumber(c))
                {
                    result += c.ToString();
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the entry marked IsDefault from the first group for this value type, or a newly
        /// constructed definition when no group matches.
        /// </summary>
        private ArithmeticFormatSpecifier.ParamFormatConversionDef GetDefaultFormatConversionType(ArithmeticValueType formatType)
        {
            var result = new ArithmeticFormatSpecifier.ParamFormatConversionDef();
            // SingleOrDefault throws if one group holds more than one default entry.
            var defaultTypes = defaultFormatConversionTypeList.Where(p => p.VarType == formatType).AsQueryable().Select(p => p.ConversionTypeDef.ToList().SingleOrDefault(d => d.IsDefault));
            if (defaultTypes.Any())
            {
                result = defaultTypes.ToList()[0];
            }
            return result;
        }

        private ArithmeticFormatSpecifier.ParamFormatConversionDef GetDefaultFormatConversionType(ArithmeticValueType formatType, string variableType, int varSize)
        {
            var result = new ArithmeticFormatSpecifier.ParamFormatConversionDef();
            // If the mask contains none of the supported type characters, the index is -1 and the
            // indexing below throws, which the calling method catches and logs.
            var conversionTypeIndex = variableType.IndexOfAny(formatSpecifier.SupportedTypes.ToCharArray());
            result.ConversionType = variableType[conversionTypeIndex];

            // An Undefined value type is always matched as size 1, whatever size the caller
            // passed.
            if (formatType == ArithmeticValueType.Undefined)
            {
                varSize = 1;
            }

            // Only non-default entries with the same type character, ignoring case, and the same
            // VarSize count as a match.
            var defaultTypes = defaultFormatConversionTypeList.Where(p => p.VarType == formatType).AsQueryable().Select(p => p.ConversionTypeDef.ToList().SingleOrDefault(d => char.ToUpper(d.ConversionType) == char.ToUpper(result.ConversionType) && d.VarSize == varSize && !d.IsDefault));
            if (defaultTypes.Any())
            {
                result = defaultTypes.ToList()[0];
                // A matching entry without a .NET format is treated as no match, and the value
                // type's default entry is used instead.
                if (string.IsNullOrEmpty(result.DotNetFormat))
                {
                    result = GetDefaultFormatConversionType(formatType);
                }
            }
            else
            {
                result = GetDefaultFormatConversionType(formatType);
            }

            return result;
        }

        /// <summary>
        /// Equivalent to passing an empty mask and size 1, so the value type's default definition
        /// is always used.
        /// </summary>
        public FormatMaskParts GetFormatParts(ArithmeticValueType formatType)
        {
            var formatString = string.Empty;
            var varSize = 1;
            return GetFormatParts(formatType, formatString, varSize);
        }

        public FormatMaskParts GetFormatParts(ArithmeticValueType formatType, string formatString, int varSize)
        {
            var result = new FormatMaskParts();
            try
            {
                // For an empty or null mask, every part comes from the default entry; for example,
                // .NET format "F" with precision 2 gives DotNetFormat "F2".
                if (string.IsNullOrEmpty(formatString))
                {
                    var defaultFormatType = GetDefaultFormatConversionType(formatType);
                    result.FormatType = formatType;
                    result.MaskTypeChar = defaultFormatType.ConversionType;
                    result.MaskWidth = defaultFormatType.VarWidth;
                    result.MaskPrecision = defaultFormatType.VarPrecision;
                    result.VarSize = defaultFormatType.VarSize;
                    result.DotNetFormat = $"{defaultFormatType.DotNetFormat}{defaultFormatType.VarPrecision}";
                    // Hex keeps the definition's letter case, giving "#X" or "#x"; other types
                    // carry the empty or null mask through unchanged.
                    if (char.ToUpper(result.MaskTypeChar) == 'X')
                    {
                        result.UnderLyingFormat = "#" + char.ToString(result.MaskTypeChar);
                    }
                    else
                    {
                        result.UnderLyingFormat = formatString;
                    }
                }
                else
                {
                    // ExtractFormatPartsFromConversionType logs its own exceptions, so failures in
                    // this branch return partly filled parts without reaching the catch below.
                    result = ExtractFormatPartsFromConversionType(formatType, formatString, varSize);
                }
            }
            catch (Exception ex)
            {
                var logEntry = new ParameterLogEntry("Error in ArithmeticMaskHelper::GetFormatParts", System.Diagnostics.TraceEventType.Error);
                logEntry.ExtendedProperties.Add("parameterVM ", parameterViewModel?.GetType().Name);
                logEntry.ExtendedProperties.Add("Value data type", formatType);
                logEntry.ExtendedProperties.Add("Mask", formatString);
                logEntry.ExtendedProperties.Add("Exception", ex);
                logger.Log(logEntry);
            }
            return result;
        }

        /// <summary>
        /// Because it is a struct, fields that were never assigned, such as after a caught
        /// exception, stay at zero, '\0' or null.
        /// </summary>
        public struct FormatMaskParts
        {
            public ArithmeticValueType FormatType;
            public char MaskTypeChar;
            public int MaskWidth;
            public int MaskPrecision;
            public int VarSize;
            public string UnderLyingFormat;
            public string DotNetFormat;
        }
    }
}
