/*
 * Turns information-model read results into FDI data values and FDI status codes for subscribed
 * children. Each converter takes the first attribute result of a ReadResult, builds a new
 * DataValue in place of the one passed in, and hands back a status through its ref parameter. Most
 * converters require a non-null input value and report Good. HandleGenericValueValue instead
 * derives the status from the value's data quality through DataQualityToStatusCode. Plain values
 * go through DetermineType, which picks the FDI type from the runtime type of the data. For
 * ambiguous types it looks up node metadata through the shared DaSupportClass helper, or reads the
 * node's Size or VariableType attribute directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fdi.DataTypes;
using Fdi.DeviceAccess;
using Fdi.Frame;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.Enumeration;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;
using ReadSpecifier = Velledex.CCS.InformationModel.Interfaces.Specifiers.ReadSpecifier;
using Velledex.CCS.UipHosting.Interfaces;
using Status = Velledex.CCS.Common.Status.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Common.Data.BitEnumeration;
using Velledex.CCS.InformationModel.Interfaces.Results;
using ReadResult = Velledex.CCS.InformationModel.Interfaces.Results.ReadResult;

namespace Velledex.UIPHosting
{
    /// <summary>
    /// Subscribe children handler for UIP hosting.
    /// Converts generic values read from the information model into FDI data values.
    /// </summary>
    public partial class GenericValueSubscribeChildrenHandler : ISubscribeChildrenHandler
    {
        /// <summary>
        /// Receives error, warning and information messages from the quality mapping and the Size
        /// lookup; the same instance is also handed to the DaSupportClass helper.
        /// </summary>
        private readonly ITrace _trace;
        /// <summary>
        /// One helper instance per handler, shared by every conversion for variable-type lookups,
        /// data-type mapping and the IsTemplateLarge check.
        /// </summary>
        private readonly DaSupportClass _daSupport;
        /// <summary>
        /// The constructor below overwrites this default with its argument, even when that argument
        /// is null.
        /// </summary>
        private readonly string _attributeName = "Value";

        /// <summary>
        /// Constructor for GenericValueSubscribeChildrenHandler.
        /// </summary>
        /// <param name="trace"></param>
        /// <param name="attributeName"></param>
        public GenericValueSubscribeChildrenHandler(ITrace trace, string attributeName)
        {
            _trace = trace;
            _attributeName = attributeName;
            // Created after _trace is assigned so the helper receives the same trace target.
            _daSupport = new DaSupportClass(_trace);
        }


        /// <summary>
        /// Should handle the Enumeration value for subscription
        /// </summary>
        /// <param name="readResult"></param>
        /// <param name="dataValue"></param>
        /// <param name="statusCode"></param>
        /// <returns></returns>
        private static DataValue ConvertToFDIEnumeration(ReadResult readResult, DataValue dataValue, ref StatusCode statusCode)
        {
            // A null input is rejected before the read result is looked at, although the input is
            // only returned unchanged when the attribute value is null.
            if (dataValue == null)
            {
                throw new ArgumentNullException("dv");
            }

            // First() throws when there are no attribute results, and the explicit cast throws
            // InvalidCastException for any other type; a null attribute value passes the cast and
            // skips the conversion.
            List<BitEnumeratedItem> enumList = (List<BitEnumeratedItem>)readResult.AttributeReadResults.First().AttributeValue;

            if (enumList != null)
            {
                int itemCount = enumList.Count;
                var enumValues = new Fdi.DataTypes.EnumValue[itemCount];
                for (int i = 0; i < itemCount; i++)
                {
                    enumValues[i] = new Fdi.DataTypes.EnumValue();
                    // Each item becomes an entry whose numeric value is the item's Value widened
                    // to long, with Description as its display text and Help.Value as its
                    // descriptor; an item with Value 3 and Description "Open" gives entry 3 shown
                    // as "Open".
                    enumValues[i].Value = new Fdi.DataTypes.EnumEntry((long)enumList[i].Value, new Fdi.DataTypes.LocalizedText(enumList[i].Description, ""));
                    enumValues[i].Value.Descriptor = new Fdi.DataTypes.LocalizedText(enumList[i].Help.Value, "");
                }
                // The EnumValue array is used directly as a DataValue array through array
                // covariance, so no copy is made before wrapping it.
                DataValue[] arrVal = enumValues;
                dataValue = new ArrayValue<DataValue>(arrVal);
            }

            // Good is reported even when the list was null and the input value is returned as it
            // came.
            statusCode = StatusCode.Good;

            return dataValue;
        }


        /// <summary>
        /// Should handle the Enumeration value for subscription
        /// </summary>
        /// <param name="readResult"></param>
        /// <param name="dataValue"></param>
        /// <param name="statusCode"></param>
        /// <returns></returns>
        private static DataValue ConvertToFDIEnumerationAlert(ReadResult readResult, DataValue dataValue, ref StatusCode statusCode)
        {
            // This variant does not check the input value, so a null input together with a null
            // list comes back as null.
            List<EnumeratedItem> enumList = (List<EnumeratedItem>)readResult.AttributeReadResults.First().AttributeValue;

            if (enumList != null)
            {
                int itemCount = enumList.Count;
                var enumValues = new Fdi.DataTypes.EnumValue[itemCount];
                for (int i = 0; i < itemCount; i++)
                {
                    enumValues[i] = new Fdi.DataTypes.EnumValue();
                    // Here the text fields are taken the other way round from
                    // ConvertToFDIEnumeration: Help.Value becomes the display text and Description
                    // becomes the descriptor.
                    enumValues[i].Value = new Fdi.DataTypes.EnumEntry((long)enumList[i].Value, new Fdi.DataTypes.LocalizedText(enumList[i].Help.Value, ""));
                    enumValues[i].Value.Descriptor = new Fdi.DataTypes.LocalizedText(enumList[i].Description, "");
                }
                DataValue[] arrVal = enumValues;
                dataValue = new ArrayValue<DataValue>(arrVal);
            }

            statusCode = StatusCode.Good;

            return dataValue;
        }
        /// <summary>
        /// Should handle the MinMax values for subscription
        /// </summary>
        /// <param name="readResult"></param>
        /// <param name="dataValue"></param>
        /// <param name="statusCode"></param>
        /// <returns>DataValue holds array of Range as array values</returns>
        private static DataValue ConvertToFDIMinMaxRange(ReadResult readResult, DataValue dataValue, ref StatusCode statusCode)
        {
            if (dataValue == null)
            {
                throw new ArgumentNullException("dv");
            }

            List<MinMaxPair> allMinMax = new List<MinMaxPair>();

            // A type test instead of a cast, so any other value, including null, leaves the empty
            // list and gives an empty array instead of an exception.
            if (readResult.AttributeReadResults.First().AttributeValue is List<MinMaxPair>)
            {
                allMinMax = (List<MinMaxPair>)readResult.AttributeReadResults.First().AttributeValue;
            }

            var values = new Fdi.FdiList<DataValue>();

            if (allMinMax.Count > 0)
            {
                RangeValue<double> range = new RangeValue<double>(new Range<double>(new DoubleValue(Convert.ToDouble(allMinMax[0].MinValue)), new DoubleValue(Convert.ToDouble(allMinMax[0].MaxValue))));
                values.Add(range);
            }

            // With no pairs the array value wraps an empty list, never null.
            var rangeValues = new ArrayValue<DataValue>();
            rangeValues.Value = values;
            dataValue = rangeValues;

            statusCode = StatusCode.Good;

            return dataValue;
        }

        /// <summary>
        /// Should handle the Integer value for subscription
        /// </summary>
        /// <param name="readResult"></param>
        /// <param name="dataValue"></param>
        /// <param name="statusCode"></param>
        /// <returns></returns>
        private static DataValue ConvertToFDIInteger(ReadResult readResult, DataValue dataValue, ref StatusCode statusCode)
        {
            if (dataValue == null)
            {
                throw new ArgumentNullException("dv");
            }

            // The explicit cast throws for anything but a List<uint>, and a null value leaves the
            // input returned unchanged.
            List<uint> iEnumList = (List<uint>)readResult.AttributeReadResults.First().AttributeValue;

            if (iEnumList != null)
            {
                int itemCount = iEnumList.Count;
                var uintValues = new Fdi.DataTypes.UIntValue[itemCount];

                for (int i = 0; i < itemCount; i++)
                {
                    uintValues[i] = new Fdi.DataTypes.UIntValue();
                    // Each uint is copied into its own UIntValue, in the same order as in the
                    // list.
                    uintValues[i].Value = iEnumList[i];
                }
                DataValue[] arrVal = uintValues;
                dataValue = new ArrayValue<DataValue>(arrVal);
            }

            statusCode = StatusCode.Good;

            return dataValue;
        }

        /// <summary>
        /// Reads values from correct interface calls
        /// </summary>
        /// <param name="item"></param>
        /// <param name="readResult"></param>
        /// <param name="dataValue"></param>
        /// <param name="statusCode"></param>
        /// <returns></returns>
        private DataValue ConvertToFDIValue(MonitoredSubscriptionItem item, ReadResult readResult, DataValue dataValue, ref StatusCode statusCode)
        {
            if (dataValue == null)
            {
                throw new ArgumentNullException("dv");
            }

            // The lookup uses the node's browse path with the root part removed.
            string browsePath = MonitoredItemTypeResolver.GetBrowsePathWithNoRoot(readResult.Node.BrowsePath);

            VariableTypeEnum variableType;

            // When the lookup fails, the input value is returned untouched but the status is still
            // Good.
            if (_daSupport.GetVariableType(item.SystemId, browsePath, item.CallContext, item.ActivityManager, out variableType))
            {
                // The result depends only on the variable type found for the node, not on the
                // attribute value that was read.
                dataValue = _daSupport.CcsDatTypeToFdiDataType(variableType);
            }

            statusCode = StatusCode.Good;

            return dataValue;
        }

        /// <summary>
        /// Should handle the Event Id value for subscription
        /// </summary>
        /// <param name="item"></param>
        /// <param name="readResult"></param>
        /// <param name="dataValue"></param>
        /// <param name="parentLevel"></param>
        /// <param name="statusCode"></param>
        /// <returns></returns>
        private DataValue HandleGenericValueEventId(MonitoredSubscriptionItem item, ReadResult readResult, DataValue dataValue, string parentLevel, ref StatusCode statusCode)
        {
            if (dataValue == null)
            {
                throw new ArgumentNullException("dv");
            }

            // The event id is the low byte of the attribute value's hash code, so only that byte
            // reaches DetermineType, and it arrives as a byte.
            var eventId = (byte)readResult.AttributeReadResults.First().AttributeValue.GetHashCode();

            // parentLevel is passed as the browse path, so any metadata lookups inside
            // DetermineType target that path.
            dataValue = this.DetermineType(item.SystemId, eventId, parentLevel, item.CallContext, item.ActivityManager);

            statusCode = StatusCode.Good;

            return dataValue;
        }

        /// <summary>
        /// Should handle the Event Id value for subscription, bytestring version
        /// </summary>
        /// <param name="item"></param>
        /// <param name="readResult"></param>
        /// <param name="dataValue"></param>
        /// <param name="parentLevel"></param>
        /// <param name="statusCode"></param>
        /// <returns></returns>
        private DataValue HandleGenericValueEventIdBS(MonitoredSubscriptionItem item, ReadResult readResult, DataValue dataValue, string parentLevel, ref StatusCode statusCode)
        {
            if (dataValue == null)
            {
                throw new ArgumentNullException("dv");
            }

            // The explicit cast throws for non-string values, while null passes and becomes a
            // NullValue in DetermineType.
            var eventId = (string)readResult.AttributeReadResults.First().AttributeValue;

            dataValue = this.DetermineType(item.SystemId, eventId, parentLevel, item.CallContext, item.ActivityManager);

            statusCode = StatusCode.Good;

            return dataValue;
        }

        /// <summary>
        /// Should handle the Value value for subscription
        /// </summary>
        /// <param name="item"></param>
        /// <param name="readResult"></param>
        /// <param name="dataValue"></param>
        /// <param name="browsePath"></param>
        /// <param name="statusCode"></param>
        /// <returns></returns>
        private DataValue HandleGenericValueValue(MonitoredSubscriptionItem item, ReadResult readResult, DataValue dataValue, string browsePath, ref StatusCode statusCode)
        {
            if (dataValue == null)
            {
                throw new ArgumentNullException("dv");
            }

            // The cast throws unless the attribute holds a Value. Its Data decides the FDI value
            // and its Quality decides the status.
            var valueData = (Value)readResult.AttributeReadResults.First().AttributeValue;

            dataValue = this.DetermineType(item.SystemId, valueData.Data, browsePath, item.CallContext, item.ActivityManager);

            statusCode = this.DataQualityToStatusCode(valueData.Quality);
            return dataValue;
        }

        /// <summary>
        /// Maps a data quality to an FDI status code
        /// </summary>
        /// <param name="Quality"></param>
        /// <returns></returns>
        private StatusCode DataQualityToStatusCode(DataQuality Quality)
        {
            // Bad is the fallback: any branch that does not assign a code, including unknown
            // qualities and unmatched configuration codes, returns Bad.
            StatusCode retCode = StatusCode.Bad;
            QualityEnum quality = Quality.Quality;

            switch (quality)
            {
                case QualityEnum.Good:
                case QualityEnum.GoodCascade:
                    retCode = StatusCode.Good;
                    break;

                case QualityEnum.ShuttingDown:
                case QualityEnum.BadConfigError:
                case QualityEnum.BadSensorFailure:
                case QualityEnum.DeviceCommunicationError:
                    retCode = StatusCode.Bad;
                    break;

                case QualityEnum.Uncertain:
                case QualityEnum.UncertainLastUsableValue:
                case QualityEnum.UncertainSensorNotAccurate:
                case QualityEnum.Substitute:
                    {
                        // The uncertain and substitute qualities start from this fixed code, and a
                        // nested quality may replace it below.
                        retCode = (StatusCode)0x40920000;

                        // AdditionalInformation is checked recursively only when it is itself a
                        // DataQuality; any other object keeps the fixed code.
                        DataQuality dq = Quality.AdditionalInformation as DataQuality;

                        if (dq != null)
                        {
                            StatusCode innerCode = this.DataQualityToStatusCode(dq);

                            // Only these four inner results replace the outer code. A Substitute
                            // wrapping DeviceError yields 0x808B0000, while a Substitute wrapping
                            // GoodLocalOverride keeps 0x40920000 because 0x00DC0000 is not in the
                            // list.
                            if (innerCode == StatusCode.Bad ||
                                innerCode == unchecked((StatusCode)0x808B0000) ||
                                innerCode == unchecked((StatusCode)0x803A0000) ||
                                innerCode == StatusCode.Good)
                            {
                                retCode = innerCode;
                            }
                        }

                        break;
                    }

                case QualityEnum.GoodLocalOverride:
                    retCode = (StatusCode)0x00DC0000;
                    break;

                case QualityEnum.DeviceError:
                    retCode = unchecked((StatusCode)0x808B0000);
                    break;

                case QualityEnum.StatusError:
                    {
                        Status status;
                        // Without additional information there is nothing to inspect, so an error
                        // is traced and Bad is returned.
                        if (Quality.AdditionalInformation == null)
                        {
                            _trace.TraceEvent(TraceEventTypes.Error, "UIP Hosting - QualityToStatusCode", "quality.AdditionalInformation is null for StatusError");
                            break;
                        }

                        // The cast throws when the additional information is not a Status.
                        status = (Status)Quality.AdditionalInformation;

                        // Only configuration status codes are mapped. Good becomes Good and
                        // BadDataSourceError becomes 0x803A0000; any other status type or code
                        // leaves Bad.
                        if (status.StatusData is ConfigurationStatusCode)
                        {
                            ConfigurationStatusCode ConfigStatus = (ConfigurationStatusCode)status.StatusData;
                            switch (ConfigStatus)
                            {
                                case ConfigurationStatusCode.Good:
                                    retCode = StatusCode.Good;
                                    break;

                                case ConfigurationStatusCode.BadDataSourceError:
                                    retCode = unchecked((StatusCode)0x803A0000);
                                    break;
                            }
                        }

                        // The warning is written only when the mapping produced something other
                        // than Bad, including a plain Good.
                        if (retCode != StatusCode.Bad)
                        {
                            _trace.TraceEvent(TraceEventTypes.Warning, "UIP Hosting - GenericValueSubscibeChildrenHandler", $"The Quality of the read result contains a StatusError of [{status.StatusData}] and type [{status.StatusType}]");
                        }
                        break;
                    }

                // Any quality not listed above is traced as an error and mapped to Bad.
                default:
                    _trace.TraceEvent(TraceEventTypes.Error, "UIP Hosting - QualityToStatusCode", "Invalid error code in QualityToStatusCode");
                    break;
            }

            return retCode;
        }

        /// <summary>
        /// Converts a value determined at runtime into the matching FDI data value.
        /// Where the raw type is ambiguous, the template and variable type decide the FDI type.
        /// </summary>
        /// <param name="systemId"></param>
        /// <param name="description"></param> 
        /// <param name="path"></param>
        /// <param name="callContext"></param>
        /// <param name="activityManager"></param>
        /// <returns></returns>
        private DataValue DetermineType(SystemId systemId, object description, string path, CallContext callContext, IActivityManager activityManager)
        {
            DataValue dataValue = null;

            // Cases match on the runtime type of the boxed value; type patterns never match null,
            // so null reaches only its own case, and any other type falls to the default.
            switch (description)
            {
                case string stringValue:
                    dataValue = new StringValue(stringValue);
                    break;

                case DateTime dateTime:
                    dataValue = new DateTimeValue(dateTime);
                    break;

                case TimeSpan timeSpan:
                    dataValue = new TimeSpanValue(timeSpan);
                    break;

                case bool boolValue:
                    dataValue = new BooleanValue(boolValue);
                    break;

                case byte[] byteArray:
                    // Byte arrays are text only when the node's VariableType reads as Octet;
                    // otherwise they are shown as binary digits.
                    if (this.IsTemplateBS(systemId, path, callContext, activityManager))
                    {
                        // Bytes are decoded as ASCII and trailing NUL characters are trimmed, so
                        // the bytes for "AB" followed by two zero bytes give "AB".
                        dataValue = new StringValue(System.Text.Encoding.ASCII.GetString(byteArray).TrimEnd('\0'));
                    }
                    else
                    {
                        // Each byte becomes eight binary digits, so bytes 0x05 and 0xA0 give
                        // "0000010110100000".
                        var result = string.Join(string.Empty, byteArray.Select(p => ByteToBinary(p)));
                        dataValue = new StringValue(result);
                    }
                    break;

                case byte byteValue:
                    dataValue = new ByteValue(byteValue);
                    break;

                case sbyte sbyteValue:
                    dataValue = new SByteValue(sbyteValue);
                    break;

                case short shortValue:
                    dataValue = new ShortValue(shortValue);
                    break;

                case ushort ushortValue:
                    dataValue = new UShortValue(ushortValue);
                    break;

                case int intValue:
                    dataValue = new IntValue(intValue);
                    break;

                case uint uintValue:
                    // The checks run in this order and each one is a separate variable-type
                    // lookup, so a plain uint costs four lookups before it falls through to
                    // UIntValue.
                    if (this.GetVariableType(systemId, path, callContext, activityManager, VariableTypeEnum.BitEnumerated))
                    {
                        dataValue = new ULongValue(uintValue);
                    }
                    else if (this.GetVariableType(systemId, path, callContext, activityManager, VariableTypeEnum.Enumerated))
                    {
                        dataValue = new ULongValue(uintValue);
                    }
                    else if (this.GetVariableType(systemId, path, callContext, activityManager, VariableTypeEnum.Boolean))
                    {
                        // Only exactly 1 maps to true; 0, 2 and every other value map to false.
                        dataValue = new BooleanValue(uintValue == 1u);
                    }
                    else if (this.GetVariableType(systemId, path, callContext, activityManager, VariableTypeEnum.Index))
                    {
                        dataValue = new ULongValue(uintValue);
                    }
                    else
                    {
                        dataValue = new UIntValue(uintValue);
                    }
                    break;

                case ulong ulongValue:
                    // IsTemplateLarge is checked first, and the Size read in IsTemplateShort
                    // happens only when the template is not large.
                    if (_daSupport.IsTemplateLarge(systemId, path, callContext, activityManager))
                    {
                        dataValue = new ULongValue(ulongValue);
                    }
                    else if (this.IsTemplateShort(systemId, path, callContext, activityManager))
                    {
                        // The cast drops the high bits in an unchecked context, so 70000 becomes
                        // 4464.
                        dataValue = new UShortValue((ushort)ulongValue);
                    }
                    else
                    {
                        // Values above uint.MaxValue lose their high bits in an unchecked context,
                        // so 0x100000005 becomes 5.
                        dataValue = new UIntValue((uint)ulongValue);
                    }
                    break;

                case long longValue:
                    if (_daSupport.IsTemplateLarge(systemId, path, callContext, activityManager))
                    {
                        dataValue = new LongValue(longValue);
                    }
                    else
                    {
                        // The narrowing cast drops the high bits in an unchecked context, so
                        // 4294967297 becomes 1.
                        dataValue = new IntValue((int)longValue);
                    }
                    break;

                case double doubleValue:
                    dataValue = new DoubleValue(doubleValue);
                    break;

                case float floatValue:
                    dataValue = new FloatValue(floatValue);
                    break;

                case null:
                    dataValue = new NullValue();
                    break;

                default:
                    // Any other type is sent as its ToString text.
                    dataValue = new StringValue(description.ToString());
                    break;
            }

            return dataValue;

            string ByteToBinary(byte value)
            {
                return Convert.ToString(value, 2).PadLeft(8, '0');
            }
        }

        /// <summary>
        /// Returns true only when the helper finds a variable type for the path and it equals the
        /// requested one; a failed lookup gives false. Both enums are compared through their int
        /// values.
        /// </summary>
        private bool GetVariableType(SystemId systemId, string browsePath, CallContext callContext, IActivityManager activityManager, VariableTypeEnum type)
        {
            Velledex.CCS.Common.Data.VariableTypeEnum variableType;
            bool retVal = false;

            if (_daSupport.GetVariableType(systemId, browsePath, callContext, activityManager, out variableType))
            {
                if ((int)variableType == (int)type)
                {
                    retVal = true;
                }
            }

            return retVal;
        }

        /// <summary>
        /// IsTemplateShort returns true if the Size attribute of the template is at most 2
        /// </summary>
        /// <param name="systemId"></param>
        /// <param name="browsePath"></param>
        /// <param name="callContext"></param>
        /// <param name="activityManager"></param>
        /// <returns></returns>
        private bool IsTemplateShort(SystemId systemId, string browsePath, CallContext callContext, IActivityManager activityManager)
        {
            bool retVal = false;

            // Reads only the Size attribute of the node at browsePath, relative to the activity
            // manager's root node.
            ReadSpecifier readSpecifier = new ReadSpecifier(activityManager.RootNodeId, browsePath, new List<string> { "Size" }, callContext, systemId);

            // The callback does nothing; the result is taken from EndRead, which is called
            // straight after BeginRead.
            var readAsyncResult = activityManager.BeginRead(readSpecifier, asyncResult => { }, null);

            var readResult = activityManager.EndRead(readAsyncResult);

            // The method answers false unless the overall read, the presence of a result and the
            // first attribute's own status all succeed.
            if (readResult.Status.IsSuccessful &&
                readResult.AttributeReadResults.Any() &&
                readResult.AttributeReadResults.First().Status.IsSuccessful)
            {
                AttributeReadResult attributeReadResult = readResult.AttributeReadResults.First();

                try
                {
                    // Unboxing to uint throws when the value is another type or null; such a case
                    // is traced and leaves the answer false. A size of 1 or 2 gives true, and 3 or
                    // more gives false.
                    if ((uint)attributeReadResult.AttributeValue <= 2) //OCTET STRING is 3
                    {
                        retVal = true;
                    }
                }
                catch (Exception ex)
                {
                    _trace.TraceEvent(TraceEventTypes.Information, "UIP Hosting - IsTemplateShort", "Issue in IsTemplateShort" + ex.Message);
                }
            }

            return retVal;
        }

        /// <summary>
        /// IsTemplateBS returns true if the variable type of the template is Octet
        /// </summary>
        /// <param name="systemId"></param>
        /// <param name="browsePath"></param>
        /// <param name="callContext"></param>
        /// <param name="activityManager"></param>
        /// <returns></returns>
        private bool IsTemplateBS(SystemId systemId, string browsePath, CallContext callContext, IActivityManager activityManager)
        {
            bool retVal = false;

            // Reads only the VariableType attribute, with the same synchronous BeginRead and
            // EndRead pattern as IsTemplateShort.
            ReadSpecifier readSpecifier = new ReadSpecifier(activityManager.RootNodeId, browsePath, new List<string> { "VariableType" }, callContext, systemId);

            var readAsyncResult = activityManager.BeginRead(readSpecifier, asyncResult => { }, null);

            var readResult = activityManager.EndRead(readAsyncResult);

            if (readResult.Status.IsSuccessful &&
                readResult.AttributeReadResults.Any() &&
                readResult.AttributeReadResults.First().Status.IsSuccessful)
            {
                AttributeReadResult attributeReadResult = readResult.AttributeReadResults.First();

                // The attribute is compared by its text form, so whatever type it holds must print
                // exactly as "Octet" to count.
                if (attributeReadResult.AttributeValue.ToString() == "Octet")
                {
                    retVal = true;
                }
            }
            
            return retVal;
        }
    }
}
