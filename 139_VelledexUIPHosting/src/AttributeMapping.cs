/*
 * Turns a device-access AttributeType, plus an optional monitored-item kind, into the attribute
 * name string a UIP reads, using a fixed lookup table with one override for image values.
 */
using System.Collections.Generic;
using Fdi.DeviceAccess;

namespace Velledex.UIPHosting
{
    public static class AttributeMapping
    {
        /// <summary>
        /// Names match the enum member names, but for the kinds a UIP reads the value under (LocalValue,
        /// INPUT, TEXT, READ_ONLY), which read Value; add an entry here whenever a new AttributeType must
        /// be resolvable.
        /// </summary>
        static readonly IDictionary<AttributeType, string> Mapping = new Dictionary<Fdi.DeviceAccess.AttributeType, string>
        {
            {AttributeType.None, "None"},
            {AttributeType.Name, "Name"},
            {AttributeType.Label, "Label"},
            {AttributeType.Value, "Value"},
            {AttributeType.LocalValue, "Value"},
            {AttributeType.INPUT, "Value"},
            {AttributeType.TEXT, "Value"},
            {AttributeType.READ_ONLY, "Value"},
            {AttributeType.Handling, "Handling"},
            {AttributeType.Help, "Help"},
            {AttributeType.VariableType, "VariableType"},
            {AttributeType.ScalingFactor, "ScalingFactor"},
            {AttributeType.ListOfRanges, "ListOfRanges"},
            {AttributeType.Units, "Units"},
            {AttributeType.EnumeratedItemSet, "EnumeratedItemSet"},
            {AttributeType.EnumeratedItemValue, "EnumeratedItemValue"},
            {AttributeType.BitEnumeratedItemSet, "BitEnumeratedItemSet"},
            {AttributeType.ValueRank, "ValueRank"},
            {AttributeType.ArrayDimensions, "ArrayDimensions"},
        };

        /// <summary>
        /// Looks the name up in the table first, then overrides it only for AttributeType.Value on
        /// an Image item, so Value with Image yields "ImageData" while LocalValue, INPUT, TEXT or
        /// READ_ONLY with Image still yield "Value".
        /// </summary>
        public static string GetAttribute (AttributeType attributeType, MonitoredItemTypeEnum monitoredItemType = MonitoredItemTypeEnum.Unknown)
        {
            string attributeTypeAsString;
            // The dictionary indexer throws KeyNotFoundException for any AttributeType missing
            // from the table; there is no fallback name.
            attributeTypeAsString = Mapping[attributeType];
            switch (attributeType)
            {
                // The default Unknown kind never matches this case, so callers that omit the kind
                // always get the table entry.
                case AttributeType type when type == AttributeType.Value && monitoredItemType == MonitoredItemTypeEnum.Image:
                    attributeTypeAsString = "ImageData";
                    break;
            }
            return attributeTypeAsString;
        }
    }
}
