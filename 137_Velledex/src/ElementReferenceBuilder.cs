/*
 * Builds an ElementReference for array elements. The element index is read from the Index feature
 * and becomes the first entry of the compound key the identifier is built from. Because of that
 * prefix, elements of the same array get different identifiers.
 */
using System;
using System.Collections.Generic;

using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Common.Interfaces.ReferenceBuilder;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Fdi.Core;
using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;

public class ElementReferenceBuilder : ReferenceBuilderBase
{
    public ElementReferenceBuilder(IDdItemProviderLocator ddItemProviderLocator) : base(ddItemProviderLocator)
    {
        SetContainerItemTypes(new List<ItemTypeEnum>
        {
            ItemTypeEnum.ITYPE_ARRAY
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

        var ddItem = ddItemProvider.CreateDdItem(eddServiceReference);

        // Convert.ToUInt32 accepts any convertible numeric value. It throws OverflowException for
        // a negative value or one above uint.MaxValue.
        var elementIndex = Convert.ToUInt32(eddServiceReference.LookUpFeature(FeatureType.Index).Value);

        // For index 3 the key is (ITYPE_ELEMENT, 3) followed by every element of the reference's
        // attribute access key.
        var compositeRef = BuildCompoundKey(eddServiceReference,
            ItemTypeEnum.ITYPE_ELEMENT, elementIndex);

        // Unlike the other builders, the identifier is made from this compound key and not from
        // the raw attribute access key.
        return new ElementReference(
            ddItemProvider.CreateDdItemReferenceIdentifier(compositeRef, parentReferenceIdentifier),
            ddItem, elementIndex);
    }
}
