/*
 * Sets up the ConfigurationAttributeProvider base to handle the "Validity" and "ItemId" attributes
 * by registering each name with its AttributeNameEnum value in both directions.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Attributes;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;

/// <summary>
/// Class that provides Validity and ItemId attributes
/// </summary>
public class ItemIdAttributeProvider : ConfigurationAttributeProvider
{
    /// <summary>
    /// Constructor with parameters.
    /// </summary>
    /// <param name="publishHandlerFactory"><see cref="IPublishHandlerFactory"/></param>
    /// <param name="logger"><see cref="ILogger"/></param>
    public ItemIdAttributeProvider(IPublishHandlerFactory publishHandlerFactory, ILogger logger) : base(publishHandlerFactory, logger)
    {
        // Registers the attribute names this provider accepts and the enum value each one maps to.
        StringToEnumAttributeMapping.Add("Validity", AttributeNameEnum.Validity);
        StringToEnumAttributeMapping.Add("ItemId", AttributeNameEnum.ItemId);

        // Mirrors the pairs above, so converting a name to its enum value and back gives the same
        // string.
        EnumToStringAttributeMapping.Add(AttributeNameEnum.Validity, "Validity");
        EnumToStringAttributeMapping.Add(AttributeNameEnum.ItemId, "ItemId");
    }
}
