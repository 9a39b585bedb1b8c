/*
 * Maps seven variable attribute names to AttributeNameEnum members and back, filling the two
 * tables inherited from ConfigurationAttributeProvider. It derives from that class directly rather
 * than from AttributeMapperBase, so it carries only these seven pairs and none of
 * AttributeMapperBase's sixteen.
 */
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Attributes;
using Velledex.CCS.InformationModel.Framework.Core;

/// <summary>
/// Business logic for handling the label, help, limit, unit and scaling attributes of a variable
/// </summary>
public class VariableRangeAttributeProvider : ConfigurationAttributeProvider
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="publishHandlerFactory"></param>
    /// <param name="logger"></param>
    public VariableRangeAttributeProvider(IPublishHandlerFactory publishHandlerFactory, ILogger logger) : 
        base(publishHandlerFactory, logger)
    {
        StringToEnumAttributeMapping.Add("Label", AttributeNameEnum.Label);
        StringToEnumAttributeMapping.Add("Help", AttributeNameEnum.Help);
        StringToEnumAttributeMapping.Add("MaxValue", AttributeNameEnum.MaxValue);
        StringToEnumAttributeMapping.Add("MinValue", AttributeNameEnum.MinValue);
        StringToEnumAttributeMapping.Add("Units", AttributeNameEnum.Units);
        // "Scaling" maps to AttributeNameEnum.Scaling, a different member from the ScalingFactor
        // used by AttributeMapperBase; MaxValue and MinValue are likewise separate from the
        // MinMaxValues of RangeAttributeProvider.
        StringToEnumAttributeMapping.Add("Scaling", AttributeNameEnum.Scaling);
        StringToEnumAttributeMapping.Add("ItemId", AttributeNameEnum.ItemId);

        // The reverse entries mirror the seven above one for one.
        EnumToStringAttributeMapping.Add(AttributeNameEnum.Label, "Label");
        EnumToStringAttributeMapping.Add(AttributeNameEnum.Help, "Help");
        EnumToStringAttributeMapping.Add(AttributeNameEnum.MaxValue, "MaxValue");
        EnumToStringAttributeMapping.Add(AttributeNameEnum.MinValue, "MinValue");
        EnumToStringAttributeMapping.Add(AttributeNameEnum.Units, "Units");
        EnumToStringAttributeMapping.Add(AttributeNameEnum.Scaling, "Scaling");
        EnumToStringAttributeMapping.Add(AttributeNameEnum.ItemId, "ItemId");
    }
}
