/*
 * Builds a plain Reference for a fixed set of container kinds: records, collections, charts,
 * graphs, Y axes, blocks, images, lists and files. It creates the DD item and its identifier
 * through one provider, chosen by the referenced item's resolved type, and adds no features of its
 * own.
 */
using System;
using System.Collections.Generic;

using Velledex.CCS.Configuration.Common.Interfaces.ReferenceBuilder;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Fdi.Core;
using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;
using ItemTypeEnum = Velledex.CCS.Common.Data.ReferenceIdentifier.ItemTypeEnum;
using ReferenceIdentifier = Velledex.CCS.Common.Data.ReferenceIdentifier.ReferenceIdentifier;

/// <summary>
/// The using aliases above bind ItemTypeEnum and ReferenceIdentifier to the ReferenceIdentifier
/// namespace, because that namespace is not imported as a whole here.
/// </summary>
public class GenericReferenceBuilder : ReferenceBuilderBase
{
    public GenericReferenceBuilder(IDdItemProviderLocator ddItemProviderLocator) : base(ddItemProviderLocator)
    {
        SetContainerItemTypes(new List<ItemTypeEnum>
        {
            ItemTypeEnum.Record,
            ItemTypeEnum.Collection,
            ItemTypeEnum.Chart,
            ItemTypeEnum.Graph,
            ItemTypeEnum.YAxis,
            ItemTypeEnum.Block,
            ItemTypeEnum.Image,
            ItemTypeEnum.List,
            ItemTypeEnum.File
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

        // The provider comes from the resolved item type. The same provider is then used for the
        // item and for its identifier, so the two stay matched.
        var ddItemProvider =
            ddItemProviderLocator.GetDdItemProvider(eddServiceReference.EddServiceReferenceIdentifier
                .ResolvedItemType);

        var ddItem = ddItemProvider.CreateDdItem(eddServiceReference);

        // The result is the base Reference type, with no extra data attached.
        return new Reference(
            ddItemProvider.CreateDdItemReferenceIdentifier(
                eddServiceReference.EddServiceReferenceIdentifier.AttributeAccessKey, parentReferenceIdentifier),
            ddItem);
    }
}
