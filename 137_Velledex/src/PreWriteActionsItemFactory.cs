/*
 * Creates pre-write action items and their identifiers in two steps. CreateDdItem returns an empty
 * PreWriteActions and never reads its argument. CreateDdItemReferenceIdentifier then tags a key
 * built from the child key and parent reference as PreWriteActions.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Fdi.Core;
using System;



public class PreWriteActionsItemFactory : DdItemProvider
{
    public PreWriteActionsItemFactory()
    {
        this.SetItemType(ItemTypeEnum.PreWriteActions);
    }

    public override DdItem CreateDdItem(EddServiceReference eddServiceReference)
    {
        return (DdItem)new PreWriteActions();
    }

    public override DdItemReferenceIdentifier CreateDdItemReferenceIdentifier(
      CompoundKey childAttributeAccessKey,
      ReferenceIdentifier parentReferenceIdentifier)
    {
        // A null for either argument stops the call with an ArgumentNullException before any key
        // is built.
        if (childAttributeAccessKey == null)
            throw new ArgumentNullException(nameof(childAttributeAccessKey));
        if (parentReferenceIdentifier == null)
            throw new ArgumentNullException(nameof(parentReferenceIdentifier));
        CompoundKey attributeAccessKey = this.BuildCompoundKey(childAttributeAccessKey, parentReferenceIdentifier);
        // This tag must match the PreWriteActions type set in the constructor.
        return (DdItemReferenceIdentifier)new AttributeKeywordReferenceIdentifier(ItemTypeEnum.PreWriteActions, attributeAccessKey);
    }
}
