/*
 * Creates refresh action items and their identifiers. CreateDdItem ignores the service reference
 * and returns a new RefreshActions. The identifier merges the child key with its parent and is
 * tagged Refresh as an attribute keyword.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Fdi.Core;
using System;



public class RefreshActionsItemFactory : DdItemProvider
{
    public RefreshActionsItemFactory()
    {
        // The type registered here is Refresh, not a separate RefreshActions value, and the
        // identifier below uses the same value.
        this.SetItemType(ItemTypeEnum.Refresh);
    }

    public override DdItem CreateDdItem(EddServiceReference eddServiceReference)
    {
        return (DdItem)new RefreshActions();
    }

    public override DdItemReferenceIdentifier CreateDdItemReferenceIdentifier(
      CompoundKey childAttributeAccessKey,
      ReferenceIdentifier parentReferenceIdentifier)
    {
        // Either argument being null ends the call with ArgumentNullException before any key is
        // built.
        if (childAttributeAccessKey == null)
            throw new ArgumentNullException(nameof(childAttributeAccessKey));
        if (parentReferenceIdentifier == null)
            throw new ArgumentNullException(nameof(parentReferenceIdentifier));
        CompoundKey attributeAccessKey = this.BuildCompoundKey(childAttributeAccessKey, parentReferenceIdentifier);
        return (DdItemReferenceIdentifier)new AttributeKeywordReferenceIdentifier(ItemTypeEnum.Refresh, attributeAccessKey);
    }
}
