/*
 * Extends ConfigurationAttributeProvider by adding five attribute names, Label, Help, Class,
 * Validity and Visibility, to both inherited name mappings during construction. Each name is
 * linked to the AttributeNameEnum member with the same spelling, in both directions.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Fdi.Attributes;
using Velledex.CCS.InformationModel.Framework.Core;

/// <summary>
/// This is the attribute provider for config status with the mapping of the
/// Label, Help, Class, Validity and Visibility attributes
/// </summary>
public class MappedConfigurationAttributeProvider : ConfigurationAttributeProvider
{
    public MappedConfigurationAttributeProvider(IPublishHandlerFactory publishHandlerFactory, ILogger logging)
        : base(publishHandlerFactory, logging)
    {
        // A string key here must match the string added for the same enum member below. Otherwise,
        // mapping Label to its enum and back would give a different name.
        StringToEnumAttributeMapping.Add("Label", AttributeNameEnum.Label);
        StringToEnumAttributeMapping.Add("Help", AttributeNameEnum.Help);
        StringToEnumAttributeMapping.Add("Class", AttributeNameEnum.Class);
        StringToEnumAttributeMapping.Add("Validity", AttributeNameEnum.Validity);
        StringToEnumAttributeMapping.Add("Visibility", AttributeNameEnum.Visibility);
        // This reverse direction turns an AttributeNameEnum member back into the string name used
        // above.
        EnumToStringAttributeMapping.Add(AttributeNameEnum.Label, "Label");
        EnumToStringAttributeMapping.Add(AttributeNameEnum.Help, "Help");
        EnumToStringAttributeMapping.Add(AttributeNameEnum.Class, "Class");
        EnumToStringAttributeMapping.Add(AttributeNameEnum.Validity, "Validity");
        EnumToStringAttributeMapping.Add(AttributeNameEnum.Visibility, "Visibility");
    }
}
