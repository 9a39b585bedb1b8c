/*
 * Builds a BlockReference for Block containers. Besides the DD item and its identifier, it copies
 * four block features from the service reference: instance, tag, type and profile number. Build
 * reads these features only after the item and identifier exist, so a failed feature read loses
 * both.
 */
using System;
using System.Collections.Generic;

using Velledex.CCS.Common.Data.BlockInfoManager;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Common.Interfaces.ReferenceBuilder;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Fdi.Core;
using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;

public class BlockReferenceBuilder : ReferenceBuilderBase
{
    public BlockReferenceBuilder(IDdItemProviderLocator ddItemProviderLocator) : base(ddItemProviderLocator)
    {
        SetContainerItemTypes(new List<ItemTypeEnum>
        {
            ItemTypeEnum.Block
        });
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

        IDdItemProvider ddItemProvider =
            ddItemProviderLocator.GetDdItemProvider(eddServiceReference.EddServiceReferenceIdentifier.ResolvedItemType);

        DdItem ddItem = ddItemProvider.CreateDdItem(eddServiceReference);

        // The block identifier comes from the plain attribute access key under the parent, with no
        // compound prefix.
        DdItemReferenceIdentifier ddItemRefKey = ddItemProvider.CreateDdItemReferenceIdentifier(eddServiceReference.EddServiceReferenceIdentifier.AttributeAccessKey, parentReferenceIdentifier);

        // The instance goes through ToString, so any feature value type is accepted here.
        var blkInstance = eddServiceReference.LookUpFeature(FeatureType.BlockInstance).Value.ToString();
        // These are unboxing casts, so each feature value must be boxed as exactly uint or
        // BlockTypeEnum. A boxed int, for example, throws InvalidCastException.
        var blkTag = (uint)eddServiceReference.LookUpFeature(FeatureType.BlockTag).Value;
        var blkType = (BlockTypeEnum)eddServiceReference.LookUpFeature(FeatureType.BlockType).Value;
        var blkIndex = (uint)eddServiceReference.LookUpFeature(FeatureType.ProfileNumber).Value;

        return new BlockReference(ddItemRefKey, ddItem, blkInstance, blkTag, blkType, blkIndex);
    }
}
