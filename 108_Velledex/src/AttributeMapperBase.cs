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
        // Derived classes add to these maps after this constructor has run. Every forward pair
        // here needs a matching reverse pair below, so a name can be translated both ways.
        StringToEnumAttributeMapping.Add("VariableType", AttributeNameEnum.DesType);
        StringToEnumAttributeMapping.Add("Size", AttributeNameEnum.DataSize);
        StringToEnumAttributeMapping.Add("Label", AttributeNameEnum.Label);
        StringToEnumAttributeMapping.Add("ShortLabel", AttributeNameEnum.ShortLabel);
        StringToEnumAttributeMapping.Add("Help", AttributeNameEnum.Help);
        StringToEnumAttributeMapping.Add("Class", AttributeNameEnum.VClass);
        StringToEnumAttributeMapping.Add("ItemId", AttributeNameEnum.ItemId);
        StringToEnumAttributeMapping.Add("Units", AttributeNameEnum.Units);
        StringToEnumAttributeMapping.Add("ScalingFactor", AttributeNameEnum.Sf);
        // Height and Width map to the character height and width identifiers.
        StringToEnumAttributeMapping.Add("Height", AttributeNameEnum.CharacterHeight);
        StringToEnumAttributeMapping.Add("Width", AttributeNameEnum.CharacterWidth);
        StringToEnumAttributeMapping.Add("ValueRank", AttributeNameEnum.ValueRank);
        StringToEnumAttributeMapping.Add("ArrayDimensions", AttributeNameEnum.ArrayDimensions);
        StringToEnumAttributeMapping.Add("DataType", AttributeNameEnum.DataType);
        // "Description" maps to UnitText, not to a separate description identifier.
        StringToEnumAttributeMapping.Add("Description", AttributeNameEnum.UnitText);
        StringToEnumAttributeMapping.Add("IndexedItemName", AttributeNameEnum.IndexedItemName);
        
        // Reverse of the mapping above. Each entry must undo exactly one forward entry.
        EnumToStringAttributeMapping.Add(AttributeNameEnum.DesType, "VariableType");
        EnumToStringAttributeMapping.Add(AttributeNameEnum.DataSize, "Size");
        EnumToStringAttributeMapping.Add(AttributeNameEnum.Label, "Label");
        EnumToStringAttributeMapping.Add(AttributeNameEnum.ShortLabel, "ShortLabel");
        EnumToStringAttributeMapping.Add(AttributeNameEnum.Help, "Help");
        EnumToStringAttributeMapping.Add(AttributeNameEnum.VClass, "Class");
        EnumToStringAttributeMapping.Add(AttributeNameEnum.ItemId, "ItemId");
        EnumToStringAttributeMapping.Add(AttributeNameEnum.Units, "Units");
        EnumToStringAttributeMapping.Add(AttributeNameEnum.Sf, "ScalingFactor");
        EnumToStringAttributeMapping.Add(AttributeNameEnum.CharacterHeight, "Height");
        EnumToStringAttributeMapping.Add(AttributeNameEnum.CharacterWidth, "Width");
        EnumToStringAttributeMapping.Add(AttributeNameEnum.ValueRank, "ValueRank");
        EnumToStringAttributeMapping.Add(AttributeNameEnum.ArrayDimensions, "ArrayDimensions");
        EnumToStringAttributeMapping.Add(AttributeNameEnum.DataType, "DataType");
        // UnitText maps back to "Description", matching the forward entry.
        EnumToStringAttributeMapping.Add(AttributeNameEnum.UnitText, "Description");
        EnumToStringAttributeMapping.Add(AttributeNameEnum.IndexedItemName, "IndexedItemName");
    }
}
