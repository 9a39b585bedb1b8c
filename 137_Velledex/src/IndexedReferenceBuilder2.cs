using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Common.Interfaces.ReferenceBuilder;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// IndexedReferenceBuilder2 class
/// </summary>
public class IndexedReferenceBuilder2 : ReferenceBuilderBase
{
    /// <summary>
    /// The indexed built reference builder
    /// </summary>
    private IIndexedBaseReferenceBuilder indexedBuiltReferenceBuilder;

    /// <summary>
    /// Gets the indexed base reference builder.
    /// </summary>
    /// <returns></returns>
    private IIndexedBaseReferenceBuilder GetIndexedBaseReferenceBuilder()
    {
        return indexedBuiltReferenceBuilder;
    }

    /// <summary>
    /// Sets the indexed base reference builder.
    /// </summary>
    /// <param name="value">The value.</param>
    private void SetIndexedBaseReferenceBuilder(IIndexedBaseReferenceBuilder value)
    {
        indexedBuiltReferenceBuilder = value;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="IndexedReferenceBuilder2" /> class.
    /// </summary>
    /// <param name="ddItemProviderLocator">The dd item provider locator.</param>
    /// <param name="indexedBaseReferenceBuilder"></param>
    /// <exception cref="System.ArgumentNullException">indexedBaseReferenceBuilder</exception>
    public IndexedReferenceBuilder2(IDdItemProviderLocator ddItemProviderLocator, IIndexedBaseReferenceBuilder indexedBaseReferenceBuilder)
        : base(ddItemProviderLocator)
    {
        if (indexedBaseReferenceBuilder == null)
            throw new System.ArgumentNullException(nameof(indexedBaseReferenceBuilder));

        // Only vector items count as containers for this builder.
        SetContainerItemTypes(new List<ItemTypeEnum> { ItemTypeEnum.Vector });

        this.ddItemProviderLocator = ddItemProviderLocator;
        SetIndexedBaseReferenceBuilder(indexedBaseReferenceBuilder);
    }

    /// <summary>
    /// Builds the specified EDD service reference.
    /// </summary>
    /// <param name="eddServiceReference"></param>
    /// <param name="parentReferenceIdentifier"></param>
    /// <returns></returns>
    /// <exception cref="System.ArgumentNullException">
    /// eddServiceReference
    /// or
    /// parentReferenceIdentifier
    /// </exception>
    public override Reference Build(EddServiceReference eddServiceReference, ReferenceIdentifier parentReferenceIdentifier)
    {
        if (eddServiceReference == null)
            throw new System.ArgumentNullException(nameof(eddServiceReference));
        if (parentReferenceIdentifier == null)
            throw new System.ArgumentNullException(nameof(parentReferenceIdentifier));

        var ddItemProvider = ddItemProviderLocator.GetDdItemProvider(eddServiceReference.EddServiceReferenceIdentifier.ResolvedItemType);

        var ddItem = ddItemProvider.CreateDdItem(eddServiceReference);

        // The item's name feature is numeric and must convert to a UInt32, since the compound key
        // is built from that number.
        var name = System.Convert.ToUInt32(eddServiceReference.LookUpFeature(FeatureType.SymbolName).Value);
        // The key is tagged as an indexed reference, not with the item's resolved type.
        var compoundKey = BuildCompoundKey(eddServiceReference, ItemTypeEnum.IndexedReference, name);
        var ddItemReferenceIdentifier = ddItemProvider.CreateDdItemReferenceIdentifier(compoundKey, parentReferenceIdentifier);

        // The reference is cast to ServiceReferenceList, so any other runtime type
        // throws InvalidCastException. Each indexed value becomes a child built under this
        // vector's identifier. ToList runs the builds right away, so they finish before the vector
        // exists.
        var indexedReferences = ((ServiceReferenceList)eddServiceReference).GetItems().Select(e => GetIndexedBaseReferenceBuilder().Build(e, ddItemReferenceIdentifier)).ToList();

        var labelFeature = eddServiceReference.LookUpFeature(FeatureType.Description);

        // The label feature value is turned into a string, so the item must define a label; a
        // missing feature or value fails here.
        return new VectorReference(ddItemReferenceIdentifier, ddItem, labelFeature.Value.ToString(), indexedReferences);
    }
}
