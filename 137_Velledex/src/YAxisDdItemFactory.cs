/*
 * DD item provider for Y axes. It registers the YAxis item type, returns a new empty YAxis for any
 * reference, and builds an AttributeKeywordReferenceIdentifier typed YAxis from a key that joins
 * the child access key with the parent.
 */
using System;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Common.Interfaces.ReferenceBuilder;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Fdi.Core;

public class YAxisDdItemFactory : DdItemProvider
{
    public YAxisDdItemFactory()
    {
        SetItemType(Velledex.CCS.Common.Data.ReferenceIdentifier.ItemTypeEnum.YAxis);
    }

    public override DdItem CreateDdItem(EddServiceReference eddServiceReference)
    {
        // The reference argument is not read: every call returns a fresh YAxis with no data from
        // the reference.
        return new YAxis();
    }

    public override DdItemReferenceIdentifier CreateDdItemReferenceIdentifier(
        CompoundKey childAttributeAccessKey, ReferenceIdentifier parentReferenceIdentifier)
    {
        if (childAttributeAccessKey is null)
        {
            throw new ArgumentNullException(nameof(childAttributeAccessKey));
        }

        if (parentReferenceIdentifier is null)
        {
            throw new ArgumentNullException(nameof(parentReferenceIdentifier));
        }

        // Both arguments are checked before this point, so the inherited key builder never
        // receives null.
        var compositeRef = BuildCompoundKey(
            childAttributeAccessKey, parentReferenceIdentifier);

        return new AttributeKeywordReferenceIdentifier(Velledex.CCS.Common.Data.ReferenceIdentifier.ItemTypeEnum.YAxis, compositeRef);
    }
}
