/*
 * Supplies the item attribute names to the base configuration provider by filling both of its
 * mapping tables with the same five pairs. Each string matches the name of its enum member, so a
 * name can be looked up from either side. Label and Help also appear in the variable provider;
 * Uuid, Visibility and Validity appear only here.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Fdi.Attributes;
using Velledex.CCS.InformationModel.Framework.Core;

/// <summary>
/// The item attribute provider.
/// </summary>
public class ItemAttributeProvider : ConfigurationAttributeProvider
{
    #region ATTRIBUTE PROVIDER

    /// <summary>
    /// Initializes a new instance of the <see cref="ItemAttributeProvider"/> class.
    /// </summary>
    /// <param name="publishHandlerFactory">
    /// The publish handler factory.
    /// </param>
    /// <param name="logger">
    /// The logger.
    /// </param>
    public ItemAttributeProvider(IPublishHandlerFactory publishHandlerFactory, ILogger logger)
        : base(publishHandlerFactory, logger)
    {
        // String-to-enum direction; the entries below must list the same five pairs reversed to
        // keep the two tables consistent.
        this.StringToEnumAttributeMapping.Add("Label", AttributeNameEnum.Label);
        this.StringToEnumAttributeMapping.Add("Help", AttributeNameEnum.Help);
        this.StringToEnumAttributeMapping.Add("Uuid", AttributeNameEnum.Uuid);
        this.StringToEnumAttributeMapping.Add("Visibility", AttributeNameEnum.Visibility);
        this.StringToEnumAttributeMapping.Add("Validity", AttributeNameEnum.Validity);

        // Enum-to-string direction, mirroring the five entries above one for one.
        this.EnumToStringAttributeMapping.Add(AttributeNameEnum.Label, "Label");
        this.EnumToStringAttributeMapping.Add(AttributeNameEnum.Help, "Help");
        this.EnumToStringAttributeMapping.Add(AttributeNameEnum.Uuid, "Uuid");
        this.EnumToStringAttributeMapping.Add(AttributeNameEnum.Visibility, "Visibility");
        this.EnumToStringAttributeMapping.Add(AttributeNameEnum.Validity, "Validity");
    }
    #endregion ATTRIBUTE PROVIDER
}
