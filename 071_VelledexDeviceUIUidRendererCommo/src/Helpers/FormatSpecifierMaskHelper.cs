/*
 * Turns a one-letter format specifier and a boxed numeric value into a .NET standard numeric
 * format string, and tests whether a format string can be applied to such a value.
 * FromAnsiToDotNet passes the letter and the value's runtime type to GetCompatibleDotnetFormat,
 * which upper-cases the letter, looks it up in a fixed table, and then looks up the exact type in
 * that letter's inner table; a miss comes back as an empty string, which the public method turns
 * into null. IsDotNetFormatMaskValid formats the value once with the current culture and reports
 * failure as false, logging it instead of throwing. The two public methods share only the injected
 * logger and view model, so they can be called in any order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using SciChart.Core.Extensions;

namespace Velledex.DeviceUI.UidRenderer.Common.Helpers
{
    /// <summary>
    /// The lookup table has nine letters (D, E, F, G, L, I, O, U, X), and each letter maps the same
    /// eight value types: double, float, int, uint, short, ushort, long and ulong. Decimal, byte,
    /// sbyte and every other type have no entry. The target specifier depends on both the letter
    /// and the type. For example, "F" keeps F for int and uint but gives D for short, ushort, long
    /// and ulong. "U" gives G for long and ulong, and "X" gives an empty string for double and
    /// float.
    /// </summary>
    public class FormatSpecifierMaskHelper
    {
        /// <summary>
        /// The logger is used only when IsDotNetFormatMaskValid fails.
        /// </summary>
        private readonly ILogger _logger;
        /// <summary>
        /// The view model only supplies its type name to the failure log entry, read through ?., so
        /// a null view model does not stop the logging.
        /// </summary>
        private readonly IParameterViewModel _parameterViewModel;

        /// <summary>
        /// Source: https://docs.microsoft.com/en-us/dotnet/api/system.string.format?view=net-5.0#Substitutability
        /// Only used for value types because reference types does not have the ToString method overridden and do not work with all key types.
        /// </summary>
        private readonly Dictionary<string, Dictionary<Type, string>> _formatSpecifierCorrelation = new Dictionary<string, Dictionary<Type, string>>
        {
            {
                "D",
                new Dictionary<Type, string>
                {
                    { typeof(double), "F" },
                    { typeof(float), "F" },
                    { typeof(int), "D" },
                    { typeof(uint), "D" },
                    { typeof(short), "D" },
                    { typeof(ushort), "D" },
                    { typeof(long), "D" },
                    { typeof(ulong), "D" }
                }
            },
            {
                "E",
                new Dictionary<Type, string>
                {
                    { typeof(double), "E" },
                    { typeof(float), "E" },
                    { typeof(int), "E" },
                    { typeof(uint), "E" },
                    { typeof(short), "E" },
                    { typeof(ushort), "E" },
                    { typeof(long), "E" },
                    { typeof(ulong), "E" }
                }
            },
            {
                "F",
                new Dictionary<Type, string>
                {
                    { typeof(double), "F" },
                    { typeof(float), "F" },
                    { typeof(int), "F" },
                    { typeof(uint), "F" },
                    { typeof(short), "D" },
                    { typeof(ushort), "D" },
                    { typeof(long), "D" },
                    { typeof(ulong), "D" }
                }
            },
            {
                "G",
                new Dictionary<Type, string>
                {
                    { typeof(double), "F" },
                    { typeof(float), "F" },
                    { typeof(int), "D" },
                    { typeof(uint), "D" },
                    { typeof(short), "D" },
                    { typeof(ushort), "D" },
                    { typeof(long), "D" },
                    { typeof(ulong), "D" }
                }
            },
            {
                "L",
                new Dictionary<Type, string>
                {
                    { typeof(double), "F" },
                    { typeof(float), "F" },
                    { typeof(int), "D" },
                    { typeof(uint), "D" },
                    { typeof(short), "D" },
                    { typeof(ushort), "D" },
                    { typeof(long), "D" },
                    { typeof(ulong), "D" }
                }
            },
            {
                "I",
                new Dictionary<Type, string>
                {
                    { typeof(double), "F" },
                    { typeof(float), "F" },
                    { typeof(int), "D" },
                    { typeof(uint), "D" },
                    { typeof(short), "D" },
                    { typeof(ushort), "D" },
                    { typeof(long), "D" },
                    { typeof(ulong), "D" }
                }
            },
            {
                "O",
                new Dictionary<Type, string>
                {
                    { typeof(double), "F" },
                    { typeof(float), "F" },
                    { typeof(int), "D" },
                    { typeof(uint), "D" },
                    { typeof(short), "D" },
                    { typeof(ushort), "D" },
                    { typeof(long), "D" },
                    { typeof(ulong), "D" }
                }
            },
            {
                "U",
                new Dictionary<Type, string>
                {
                    { typeof(double), "F" },
                    { typeof(float), "F" },
                    { typeof(int), "D" },
                    { typeof(uint), "D" },
                    { typeof(short), "D" },
                    { typeof(ushort), "D" },
                    { typeof(long), "G" },
                    { typeof(ulong), "G" }
                }
            },
            {
                "X",
                new Dictionary<Type, string> //This format specifier is only supported by integral types.
                {
                    { typeof(double), "" },
                    { typeof(float), "" },
                    { typeof(int), "X" },
                    { typeof(uint), "X" },
                    { typeof(short), "X" },
                    { typeof(ushort), "X" },
                    { typeof(long), "X" },
                    { typeof(ulong), "X" }
                }
            }
        };

        public FormatSpecifierMaskHelper(ILogger logger, IParameterViewModel parameterViewModel)
        {
            _logger = logger;
            _parameterViewModel = parameterViewModel;
        }

        /// <summary>
        /// Checks whether the given .net format string can be applied to the numeric value.
        /// </summary>
        public bool IsDotNetFormatMaskValid(string format, object value)
        {
            // A null value is rejected at once and is not logged.
            if (value is null)
            {
                return false;
            }

            try
            {
                // Type patterns match the boxed runtime type exactly, so a boxed int reaches only
                // the int case and is never widened to long. The formatted text is discarded; the
                // only thing that matters is whether ToString throws, for example a
                // FormatException for "X" on a double.
                switch (value)
                {
                    case double doubleValue:
                        doubleValue.ToString(format, CultureInfo.CurrentCulture);
                        break;

                    case int intValue:
                        intValue.ToString(format, CultureInfo.CurrentCulture);
                        break;

                    case uint uintValue:
                        uintValue.ToString(format, CultureInfo.CurrentCulture);
                        break;

                    case short shortValue:
                        shortValue.ToString(format, CultureInfo.CurrentCulture);
                        break;

                    case ushort ushortValue:
                        ushortValue.ToString(format, CultureInfo.CurrentCulture);
                        break;

                    case long longValue:
                        longValue.ToString(format, CultureInfo.CurrentCulture);
                        break;

                    case ulong ulongValue:
                        ulongValue.ToString(format, CultureInfo.CurrentCulture);
                        break;

                    case float floatValue:
                        floatValue.ToString(format, CultureInfo.CurrentCulture);
                        break;

                    // Any other type, such as decimal or byte, throws here and is caught by the
                    // handler below. It is therefore logged and reported as false, the same as an
                    // invalid mask.
                    default:
                        throw new InvalidDataException("Accepts numeric value type only.");
                }

                // Reached only when the value formatted without an exception.
                return true;
            }
            catch (Exception ex)
            {
                // The entry records the mask, the value's type and the exception, so a bad mask
                // and an unsupported type can be told apart in the log.
                var logEntry = new ParameterLogEntry("Error in FormatMaskHelper::IsDotNetFormatMaskValid", TraceEventType.Error)
                {
                    ExtendedProperties =
                    {
                        { "parameterVM ", _parameterViewModel?.GetType().Name },
                        { "Value data type", value.GetType() },
                        { "Mask", format },
                        { "Exception", ex },
                    },
                };

                _logger.Log(logEntry);
                return false;
            }
        }

        /// <summary>
        /// Obtains the compatible .net format string with the philosophy of using the first that matches the the given valueType
        /// </summary>
        private string GetCompatibleDotnetFormat(string ansiString, Type valueType)
        {
            Dictionary<Type, string> formatSpecifier;

            // Upper-casing lets "f" and "F" select the same row of the table.
            var upperAnsiString = ansiString.ToUpper();

            // A letter with no entry, such as "S" or "C", gives a null key and so an empty string.
            var key = _formatSpecifierCorrelation.Keys.FirstOrDefault(i => i.Equals(upperAnsiString));

            if (key.IsEmpty())
            {
                return string.Empty;
            }

            // The key came from the table's own keys, so this indexer cannot miss.
            formatSpecifier = _formatSpecifierCorrelation[key];

            if (formatSpecifier == null)
            {
                return string.Empty;
            }

            // Type equality here is exact, with no base-type or widening match. A float value
            // finds only the float entry, and a type outside the eight, such as decimal, yields
            // null.
            var actualKey = formatSpecifier.Keys.FirstOrDefault(i => i == valueType);

            if (actualKey == null)
            {
                return string.Empty;
            }

            // The result can still be an empty string when the table itself holds one, as "X" does
            // for double and float.
            return formatSpecifier[actualKey];
        }

        /// <summary>
        /// Converts an ANSI format specifier to the compatible .net format string for the type of the given value.
        /// </summary>
        public string FromAnsiToDotNet(string ansiString, object value)
        {
            // A null value returns null early, because the lookup below needs the value's runtime
            // type.
            if (value == null)
            {
                return null;
            }

            // For example, ("u", 5L) becomes "U", then long, then "G", and ("f", (short)3) becomes
            // "F", then short, then "D".
            var dotNetCompatibleFormat = GetCompatibleDotnetFormat(ansiString, value.GetType());

            // An empty result covers three cases: an unknown letter, a type missing from the
            // table, and the empty "X" entries for double and float. In all three the caller gets
            // null instead of a format string.
            if (dotNetCompatibleFormat.IsEmpty())
            {
                return null;
            }

            return dotNetCompatibleFormat;
        }
    }
}
