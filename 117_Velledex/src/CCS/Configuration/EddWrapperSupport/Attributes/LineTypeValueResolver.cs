/*
 * Maps the EDD wrapper's LineType values onto the configuration's LineTypeEnum for the DDLLineType
 * attribute. AttributeNames is fixed in the constructor and tells callers which attribute this
 * resolver serves. ResolveAttributeValue unboxes the raw value and translates it through a static
 * one-to-one table. Any LineType missing from the table makes the call throw KeyNotFoundException.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Attributes;
using Velledex.CCS.Configuration.Interfaces.Specifiers;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Attributes
{
    public class LineTypeValueResolver : IAttributeValueResolver
    {
        private IEnumerable<AttributeNameEnum> attributeNames;

        public IEnumerable<AttributeNameEnum> AttributeNames
        {
            get
            {
                return attributeNames;
            }

            private set
            {
                attributeNames = value;
            }
        }

        /// <summary>
        /// This shared, read-only lookup has one target for each wrapper line type. A new wrapper
        /// line type must be added here, or resolving it will throw.
        /// </summary>
        private static readonly Dictionary<LineType, LineTypeEnum>
            LineTypes = new Dictionary<LineType, LineTypeEnum>
            {
                {LineType.WrapperEddBlock, LineTypeEnum.Block},
                {LineType.WrapperEddDataItem, LineTypeEnum.DataItem},
                {LineType.WrapperEddLine, LineTypeEnum.Line},
                {LineType.WrapperEddList, LineTypeEnum.List},
                {LineType.WrapperEddMenu, LineTypeEnum.Menu},
                {LineType.WrapperEddVariableChart, LineTypeEnum.VariableChart},
                {LineType.WrapperEddCollection, LineTypeEnum.Collection},
                {LineType.WrapperEddMethod, LineTypeEnum.Method},
                {LineType.WrapperEddRefresh, LineTypeEnum.Refresh},
                {LineType.WrapperEddUnit, LineTypeEnum.Unit},
                {LineType.WrapperEddWao, LineTypeEnum.Wao},
                {LineType.WrapperEddItemArray, LineTypeEnum.ItemArray},
                {LineType.WrapperEddVariableGrid, LineTypeEnum.VariableGrid},
                {LineType.WrapperEddWaveform, LineTypeEnum.Waveform},
                {LineType.WrapperEddImage, LineTypeEnum.Image}
            };

        public LineTypeValueResolver()
        {
            AttributeNames = new List<AttributeNameEnum>
            {
                AttributeNameEnum.DDLLineType
            };
        }

        public object ResolveAttributeValue(object eddWrapperAttributeValue)
        {
            // This is an unboxing cast, so a null argument or an object boxed as an unrelated type
            // throws before the lookup runs.
            var tmpEddWrapperAttributeValue = (LineType)eddWrapperAttributeValue;
            if (!LineTypes.TryGetValue(tmpEddWrapperAttributeValue, out LineTypeEnum returnValue))
            {
                // The message carries the unmatched wrapper value, so the missing table entry can
                // be identified.
                throw new KeyNotFoundException($"LineType {tmpEddWrapperAttributeValue} not found");
            }

            return returnValue;
        }
    }
}
