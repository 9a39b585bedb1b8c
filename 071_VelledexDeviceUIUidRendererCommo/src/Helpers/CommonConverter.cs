using System;
using System.Numerics;
using Velledex.CCS.Common.Data.Units;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.Helpers
{
    public static class CommonConverter
    {
        /// <summary>
        /// Converts the value to targetType and returns the converted the value.
        /// If the value is Null, returns the value as unconverted
        /// </summary>
        /// <param name="value">Non-null value</param>
        /// <param name="targetType">Type to be converted to</param>
        /// <returns>converted value</returns>
        public static object ConvertToTargetType(object value, Type targetType)
        {
            object convertedValue = null;

            // Fallback result for every failure path: the value exactly as passed in, still
            // wrapped in Value if it was.
            var actualValue = value;

            var valueType = Type.GetTypeCode(targetType);

            // A Value wrapper is unwrapped before conversion, so conversions act on its Data
            // rather than on the wrapper.
            var valueData = value as Value;

            if (valueData != null)
            {
                value = valueData.Data;
            }

            try
            {
                switch (valueType)
                {
                    // The default branch handles every TypeCode except Object, including String,
                    // primitive numbers, DateTime and Empty.
                    default:
                        var viewModel = value as IParameterViewModel;

                        if (viewModel != null)
                        {
                            // A parameter view model is converted through its attribute's Data,
                            // recursing with the same target type; a null Value throws, and the
                            // outer catch then returns the original input.
                            actualValue = ConvertToTargetType(viewModel.Value.Data, targetType);

                            convertedValue = actualValue;
                        }
                        else
                        {
                            try
                            {
                                // Convert.ChangeType rounds fractional values to integral types,
                                // e.g. 2.5 to int gives 2 (banker's rounding), and throws on
                                // overflow or null for value types. A TimeSpan is no IConvertible:
                                // its text is its own.
                                actualValue = value is TimeSpan && targetType == typeof(string) ? value.ToString() : Convert.ChangeType(value, targetType);

                                convertedValue = actualValue;
                            }
                            catch (Exception)
                            {
                                // A failed ChangeType returns the value as passed in, not a
                                // default, so callers can receive an object of a different type
                                // than requested.
                                convertedValue = actualValue;
                            }
                        }

                        break;

                    case TypeCode.Object:
                        // Nullable<T> has TypeCode.Object, so it is unwrapped here and converted
                        // as its underlying T; a null value then fails in ChangeType and comes
                        // back as null.
                        if (targetType.IsGenericType &&
                            targetType.GetGenericTypeDefinition() == typeof(Nullable<>))
                        {
                            Type restoredType = Nullable.GetUnderlyingType(targetType);
                            convertedValue = ConvertToTargetType(value, restoredType);
                        }
                        else
                        {
                            if (targetType == typeof(BigInteger))
                            {
                                // A failed parse leaves zero, so any unparsable text becomes
                                // BigInteger 0 rather than the original value; a null value throws
                                // here and the outer catch returns the input.
                                BigInteger.TryParse(value.ToString(), out BigInteger bigInteger);
                                actualValue = bigInteger;
                            }
                            else if (targetType == typeof(TimeSpan))
                            {
                                // Parsed from the text as ChangeType cannot; unparsable text throws
                                // here and the outer catch returns the input.
                                actualValue = TimeSpan.Parse(value.ToString());
                            }

                            // Other Object targets get no conversion; the value is returned as
                            // passed in.
                            convertedValue = actualValue;
                        }

                        break;
                }
            }
            catch (Exception)
            {
                // Also catches exceptions from the recursive calls and the view model cast.
                convertedValue = actualValue;
            }

            return convertedValue;
        }

        /// <summary>
        /// Convert CCS unit data to a string.
        /// </summary>
        /// <param name="unitData">
        /// Unit data object
        /// </param>
        public static string CcsUnitsToStringConverter(object unitData)
        {
            string convertedValue;

            switch (unitData)
            {
                // Null yields an empty string so bindings never display the text "null".
                case null:
                    convertedValue = string.Empty;
                    break;

                case ArithmeticUnits arithmeticUnit:
                    // ArithmeticUnits already holds text, used directly; the other unit types
                    // expose a Value that needs ToString.
                    convertedValue = arithmeticUnit.Value;
                    break;

                case TimeValueUnits timeValueUnit:
                    convertedValue = timeValueUnit.Value.ToString();
                    break;

                case UndescribedUnits undescribedUnit:
                    convertedValue = undescribedUnit.Value.ToString();
                    break;

                default:
                    convertedValue = unitData.ToString();
                    break;
            }

            return convertedValue;
        }

        /// <summary>
        /// Gets the raw object data from wrapped valueData.
        /// </summary>
        public static object GetValueData(object valueData)
        {
            // Anything other than a Value, including null, is returned unchanged.
            var value = valueData;

            if (valueData is Value valueDataValue)
            {
                value = valueDataValue.Data;
            }

            return value;
        }
    }
}
