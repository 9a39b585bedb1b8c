/*
 * Maps a wrapper variable type code, given as an object, to the input request value type used for
 * a user prompt. Only the date, list, string and three time kinds are supported, and every other
 * code throws.
 */
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using System;
using System.Collections.Generic;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Common.BuiltinSupport
{
    public class WrapperBuiltinVariableTypeResolver
    {
        public InputRequestValueType Resolve(object wrapperBuiltinType)
        {
            InputRequestValueType result;
            
            // Convert.ToUInt32 turns null into 0 and throws OverflowException for negative values
            // before any case is checked.
            var wrapperBuiltinVariableType =
                (WrapperVariableType) Convert.ToUInt32(wrapperBuiltinType);
            switch (wrapperBuiltinVariableType)
            {
                case WrapperVariableType.WrapperBuiltinVariableIsDate:
                    result = InputRequestValueType.DateType;
                    break;
                case WrapperVariableType.WrapperBuiltinVariableIsList:
                    result = InputRequestValueType.EnumeratorListType;
                    break;
                case WrapperVariableType.WrapperBuiltinVariableIsString:
                    result = InputRequestValueType.StringType;
                    break;
                case WrapperVariableType.WrapperBuiltinVariableIsBitString:
                case WrapperVariableType.WrapperBuiltinVariableIsDouble:
                case WrapperVariableType.WrapperBuiltinVariableIsInteger:
                case WrapperVariableType.WrapperBuiltinVariableIsPercent:
                case WrapperVariableType.WrapperBuiltinVariableIsUnsigned:
                    // Numeric and bit-string kinds are listed explicitly but fail the same way as
                    // unknown codes, with a KeyNotFoundException naming the enum value.
                    throw new KeyNotFoundException(
                        $"WrapperBuiltinEnumerations {wrapperBuiltinVariableType} not found");
                // Time, time value and date-time all collapse to TimeType, so a date-time code
                // resolves to TimeType, not DateType.
                case WrapperVariableType.WrapperBuiltinVariableIsTime:
                case WrapperVariableType.WrapperBuiltinVariableIsTimeValue:
                case WrapperVariableType.WrapperBuiltinVariableIsDateTime:
                    result = InputRequestValueType.TimeType;
                    break;
                default:
                    throw new KeyNotFoundException(
                        $"WrapperBuiltinEnumerations {wrapperBuiltinVariableType} not found");

            }
            return result;
        }
    }
}
