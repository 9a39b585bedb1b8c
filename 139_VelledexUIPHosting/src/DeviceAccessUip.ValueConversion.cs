/*
 * Converts raw values read from a device into the typed DataValue wrappers that the host returns.
 * The wrapper is chosen by the runtime type of the value and, for some numeric and byte-array
 * cases, by metadata about the named variable. ConvertValue is the entry point: it tests types in
 * a fixed order and sends ValueData.TypedValues to GetFdiValue, which maps every element through
 * ConvertValues into an ArrayValue. For long, ulong, uint and byte[] values it also queries
 * daSupport or the activity manager with the same browse name, context and
 * ConnectedDeviceSystemId. Those conversions therefore add lookups, or a blocking read, to each
 * value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.Enumeration;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;
using Velledex.CCS.UipHosting.Interfaces;
using Fdi.DataTypes;
using Fdi.DeviceAccess;
using ReadSpecifier = Velledex.CCS.InformationModel.Interfaces.Specifiers.ReadSpecifier;
using ReadResult = Velledex.CCS.InformationModel.Interfaces.Results.ReadResult;
using ValueData = Velledex.CCS.Common.Data.ValueData;

namespace Velledex.UIPHosting
{
    public partial class DeviceAccessUip : IDeviceAccess, IDeviceModel, IDirectAccess, IAccessControl
    {
        /// <summary>
        /// Picks one wrapper by testing the value's type in a fixed order, and the first match
        /// wins. For example, a boxed long 5 becomes IntValue(5) unless IsTemplateLarge reports
        /// true for the browse name, in which case it becomes LongValue(5).
        /// </summary>
        private DataValue ConvertValue(object value, string browseName, CallContext context, IActivityManager activityManager)
        {
            DataValue result;
            EnumeratedItem enumeratedItem;
            EUInfo euValue;
            ImageData imageValue;
            byte[] byteArrayValue;
            LocalizedText localizedTextValue;
            string stringValue;
            // An `is` test on null is false, so a null value passes this branch and reaches the
            // null check below.
            if (value is AccessRight)
            {
                result = new AccessRightsValue((AccessRight)value);
            }
            else if (value == null)
            {
                // Null has to be caught here, because the final fallback calls ToString on the
                // value.
                result = new NullValue();
            }
            else if (value is ValueData.TypedValues)
            {
                // Multi-value data is turned into an ArrayValue rather than a scalar wrapper.
                result = GetFdiValue((ValueData.TypedValues)value);
            }
            else if ((enumeratedItem = value as EnumeratedItem) != null)
            {
                // an enumerated variable's item (its EnumeratedItemValue): the entry of its value, its label the text
                result = new EnumValue(new EnumEntry(enumeratedItem.Value, new LocalizedText(enumeratedItem.Description, string.Empty)));
            }
            else if ((euValue = value as EUInfo) != null)
            {
                result = new EUInfoValue(euValue);
            }
            else if (value is bool)
            {
                result = new BooleanValue((bool)value);
            }
            else if ((imageValue = value as ImageData) != null)
            {
                result = new BinaryValue(imageValue.Data);
            }
            else if (value is DateTime)
            {
                result = new DateTimeValue((DateTime)value);
            }
            else if (value is TimeSpan)
            {
                result = new TimeSpanValue((TimeSpan)value);
            }
            else if (value is double)
            {
                result = new DoubleValue((double)value);
            }
            else if (value is float)
            {
                result = new FloatValue((float)value);
            }
            else if (value is long)
            {
                long longValue = (long)value;
                // The full 64-bit value is kept only when IsTemplateLarge reports true. Otherwise
                // it is narrowed to int with no range check here.
                if (daSupport.IsTemplateLarge(ConnectedDeviceSystemId, browseName, context, activityManager))
                {
                    result = new LongValue(longValue);
                }
                else
                {
                    result = new IntValue((int)longValue);
                }
            }
            else if (value is int)
            {
                result = new IntValue((int)value);
            }
            else if (value is short)
            {
                result = new ShortValue((short)value);
            }
            else if (value is ulong)
            {
                ulong ulongValue = (ulong)value;
                // Mirrors the long branch: UIntValue is used unless IsTemplateLarge reports true.
                if (daSupport.IsTemplateLarge(ConnectedDeviceSystemId, browseName, context, activityManager))
                {
                    result = new ULongValue(ulongValue);
                }
                else
                {
                    result = new UIntValue((uint)ulongValue);
                }
            }
            else if (value is uint)
            {
                uint uintValue = (uint)value;
                // Each check calls GetVariableType again, so a uint can cost up to four lookups,
                // tried in the order Enumerated, UnsignedLong, Bit, BitEnumerated. Three of those
                // types widen the value to ULongValue, and an unmatched or failed lookup keeps
                // UIntValue.
                if (ConvertReadResultToBool(browseName, context, activityManager, VariableTypeEnum.Enumerated))
                {
                    result = new ULongValue((ulong)uintValue);
                }
                else if (ConvertReadResultToBool(browseName, context, activityManager, VariableTypeEnum.UnsignedLong))
                {
                    result = new ULongValue((ulong)uintValue);
                }
                else if (ConvertReadResultToBool(browseName, context, activityManager, VariableTypeEnum.Bit))
                {
                    // Only exactly 1 maps to true. A value of 0, 2 or anything else becomes false.
                    result = new BooleanValue(uintValue == 1);
                }
                else if (ConvertReadResultToBool(browseName, context, activityManager, VariableTypeEnum.BitEnumerated))
                {
                    result = new ULongValue((ulong)uintValue);
                }
                else
                {
                    result = new UIntValue(uintValue);
                }
            }
            else if (value is ushort)
            {
                result = new UShortValue((ushort)value);
            }
            else if ((byteArrayValue = value as byte[]) != null)
            {
                // Arrays of variables whose VariableType attribute reads "Octet" are decoded as
                // text. All other arrays are rendered byte by byte.
                if (OctetAttributeExists(browseName, context, activityManager))
                {
                    // Trailing NUL padding is trimmed. For example, bytes 0x41 0x42 0x00 0x00 give
                    // "AB", while NULs in the middle are kept.
                    result = new StringValue(Encoding.ASCII.GetString(byteArrayValue).TrimEnd('\0'));
                }
                else
                {
                    // Each byte's FormatByte text is joined with no separator, and an empty array
                    // yields an empty string.
                    result = new StringValue(string.Join(string.Empty, byteArrayValue.Select(b => FormatByte(b))));
                }
            }
            else if (value is sbyte)
            {
                result = new SByteValue((sbyte)value);
            }
            else if (value is byte)
            {
                result = new ByteValue((byte)value);
            }
            else if ((localizedTextValue = value as LocalizedText) != null)
            {
                result = new LocalizedTextValue(localizedTextValue);
            }
            else if ((stringValue = value as string) != null)
            {
                result = new StringValue(stringValue);
            }
            else
            {
                // Reached only by non-null values of any type not tested above.
                result = new StringValue(value.ToString());
            }
            return result;
        }

        /// <summary>
        /// values is enumerated twice, once by Count() to size the array and once by foreach, so it
        /// must yield the same elements both times. Results keep the input order, and an empty
        /// sequence gives an empty ArrayValue.
        /// </summary>
        private ArrayValue<DataValue> ConvertValues<T>(IEnumerable<ValueData.Value> values, Func<object, DataValue<T>> converter)
        {
            DataValue[] convertedValues = new DataValue[values.Count()];
            int index = 0;
            foreach (ValueData.Value current in values)
            {
                convertedValues[index] = converter(current.Data);
                index++;
            }
            return new ArrayValue<DataValue>(convertedValues);
        }

        /// <summary>
        /// Only six element types are supported, and any other ValueType throws
        /// NotImplementedException. The lambdas unbox, so each Data must be boxed as exactly that
        /// type; a boxed int under Float throws InvalidCastException.
        /// </summary>
        private DataValue GetFdiValue(ValueData.TypedValues valueData)
        {
            IEnumerable<ValueData.Value> values = valueData.Values;
            VariableTypeEnum valueType = valueData.ValueType;
            switch (valueType)
            {
                case VariableTypeEnum.Float:
                    return ConvertValues<float>(values, (object data) => new FloatValue((float)data));
                case VariableTypeEnum.Double:
                    return ConvertValues<double>(values, (object data) => new DoubleValue((double)data));
                case VariableTypeEnum.Integer:
                    return ConvertValues<int>(values, (object data) => new IntValue((int)data));
                case VariableTypeEnum.UnsignedInteger:
                    return ConvertValues<uint>(values, (object data) => new UIntValue((uint)data));
                case VariableTypeEnum.UnsignedLong:
                    return ConvertValues<ulong>(values, (object data) => new ULongValue((ulong)data));
                case VariableTypeEnum.Boolean:
                    return ConvertValues<bool>(values, (object data) => new BooleanValue((bool)data));
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Returns true only when GetVariableType both succeeds and reports targetType. A failed
        /// lookup counts as no match.
        /// </summary>
        private bool ConvertReadResultToBool(string browseName, CallContext context, IActivityManager activityManager, VariableTypeEnum targetType)
        {
            VariableTypeEnum variableType;
            bool result = false;
            if (daSupport.GetVariableType(ConnectedDeviceSystemId, browseName, context, activityManager, out variableType) && variableType == targetType)
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Reads the "VariableType" attribute of browseName under the activity manager's root node.
        /// It returns true only when the read status and the first attribute result both succeed
        /// and that value's text is "Octet". No results, or any failed status, give false.
        /// </summary>
        private bool OctetAttributeExists(string browseName, CallContext context, IActivityManager activityManager)
        {
            bool result = false;
            ReadSpecifier readSpecifier = new ReadSpecifier(activityManager.RootNodeId, browseName, new List<string>
            {
                "VariableType"
            }, context, ConnectedDeviceSystemId);
            // The callback is empty because EndRead is called straight after, which makes this a
            // blocking read.
            IAsyncResult asyncResult = activityManager.BeginRead(readSpecifier, delegate
            {
            }, null);
            ReadResult readResult = activityManager.EndRead(asyncResult);
            if (!readResult.Status.IsSuccessful)
            {
                return result;
            }
            if (!readResult.AttributeReadResults.Any())
            {
                return result;
            }
            // Only the first attribute result is examined, since the read asks for one attribute.
            AttributeReadResult attributeReadResult = readResult.AttributeReadResults.First();
            if (!attributeReadResult.Status.IsSuccessful)
            {
                return result;
            }
            // The string comparison is exact and case-sensitive, so "octet" would not match.
            if (attributeReadResult.AttributeValue.ToString() == "Octet")
            {
                result = true;
            }
            return result;
        }
    }
}
