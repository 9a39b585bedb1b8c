/*
 * Supplies the variable attribute names to the base configuration provider by filling its
 * string-to-enum and enum-to-string tables with the same seven pairs. Each string equals the name
 * of its enum member. Label and Help are shared with the item provider. ValueRank,
 * ArrayDimensions, DataType, Description and Handling are registered only here.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Fdi.Attributes;
using Velledex.CCS.InformationModel.Framework.Core;

/// <summary>
/// The variable attribute provider.
/// </summary>
public class VariableAttributeProvider : ConfigurationAttributeProvider
{
    #region ATTRIBUTE PROVIDER

    /// <summary>
    /// Initializes a new instance of the <see cref="VariableAttributeProvider"/> class.
    /// </summary>
    /// <param name="publishHandlerFactory">
    /// The publish handler factory.
    /// </param>
    /// <param name="logger">
    /// The logger.
    /// </param>
    public VariableAttributeProvider(IPublishHandlerFactory publishHandlerFactory, ILogger logger)
        : base(publishHandlerFactory, logger)
    {
        // Seven string-to-enum entries; any name added here needs the matching reverse entry
        // below.
        this.StringToEnumAttributeMapping.Add("ValueRank", AttributeNameEnum.ValueRank);
        this.StringToEnumAttributeMapping.Add("ArrayDimensions", AttributeNameEnum.ArrayDimensions);
        this.StringToEnumAttributeMapping.Add("DataType", AttributeNameEnum.DataType);
        this.StringToEnumAttributeMapping.Add("Label", AttributeNameEnum.Label);
        this.StringToEnumAttributeMapping.Add("Description", AttributeNameEnum.Description);
        this.StringToEnumAttributeMapping.Add("Help", AttributeNameEnum.Help);
        this.StringToEnumAttributeMapping.Add("Handling", AttributeNameEnum.Handling);

        // Enum-to-string entries mirroring the seven above, in the same order.
        this.EnumToStringAttributeMapping.Add(AttributeNameEnum.ValueRank, "ValueRank");
        this.EnumToStringAttributeMapping.Add(AttributeNameEnum.ArrayDimensions, "ArrayDimensions");
        this.EnumToStringAttributeMapping.Add(AttributeNameEnum.DataType, "DataType");
        this.EnumToStringAttributeMapping.Add(AttributeNameEnum.Label, "Label");
        this.EnumToStringAttributeMapping.Add(AttributeNameEnum.Description, "Description");
        this.EnumToStringAttributeMapping.Add(AttributeNameEnum.Help, "Help");
        this.EnumToStringAttributeMapping.Add(AttributeNameEnum.Handling, "Handling");
    }

    #endregion ATTRIBUTE PROVIDER
}
