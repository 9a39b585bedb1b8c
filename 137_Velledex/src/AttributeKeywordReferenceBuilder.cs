/*
 * Turns an EDD service reference into an AttributeKeywordReference that pairs a newly created DD
 * item with an identifier placed under a given parent. The constructor registers the container
 * kinds this builder serves, which callers read through ContainerItemTypes. Build checks both
 * arguments and then uses one provider, found through the locator, both to create the item and to
 * build its identifier.
 */
using System;
using System.Collections.Generic;

using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Common.Interfaces.ReferenceBuilder;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Fdi.Core;
using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;

public class AttributeKeywordReferenceBuilder : ReferenceBuilderBase
{
    /// <summary>
    /// The base constructor throws ArgumentNullException on a null locator, so the container list
    /// below is set only after a usable locator is stored.
    /// </summary>
    public AttributeKeywordReferenceBuilder(IDdItemProviderLocator ddItemProviderLocator) : base(ddItemProviderLocator)
    {
        // Some kinds also appear in other builders, such as COLLECTION, ARRAY and VAR.
        // Whichever component picks a builder by ContainerItemTypes has to settle that overlap.
        SetContainerItemTypes(new List<ItemTypeEnum>
        {
            ItemTypeEnum.Record,
            ItemTypeEnum.Collection,
            ItemTypeEnum.Chart,
            ItemTypeEnum.Graph,
            ItemTypeEnum.Axis,
            ItemTypeEnum.Image,
            ItemTypeEnum.List,
            ItemTypeEnum.File,
            ItemTypeEnum.WaveForm,
            ItemTypeEnum.ITYPE_REFRESH,
            ItemTypeEnum.Menu,
            ItemTypeEnum.Action,
            ItemTypeEnum.DdTemplate,
            ItemTypeEnum.WriteAsOne,
            ItemTypeEnum.UnitRelation,
            ItemTypeEnum.RelationDominantParameters,
            ItemTypeEnum.RelationDependentParameters,
            ItemTypeEnum.RefreshRelation,
            ItemTypeEnum.DeviceIcon,
            ItemTypeEnum.ITYPE_DOMAIN,
            ItemTypeEnum.ITYPE_ITEM_ARRAY,
            ItemTypeEnum.ITYPE_ARRAY,
            ItemTypeEnum.Variable,
            ItemTypeEnum.ITYPE_UNIT,
            ItemTypeEnum.ITYPE_RESP_CODES,
            ItemTypeEnum.EditDisplay,
            ItemTypeEnum.Grid,
            ItemTypeEnum.ITYPE_COMMAND
        });

        this.ddItemProviderLocator = ddItemProviderLocator;
    }

    public override Reference Build(EddServiceReference eddServiceReference, ReferenceIdentifier parentReferenceIdentifier)
    {
        if (eddServiceReference is null)
        {
            throw new ArgumentNullException(nameof(eddServiceReference));
        }

        if (parentReferenceIdentifier is null)
        {
            throw new ArgumentNullException(nameof(parentReferenceIdentifier));
        }

        // The lookup key is the referenced item's ResolvedItemType, so the provider depends on
        // what the item is and not on the container kinds registered in the constructor.
        IDdItemProvider ddItemProvider =
            ddItemProviderLocator.GetDdItemProvider(eddServiceReference.EddServiceReferenceIdentifier.ResolvedItemType);

        DdItem ddItem = ddItemProvider.CreateDdItem(eddServiceReference);

        // The identifier is built by the same provider that created the item, from the reference's
        // attribute access key combined with the parent identifier.
        return new AttributeKeywordReference(ddItemProvider.CreateDdItemReferenceIdentifier(eddServiceReference.EddServiceReferenceIdentifier.AttributeAccessKey, parentReferenceIdentifier), ddItem);
    }
}
