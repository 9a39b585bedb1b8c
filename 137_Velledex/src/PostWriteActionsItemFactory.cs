/*
 * Creates post-write action items and the identifiers that address them. CreateDdItem ignores its
 * argument and returns a new PostWriteActions. CreateDdItemReferenceIdentifier checks both inputs,
 * combines them into one compound key and wraps that key in an attribute-keyword identifier.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Fdi.Core;
using System;



public class PostWriteActionsItemFactory : DdItemProvider
{
    public PostWriteActionsItemFactory()
    {
        this.SetItemType(ItemTypeEnum.PostWriteActions);
    }

    public override DdItem CreateDdItem(EddServiceReference eddServiceReference)
    {
        return (DdItem)new PostWriteActions();
    }

    public override DdItemReferenceIdentifier CreateDdItemReferenceIdentifier(
      CompoundKey childAttributeAccessKey,
      ReferenceIdentifier parentReferenceIdentifier)
    {
        // Both null checks run before BuildCompoundKey, so a missing key or parent fails with an
        // ArgumentNullException that names that argument.
        if (childAttributeAccessKey == null)
            throw new ArgumentNullException(nameof(childAttributeAccessKey));
        if (parentReferenceIdentifier == null)
            throw new ArgumentNullException(nameof(parentReferenceIdentifier));
        CompoundKey attributeAccessKey = this.BuildCompoundKey(childAttributeAccessKey, parentReferenceIdentifier);
        // This tag matches the type given to SetItemType in the constructor, so change both
        // together.
        return (DdItemReferenceIdentifier)new AttributeKeywordReferenceIdentifier(ItemTypeEnum.PostWriteActions, attributeAccessKey);
    }
}
