/*
 * Produces DisplayItems data-definition items and their reference identifiers for the provider
 * base class. CreateDdItem ignores the service reference and returns a new DisplayItems.
 * CreateDdItemReferenceIdentifier rejects null keys, merges them through the inherited
 * BuildCompoundKey, and wraps the result in an attribute-keyword identifier tagged DisplayItems.
 */
using System;

using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Fdi.Core;

public class DisplayItemsFactory : DdItemProvider
{
    /// <summary>
    /// Constructor for DisplayItemsFactory.
    /// </summary>
    public DisplayItemsFactory()
    {
        SetItemType(ItemTypeEnum.DisplayItems);
    }

    public override DdItem CreateDdItem(EddServiceReference eddServiceReference)
    {
        // The service reference is never read, so even a null argument yields a fresh item.
        return new DisplayItems();
    }

    public override DdItemReferenceIdentifier CreateDdItemReferenceIdentifier(CompoundKey childAttributeAccessKey, ReferenceIdentifier parentReferenceIdentifier)
    {
        // The child key is checked before the parent key, so a call with both null reports
        // childAttributeAccessKey.
        if (childAttributeAccessKey == null)
        {
            throw new ArgumentNullException("childAttributeAccessKey");
        }

        if (parentReferenceIdentifier == null)
        {
            throw new ArgumentNullException("parentReferenceIdentifier");
        }
        CompoundKey groupKey = BuildCompoundKey(childAttributeAccessKey, parentReferenceIdentifier);
        return new AttributeKeywordReferenceIdentifier(ItemTypeEnum.DisplayItems, groupKey);
    }
}
