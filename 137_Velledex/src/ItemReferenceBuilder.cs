/*
 * Builds ItemReference objects for the entries under a container's Items keyword, the only
 * container type registered. Build gets a provider from the item's resolved type and reads the
 * entry's Index feature. It keys the entry by ItemTypeEnum.Index and that position, then reads the
 * entry's menu qualifiers. The reference carries the identifier, the item, the qualifier value and
 * the index.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Common.Interfaces.ReferenceBuilder;
using Velledex.CCS.Configuration.Constants;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Items;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Fdi.Core;

public class ItemReferenceBuilder : ReferenceBuilderBase
{
    private readonly IItemQualifierResolver _itemQualifierResolver;

    public ItemReferenceBuilder(IDdItemProviderLocator ddItemProviderLocator, IItemQualifierResolver itemQualifierResolver) : base(ddItemProviderLocator)
    {
        // Construction fails at once when no qualifier resolver is given, before any container
        // types are registered.
        if (itemQualifierResolver == null)
        {
            throw new ArgumentNullException(nameof(itemQualifierResolver));
        }

        List<ItemTypeEnum> sourceReferenceItemTypeCollection = new List<ItemTypeEnum>()
         {
            ItemTypeEnum.Items
        };

        SetContainerItemTypes(sourceReferenceItemTypeCollection);
        _itemQualifierResolver = itemQualifierResolver;
    }

    public override Reference Build(EddServiceReference eddServiceReference, ReferenceIdentifier parentReferenceIdentifier)
    {
        if (eddServiceReference == null)
        {
            throw new ArgumentNullException(nameof(eddServiceReference));
        }

        if (parentReferenceIdentifier == null)
        {
            throw new ArgumentNullException(nameof(parentReferenceIdentifier));
        }

        IDdItemProvider ddItemProvider = ddItemProviderLocator.GetDdItemProvider(eddServiceReference.EddServiceReferenceIdentifier.ResolvedItemType);
        DdItem ddItem = ddItemProvider.CreateDdItem(eddServiceReference);

        // Feature - FDIFeatureObjectIndex.
        uint itemIndex = Convert.ToUInt32(eddServiceReference.LookUpFeature(FeatureType.Index).Value);
        // A menu's item is keyed by its position under the menu's Items keyword (Menu, Items, Index, item), so its value
        // access key starts at the item itself.
        CompoundKey variableAccessKey = BuildCompoundKey(eddServiceReference, ItemTypeEnum.Index, itemIndex);

        DdItemReferenceIdentifier ddItemReferenceIdentifier = ddItemProvider.CreateDdItemReferenceIdentifier(variableAccessKey, parentReferenceIdentifier);
        // The unboxing cast needs a boxed ItemQualifierEnum or a value of its underlying integer
        // type; any other boxed type throws InvalidCastException.
        ItemQualifierEnum itemQualifier = (ItemQualifierEnum)eddServiceReference.LookUpFeature(FeatureType.MenuQualifiers).Value;

        // itemIndex appears both in the access key and as the reference's own index, so the two
        // always agree.
        return new ItemReference(ddItemReferenceIdentifier, ddItem, itemQualifier, itemIndex);
    }
}
