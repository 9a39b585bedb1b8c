/*
 * Creates reference-array items and their identifiers. The array is named from the SymbolName
 * feature of the service reference. Its identifier wraps the merged child and parent key in an
 * ided non-value identifier tagged ReferenceArray.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Fdi.Core;
using System;



public class ReferenceArrayItemFactory : DdItemProvider
{
    public ReferenceArrayItemFactory()
    {
        this.SetItemType(ItemTypeEnum.ReferenceArray);
    }

    public override DdItem CreateDdItem(EddServiceReference eddServiceReference)
    {
        // Only the name is read from the reference; no item id is taken from its key, unlike
        // records.
        return (DdItem)new ReferenceArray(eddServiceReference.LookUpFeature(FeatureType.SymbolName).Value.ToString());
    }

    public override DdItemReferenceIdentifier CreateDdItemReferenceIdentifier(
      CompoundKey childAttributeAccessKey,
      ReferenceIdentifier parentReferenceIdentifier)
    {
        // Null child keys or parents are rejected before BuildCompoundKey runs.
        if (childAttributeAccessKey == null)
            throw new ArgumentNullException(nameof(childAttributeAccessKey));
        if (parentReferenceIdentifier == null)
            throw new ArgumentNullException(nameof(parentReferenceIdentifier));
        CompoundKey attributeAccessKey = this.BuildCompoundKey(childAttributeAccessKey, parentReferenceIdentifier);
        // This ReferenceArray tag matches the type the constructor registers.
        return (DdItemReferenceIdentifier)new IdedNonValueItemReferenceIdentifier(ItemTypeEnum.ReferenceArray, attributeAccessKey);
    }
}
