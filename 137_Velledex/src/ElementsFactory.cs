/*
 * Creates Elements data-definition items and their reference identifiers. CreateDdItem returns a
 * new Elements and does not read the service reference. CreateDdItemReferenceIdentifier guards
 * both keys against null, joins them with the inherited BuildCompoundKey, and tags the resulting
 * attribute-keyword identifier with the Elements type.
 */
using System;

using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Fdi.Core;

public class ElementsFactory : DdItemProvider
{
    /// <summary>
    /// Constructor for ElementsFactory.
    /// </summary>
    public ElementsFactory()
    {
        // This fixes the item type once, and it matches the tag passed to the identifier below.
        SetItemType(ItemTypeEnum.Elements);
    }

    public override DdItem CreateDdItem(EddServiceReference eddServiceReference)
    {
        // A null service reference is accepted here because it is never dereferenced.
        return new Elements();
    }

    public override DdItemReferenceIdentifier CreateDdItemReferenceIdentifier(CompoundKey childAttributeAccessKey, ReferenceIdentifier parentReferenceIdentifier)
    {
        // Null checks run child key first, so two null arguments report childAttributeAccessKey.
        if (childAttributeAccessKey == null)
        {
            throw new ArgumentNullException("childAttributeAccessKey");
        }

        if (parentReferenceIdentifier == null)
        {
            throw new ArgumentNullException("parentReferenceIdentifier");
        }
        CompoundKey groupKey = BuildCompoundKey(childAttributeAccessKey, parentReferenceIdentifier);
        return new AttributeKeywordReferenceIdentifier(ItemTypeEnum.Elements, groupKey);
    }
}
