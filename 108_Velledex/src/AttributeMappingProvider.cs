/*
 * Registers four attribute names, Label, Help, Validity and ItemId, in both the name-to-enum and
 * the enum-to-name maps inherited from the base class, so a name looked up one way comes back
 * unchanged the other way.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Fdi.Attributes;
using Velledex.CCS.InformationModel.Framework.Core;

public class AttributeMappingProvider : ConfigurationAttributeProvider
{
    public AttributeMappingProvider(IPublishHandlerFactory publishCallbackService, ILogger logger): base(publishCallbackService, logger)
    {
        StringToEnumAttributeMapping.Add("Label", AttributeNameEnum.Label);
        StringToEnumAttributeMapping.Add("Help", AttributeNameEnum.Help);
        StringToEnumAttributeMapping.Add("Validity", AttributeNameEnum.Validity);
        StringToEnumAttributeMapping.Add("ItemId", AttributeNameEnum.ItemId);

        // Each enum entry must mirror a string entry above; adding a name to only one map breaks
        // the round trip.
        EnumToStringAttributeMapping.Add(AttributeNameEnum.Label, "Label");
        EnumToStringAttributeMapping.Add(AttributeNameEnum.Help, "Help");
        EnumToStringAttributeMapping.Add(AttributeNameEnum.Validity, "Validity");
        EnumToStringAttributeMapping.Add(AttributeNameEnum.ItemId, "ItemId");
    }
}
