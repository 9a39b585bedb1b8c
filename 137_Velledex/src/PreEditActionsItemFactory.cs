/*
 * Creates pre-edit action items and their reference identifiers. The item is built without reading
 * the service reference. The identifier comes from a compound key merged from the child key and
 * its parent, tagged PreEditActions and wrapped as an attribute keyword.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Fdi.Core;
using System;



public class PreEditActionsItemFactory : DdItemProvider
{
    public PreEditActionsItemFactory()
    {
        this.SetItemType(ItemTypeEnum.PreEditActions);
    }

    public override DdItem CreateDdItem(EddServiceReference eddServiceReference)
    {
        return (DdItem)new PreEditActions();
    }

    public override DdItemReferenceIdentifier CreateDdItemReferenceIdentifier(
      CompoundKey childAttributeAccessKey,
      ReferenceIdentifier parentReferenceIdentifier)
    {
        // Null inputs are rejected here with ArgumentNullException, so BuildCompoundKey never
        // receives null.
        if (childAttributeAccessKey == null)
            throw new ArgumentNullException(nameof(childAttributeAccessKey));
        if (parentReferenceIdentifier == null)
            throw new ArgumentNullException(nameof(parentReferenceIdentifier));
        CompoundKey attributeAccessKey = this.BuildCompoundKey(childAttributeAccessKey, parentReferenceIdentifier);
        // The PreEditActions tag must stay equal to the one set in the constructor.
        return (DdItemReferenceIdentifier)new AttributeKeywordReferenceIdentifier(ItemTypeEnum.PreEditActions, attributeAccessKey);
    }
}
