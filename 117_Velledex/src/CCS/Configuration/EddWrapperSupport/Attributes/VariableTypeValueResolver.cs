/*
 * Maps the interop wrapper's ParamType values to the configuration's VariableTypeEnum through one
 * static table, and maps them back. ResolveAttributeValue is the forward direction, used through
 * IAttributeValueResolver for the VariableType attribute listed in AttributeNames.
 * ResolveVariableTypeEnum answers the reverse question by scanning the same table, so adding a
 * pair to the table serves both directions.
 */
using System;
using System.Collections.Generic;

using Velledex.CCS.Common.Data;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Attributes;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Attributes
{
    using EddWrapper = Velledex.CCS.Configuration.EddWrapper.Interop;

    /// <summary>
    /// Resolver that handles the VariableType attribute through the shared table of
    /// wrapper-to-setting pairs.
    /// </summary>
    public class VariableTypeValueResolver : IAttributeValueResolver
    {
        //               Edd Wrapper    ->  My EDD setting
        private static readonly Dictionary<EddWrapper.ParamType, VariableTypeEnum> VariableTypes =
            new Dictionary<EddWrapper.ParamType, VariableTypeEnum> {
                { EddWrapper.ParamType.BOOLEAN, VariableTypeEnum.Boolean },
                { EddWrapper.ParamType.FLOAT, VariableTypeEnum.Float },
                { EddWrapper.ParamType.DOUBLE, VariableTypeEnum.Double },
                { EddWrapper.ParamType.ENUM, VariableTypeEnum.Enumerated },
                { EddWrapper.ParamType.INTEGER, VariableTypeEnum.Integer },
                { EddWrapper.ParamType.UNSIGNED_INTEGER, VariableTypeEnum.UnsignedInteger },
                { EddWrapper.ParamType.ASCII, VariableTypeEnum.Ascii },
                { EddWrapper.ParamType.BITSTRING, VariableTypeEnum.BitString },
                { EddWrapper.ParamType.CUSTOM_INTEGER, VariableTypeEnum.CustomInteger },
                { EddWrapper.ParamType.CUSTOM_UNSIGNED_INTEGER, VariableTypeEnum.CustomUnsigned },
                { EddWrapper.ParamType.PASSWORD, VariableTypeEnum.Password },
                { EddWrapper.ParamType.PACKED_ASCII, VariableTypeEnum.PackedAscii },
                { EddWrapper.ParamType.FLOAT_AS_SINGLE, VariableTypeEnum.F_Single },
                { EddWrapper.ParamType.ATTR_CONST_STRING, VariableTypeEnum.ConstantInteger },
                { EddWrapper.ParamType.DATA, VariableTypeEnum.Data },
                { EddWrapper.ParamType.NO_VALUE_TYPE, VariableTypeEnum.Undefined },
                { EddWrapper.ParamType.MAX_TYPE, VariableTypeEnum.Max_type },
                { EddWrapper.ParamType.LAST_TYPE, VariableTypeEnum.Last_type },
                { EddWrapper.ParamType.OBJECT, VariableTypeEnum.Object },
                { EddWrapper.ParamType.vtBitEnumerated, VariableTypeEnum.BitEnumerated },
                { EddWrapper.ParamType.vtIndex, VariableTypeEnum.Index },
                { EddWrapper.ParamType.vtHartDateFormat, VariableTypeEnum.Date },
                { EddWrapper.ParamType.vtTime, VariableTypeEnum.Time },
                { EddWrapper.ParamType.vtDateAndTime, VariableTypeEnum.DateTime },
                { EddWrapper.ParamType.vtDuration, VariableTypeEnum.Duration },
                { EddWrapper.ParamType.vtEUC, VariableTypeEnum.Euc },
                { EddWrapper.ParamType.vtOctetString, VariableTypeEnum.Octet },
                { EddWrapper.ParamType.vtVisibleString, VariableTypeEnum.Visible },
                { EddWrapper.ParamType.vtTimeValue, VariableTypeEnum.TimeValue },
            };

        /// <summary>
        /// Lists the attributes this resolver handles; the constructor sets it to VariableType
        /// alone.
        /// </summary>
        public IEnumerable<AttributeNameEnum> AttributeNames { get; private set; }


        public VariableTypeValueResolver()
        {
            AttributeNames = new List<AttributeNameEnum>
            {
                AttributeNameEnum.VariableType
            };
        }

        /// <summary>
        /// Returns the VariableTypeEnum paired with the given ParamType, boxed as object.
        /// </summary>
        public object ResolveAttributeValue(object eddWrapperAttributeValue)
        {
            VariableTypeEnum result;

            // The argument must unbox to ParamType, so a null or a boxed value of another type
            // fails at this cast before the lookup; a ParamType missing from the table reaches the
            // throw below.
            if (!VariableTypes.TryGetValue((EddWrapper.ParamType)eddWrapperAttributeValue, out result))
            {
                // Convert.ToString keeps the message readable with the enum's name or number
                // rather than failing on formatting.
                throw new KeyNotFoundException($"Type {Convert.ToString(eddWrapperAttributeValue)} not found when locating the attribute value resolver.");
            }

            return result;
        }

        /// <summary>
        /// Reverse lookup by linear scan over the table, so its cost grows with the table's size.
        /// </summary>
        public EddWrapper.ParamType ResolveVariableTypeEnum(VariableTypeEnum eddServiceType)
        {
            // Fallback result: when no entry carries the requested VariableTypeEnum, the caller
            // gets the enum's zero value and no error is raised.
            var type = default(EddWrapper.ParamType);

            foreach (var vType in VariableTypes)
            {
                // The first entry whose value matches wins, and break ends the scan there.
                if (vType.Value == eddServiceType)
                {
                    type = vType.Key;
                    break;
                }
            }

            return type;
        }
    }
}
