/*
 * Registers the sixteen attribute names a configuration-backed variable exposes and the
 * AttributeNameEnum member each one stands for, in both directions. The constructor fills the two
 * lookup tables inherited from ConfigurationAttributeProvider after the base constructor has run.
 * Subclasses such as RangeAttributeProvider add to the same tables in their own constructors, so a
 * derived provider answers for these sixteen names plus its own.
 */
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Attributes;
using Velledex.CCS.InformationModel.Framework.Core;

/// <summary>
/// Business logic for handling the attributes provided by a Variable
/// </summary>
public class AttributeMapperBase : ConfigurationAttributeProvider
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="publishHandlerFactory"></param>
    /// <param name="logger"></param>
    public AttributeMapperBase(IPublishHandlerFactory publishHandlerFactory, ILogger logger) :
        base(publishHandlerFactory, logger)
    {
        // Most keys equal the enum member name, but "Size" maps to VariableSize, so a name cannot
        // be produced from the enum by its text; every pair here needs a matching reverse entry
        // below.
        StringToEnumAttributeMapping.Add("VariableType", AttributeNameEnum.VariableType);
        StringToEnumAttributeMapping.Add("Size", AttributeNameEnum.VariableSize);
        StringToEnumAttributeMapping.Add("Label", AttributeNameEnum.Label);
        StringToEnumAttributeMapping.Add("ShortLabel", AttributeNameEnum.ShortLabel);
        StringToEnumAttributeMapping.Add("Help", AttributeNameEnum.Help);
        StringToEnumAttributeMapping.Add("Class", AttributeNameEnum.Class);
        StringToEnumAttributeMapping.Add("ItemId", AttributeNameEnum.ItemId);
        StringToEnumAttributeMapping.Add("Units", AttributeNameEnum.Units);
        StringToEnumAttributeMapping.Add("ScalingFactor", AttributeNameEnum.ScalingFactor);
        StringToEnumAttributeMapping.Add("Height", AttributeNameEnum.Height);
        StringToEnumAttributeMapping.Add("Width", AttributeNameEnum.Width);
        StringToEnumAttributeMapping.Add("ValueRank", AttributeNameEnum.ValueRank);
        StringToEnumAttributeMapping.Add("ArrayDimensions", AttributeNameEnum.ArrayDimensions);
        StringToEnumAttributeMapping.Add("DataType", AttributeNameEnum.DataType);
        StringToEnumAttributeMapping.Add("Description", AttributeNameEnum.Description);
        StringToEnumAttributeMapping.Add("IndexedItemName", AttributeNameEnum.IndexedItemName);
        
        // The reverse table is kept in step with the one above: each enum member registered there
        // maps back to the same string, so VariableSize gives back "Size" and a name survives a
        // round trip through both tables.
        EnumToStringAttributeMapping.Add(AttributeNameEnum.VariableType, "VariableType");
        EnumToStringAttributeMapping.Add(AttributeNameEnum.VariableSize, "Size");
        EnumToStringAttributeMapping.Add(AttributeNameEnum.Label, "Label");
        EnumToStringAttributeMapping.Add(AttributeNameEnum.ShortLabel, "ShortLabel");
        EnumToStringAttributeMapping.Add(AttributeNameEnum.Help, "Help");
        EnumToStringAttributeMapping.Add(AttributeNameEnum.Class, "Class");
        EnumToStringAttributeMapping.Add(AttributeNameEnum.ItemId, "ItemId");
        EnumToStringAttributeMapping.Add(AttributeNameEnum.Units, "Units");
        EnumToStringAttributeMapping.Add(AttributeNameEnum.ScalingFactor, "ScalingFactor");
        EnumToStringAttributeMapping.Add(AttributeNameEnum.Height, "Height");
        EnumToStringAttributeMapping.Add(AttributeNameEnum.Width, "Width");
        EnumToStringAttributeMapping.Add(AttributeNameEnum.ValueRank, "ValueRank");
        EnumToStringAttributeMapping.Add(AttributeNameEnum.ArrayDimensions, "ArrayDimensions");
        EnumToStringAttributeMapping.Add(AttributeNameEnum.DataType, "DataType");
        EnumToStringAttributeMapping.Add(AttributeNameEnum.Description, "Description");
        EnumToStringAttributeMapping.Add(AttributeNameEnum.IndexedItemName, "IndexedItemName");
    }
}
