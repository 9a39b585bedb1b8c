/*
 * Registers four indexed-list attribute names in the two mapping tables of AttributeMapperBase.
 * The class adds no other members, so everything else it does comes from that base class.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.Configuration.Interfaces.Specifiers;

public class IndexedListAttributeProvider : AttributeMapperBase
{
    /// <summary>
    /// Both factory and logger go straight to the base class, and the constructor only fills the
    /// mappings.
    /// </summary>
    public IndexedListAttributeProvider(IPublishHandlerFactory fdiAttributePublishHandlerFactory,
        ILogger logger)
        : base(fdiAttributePublishHandlerFactory, logger)
    {
        // Each name maps to the enum member of the same name, for example "MinMaxValues" to
        // AttributeNameEnum.MinMaxValues.
        StringToEnumAttributeMapping.Add(nameof(AttributeNameEnum.IndexedReferenceArrayDescriptionSet), 
            AttributeNameEnum.IndexedReferenceArrayDescriptionSet);
        StringToEnumAttributeMapping.Add(nameof(AttributeNameEnum.IndexedItemType),
            AttributeNameEnum.IndexedItemType);
        StringToEnumAttributeMapping.Add(nameof(AttributeNameEnum.MinMaxValues),
            AttributeNameEnum.MinMaxValues);
        StringToEnumAttributeMapping.Add(nameof(AttributeNameEnum.UnscaledMinMaxValues),
            AttributeNameEnum.UnscaledMinMaxValues);

        // The reverse table mirrors the first one, so lookups in both directions agree for all
        // four names.
        EnumToStringAttributeMapping.Add(AttributeNameEnum.IndexedReferenceArrayDescriptionSet, 
            nameof(AttributeNameEnum.IndexedReferenceArrayDescriptionSet));
        EnumToStringAttributeMapping.Add(AttributeNameEnum.IndexedItemType, 
            nameof(AttributeNameEnum.IndexedItemType));
        EnumToStringAttributeMapping.Add(AttributeNameEnum.MinMaxValues, 
            nameof(AttributeNameEnum.MinMaxValues));
        EnumToStringAttributeMapping.Add(AttributeNameEnum.UnscaledMinMaxValues, 
            nameof(AttributeNameEnum.UnscaledMinMaxValues));
    }
}
