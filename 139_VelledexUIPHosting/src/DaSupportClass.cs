/*
 * Reads node attributes through an activity manager and translates data types for the UIP host.
 * GetVariableType and IsTemplateLarge each build a ReadSpecifier from the manager's root node, the
 * caller's browse path and a single attribute name. Each then pairs BeginRead with EndRead and
 * looks only at the first attribute result, returning false if any status along the way fails.
 * CcsDatTypeToFdiDataType maps the VariableTypeEnum that GetVariableType yields onto a UIP
 * data-type code wrapped in an FDI DataValue. The only state held is the trace, which records
 * conversion failures.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;
using Fdi;
using Fdi.DataTypes;
using Fdi.Frame;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Velledex.UIPHosting
{
    /// <summary>
    /// Holds no per-call state besides the trace; the activity manager, call context and node are
    /// passed in on every call.
    /// </summary>
    public class DaSupportClass
    {
        #region Local variables

        /// <summary>
        /// Receives conversion errors from IsTemplateLarge; it is set once in the constructor and
        /// not checked for null.
        /// </summary>
        private readonly ITrace _trace;

        #endregion
        public DaSupportClass(ITrace trace)
        {
            this._trace = trace;
        }

        /// <summary>
        /// Method to get the Data type for the given node id.
        /// </summary>
        /// <param name="id">SystemId in string.</param>
        /// <param name="browsePathWithNoRoot">Node browse path.</param>
        /// <param name="callContext">Call context.</param>
        /// <param name="activityManager">Activity Manager.</param>
        /// <param name="variableTypeEnum">variable type enum to be returned as out param.</param>
        /// <returns>true if succesfully read the data type, false otherwise.</returns>
        public bool GetVariableType(SystemId id, string browsePathWithNoRoot, CallContext callContext, IActivityManager activityManager, out VariableTypeEnum variableTypeEnum)
        {
            // Stays false unless every check below passes, so callers must test the return value
            // before trusting the out parameter.
            var result = false;

            // Default to unknown
            variableTypeEnum = VariableTypeEnum.Undefined;

            // Only the DataType attribute is requested, so at most one attribute result is
            // expected; the browse path is resolved relative to the manager's root node.
            ReadSpecifier readSpecifier = new ReadSpecifier(
                activityManager.RootNodeId,
                browsePathWithNoRoot,
                new List<string> { "DataType" },
                callContext,
                id);

                                    
            // The activity manager requires a callback; it does nothing, since the result is collected straight away.
            var asyncResult = activityManager.BeginRead(readSpecifier, ar => { }, null);
            var readResult = activityManager.EndRead(asyncResult);

            // Both the overall read status and the per-attribute status must succeed; a successful
            // read with an empty result list also returns false.
            if (readResult.Status.IsSuccessful)
            {
                if (readResult.AttributeReadResults.Any())
                {                
                    AttributeReadResult attributeResult = readResult.AttributeReadResults.First();

                    if (attributeResult.Status.IsSuccessful)
                    {
                        // The value must already be a VariableTypeEnum; a boxed number or string
                        // is not converted and leaves the out value Undefined with a false return.
                        if ((attributeResult.AttributeValue is VariableTypeEnum))
                        {
                            variableTypeEnum = (VariableTypeEnum)attributeResult.AttributeValue;
                            result = true;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Checks if the template size is at least 5
        /// </summary>
        /// <param name="id">SystemId in string.</param>
        /// <param name="browsePathWithNoRoot">Node browse path.</param>
        /// <param name="callContext">Call context.</param>
        /// <param name="activityManager">Activity Manager.</param>
        /// <returns>true if template size is at least 5, false otherwise.</returns>
        public bool IsTemplateLarge(SystemId id, string browsePathWithNoRoot, CallContext callContext, IActivityManager activityManager)
        {
            var result = false;               
            // Same read pattern as GetVariableType, but for the Size attribute.
            ReadSpecifier readSpecifier = new ReadSpecifier(
                activityManager.RootNodeId,
                browsePathWithNoRoot,
                new List<string> { "Size" }, callContext,
                id);

            // Read the Template Size value
            var asyncResult = activityManager.BeginRead(readSpecifier, ar => { }, null);
            var readResult = activityManager.EndRead(asyncResult);

            if (readResult.Status.IsSuccessful)
            {
                if (readResult.AttributeReadResults.Any())
                {
                    AttributeReadResult attributeResult = readResult.AttributeReadResults.First();

                    if (attributeResult.Status.IsSuccessful)
                    {
                        // Convert.ToUInt32 accepts any convertible value: 5 or "7" give true and 4
                        // gives false. A negative number or a non-numeric string throws, is traced
                        // below, and leaves the result false instead of propagating.
                        try
                        {
                            if (Convert.ToUInt32(attributeResult.AttributeValue) >= 5)
                            {
                                result = true;
                            }
                        }
                        catch (Exception exInner)
                        {
                            // Failure is only logged, so the caller gets the same false as for a
                            // small template and cannot tell the two cases apart.
                            _trace.TraceEvent(TraceEventTypes.Error, "UIP Hosting - IsTemplateLarge", "Issue in IsTemplateLarge operation" + exInner.Message);
                        }
                    }
                }                                
            }
            return result;
        }

        /// <summary>
        /// Convert from CCS types to FDI's types
        /// </summary>
        /// <param name="ccsDataType">Data type sent by the DA server</param>
        /// <returns>Equivalent FDI type</returns>
        public DataValue CcsDatTypeToFdiDataType(VariableTypeEnum ccsDataType)
        {
            // Temp value to host the conversion
            UIPDataTypeEnum result;

            // Most members map to the UIP member of the same name; DateTime, Octet and Visible map
            // to differently named members, and Decimal shares Double's code.
            switch (ccsDataType)
            {
                case VariableTypeEnum.Integer:
                    result = UIPDataTypeEnum.Integer;
                    break;
                case VariableTypeEnum.UnsignedInteger:
                    result = UIPDataTypeEnum.Unsigned;
                    break;
                case VariableTypeEnum.Float:
                    result = UIPDataTypeEnum.Float;
                    break;
                case VariableTypeEnum.Double:
                    result = UIPDataTypeEnum.Double;
                    break;
                case VariableTypeEnum.Enumerated:
                    result = UIPDataTypeEnum.Enumerated;
                    break;
                case VariableTypeEnum.BitEnumerated:
                    result = UIPDataTypeEnum.BitEnumerated;
                    break;
                case VariableTypeEnum.Index:
                    result = UIPDataTypeEnum.Index;
                    break;
                case VariableTypeEnum.Ascii:
                    result = UIPDataTypeEnum.Ascii;
                    break;
                case VariableTypeEnum.PackedAscii:
                    result = UIPDataTypeEnum.PackedAscii;
                    break;
                case VariableTypeEnum.BitString:
                    result = UIPDataTypeEnum.BitString;
                    break;
                case VariableTypeEnum.Date:
                    result = UIPDataTypeEnum.Date;
                    break;
                case VariableTypeEnum.Time:
                    result = UIPDataTypeEnum.Time;
                    break;
                case VariableTypeEnum.TimeValue:
                    result = UIPDataTypeEnum.TimeValue;
                    break;
                case VariableTypeEnum.DateTime:
                    result = UIPDataTypeEnum.DateAndTime;
                    break;
                case VariableTypeEnum.Duration:
                    result = UIPDataTypeEnum.Duration;
                    break;
                case VariableTypeEnum.Euc:
                    result = UIPDataTypeEnum.Euc;
                    break;
                case VariableTypeEnum.Octet:
                    result = UIPDataTypeEnum.OctetString;
                    break;
                case VariableTypeEnum.Visible:
                    result = UIPDataTypeEnum.VisibleString;
                    break;
                case VariableTypeEnum.Decimal:
                    result = UIPDataTypeEnum.Double;
                    break;
                case VariableTypeEnum.Boolean:
                    result = UIPDataTypeEnum.Boolean;
                    break;
                // Undefined returns a zero UIntValue directly, while any member not listed falls
                // to default and returns a NullValue, so callers can tell the two cases apart by
                // the returned value's type.
                case VariableTypeEnum.Undefined:
                    return new UIntValue(0);
                default:
                    return new NullValue();
            }

            // The chosen UIP member's hash code is cast to uint and wrapped; for an Int32-backed
            // enum the hash code equals its numeric value, so the caller receives the member's
            // number.
            return new UIntValue((uint)result.GetHashCode());
        }
    }

}
