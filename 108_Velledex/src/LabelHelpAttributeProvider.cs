/*
 * Sets up the ConfigurationAttributeProvider base to handle the "Validity", "Label" and "Help"
 * attributes by registering each name with its AttributeNameEnum value in both directions.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Fdi.Attributes;
using Velledex.CCS.InformationModel.Framework.Core;

/// <summary>
/// Class that provides Validity, Label and Help attributes
/// </summary>
public class LabelHelpAttributeProvider : ConfigurationAttributeProvider
{
    /// <summary>
    /// Constructor with parameters.
    /// </summary>
    /// <param name="publishHandlerFactory"><see cref="IPublishHandlerFactory"/></param>
    /// <param name="logger"><see cref="ILogger"/></param>
    public LabelHelpAttributeProvider(IPublishHandlerFactory publishHandlerFactory, ILogger logger) : base(publishHandlerFactory, logger)
    {
        // Registers the three attribute names this provider accepts and the enum value each one
        // maps to.
        StringToEnumAttributeMapping.Add("Validity", AttributeNameEnum.Validity);
        StringToEnumAttributeMapping.Add("Label", AttributeNameEnum.Label);
        StringToEnumAttributeMapping.Add("Help", AttributeNameEnum.Help);

        // Mirrors the three pairs above, so converting a name to its enum value and back gives the
        // same string.
        EnumToStringAttributeMapping.Add(AttributeNameEnum.Validity, "Validity");
        EnumToStringAttributeMapping.Add(AttributeNameEnum.Label, "Label");
        EnumToStringAttributeMapping.Add(AttributeNameEnum.Help, "Help");
    }
}
