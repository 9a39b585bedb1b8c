/*
 * Creates EditItems data-definition items and their reference identifiers. CreateDdItem builds an
 * EditItems without consulting the service reference. CreateDdItemReferenceIdentifier checks both
 * arguments for null, combines them through the inherited BuildCompoundKey, and returns an
 * AttributeKeywordReferenceIdentifier carrying the EditItems type.
 */
using System;

using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Fdi.Core;

public class EditItemsFactory : DdItemProvider
{
    /// <summary>
    /// Constructor for EditItemsFactory.
    /// </summary>
    public EditItemsFactory()
    {
        // The type given here is the same one stamped on every identifier this factory returns.
        SetItemType(ItemTypeEnum.EditItems);
    }

    public override DdItem CreateDdItem(EddServiceReference eddServiceReference)
    {
        // The argument is unused, so passing null still returns a new EditItems.
        return new EditItems();
    }

    public override DdItemReferenceIdentifier CreateDdItemReferenceIdentifier(CompoundKey childAttributeAccessKey, ReferenceIdentifier parentReferenceIdentifier)
    {
        // The child key is tested first, so it is the parameter named when both arguments are
        // null.
        if (childAttributeAccessKey == null)
        {
            throw new ArgumentNullException("childAttributeAccessKey");
        }

        if (parentReferenceIdentifier == null)
        {
            throw new ArgumentNullException("parentReferenceIdentifier");
        }
        CompoundKey groupKey = BuildCompoundKey(childAttributeAccessKey, parentReferenceIdentifier);
        return new AttributeKeywordReferenceIdentifier(ItemTypeEnum.EditItems, groupKey);
    }
}
