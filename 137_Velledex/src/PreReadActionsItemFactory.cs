/*
 * Creates pre-read action items and the identifiers that locate them. CreateDdItem returns a fresh
 * PreReadActions regardless of the service reference. CreateDdItemReferenceIdentifier validates
 * the child key and parent, merges them through BuildCompoundKey and returns an attribute-keyword
 * identifier.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Fdi.Core;
using System;



public class PreReadActionsItemFactory : DdItemProvider
{
    public PreReadActionsItemFactory()
    {
        this.SetItemType(ItemTypeEnum.PreReadActions);
    }

    public override DdItem CreateDdItem(EddServiceReference eddServiceReference)
    {
        return (DdItem)new PreReadActions();
    }

    public override DdItemReferenceIdentifier CreateDdItemReferenceIdentifier(
      CompoundKey childAttributeAccessKey,
      ReferenceIdentifier parentReferenceIdentifier)
    {
        // The order of these checks means a call with both arguments null reports
        // childAttributeAccessKey.
        if (childAttributeAccessKey == null)
            throw new ArgumentNullException(nameof(childAttributeAccessKey));
        if (parentReferenceIdentifier == null)
            throw new ArgumentNullException(nameof(parentReferenceIdentifier));
        CompoundKey attributeAccessKey = this.BuildCompoundKey(childAttributeAccessKey, parentReferenceIdentifier);
        // This uses the same PreReadActions value that the constructor registers.
        return (DdItemReferenceIdentifier)new AttributeKeywordReferenceIdentifier(ItemTypeEnum.PreReadActions, attributeAccessKey);
    }
}
