/*
 * Creates relation-dominant parameter items and their identifiers. The item is constructed empty,
 * without reading the service reference. The identifier combines the child key and parent through
 * BuildCompoundKey and is tagged RelationDominantParameters as an attribute keyword.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Fdi.Core;
using System;



public class RelationDominantParametersItemFactory : DdItemProvider
{
    public RelationDominantParametersItemFactory()
    {
        this.SetItemType(ItemTypeEnum.RelationDominantParameters);
    }

    public override DdItem CreateDdItem(EddServiceReference eddServiceReference)
    {
        return (DdItem)new RelationDominantParameters();
    }

    public override DdItemReferenceIdentifier CreateDdItemReferenceIdentifier(
      CompoundKey childAttributeAccessKey,
      ReferenceIdentifier parentReferenceIdentifier)
    {
        // The null checks come before key building, so bad input fails fast with
        // ArgumentNullException.
        if (childAttributeAccessKey == null)
            throw new ArgumentNullException(nameof(childAttributeAccessKey));
        if (parentReferenceIdentifier == null)
            throw new ArgumentNullException(nameof(parentReferenceIdentifier));
        CompoundKey attributeAccessKey = this.BuildCompoundKey(childAttributeAccessKey, parentReferenceIdentifier);
        // This tag mirrors the type registered in the constructor.
        return (DdItemReferenceIdentifier)new AttributeKeywordReferenceIdentifier(ItemTypeEnum.RelationDominantParameters, attributeAccessKey);
    }
}
