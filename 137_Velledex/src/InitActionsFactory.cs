/*
 * Creates InitActions data-definition items and their reference identifiers. CreateDdItem returns
 * a new InitActions and never reads the service reference. CreateDdItemReferenceIdentifier rejects
 * null keys, joins them through the inherited BuildCompoundKey, and returns an attribute-keyword
 * identifier with the InitActions type.
 */
using System;

using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Fdi.Core;

public class InitActionsFactory : DdItemProvider
{
    /// <summary>
    /// Constructor for InitActionsFactory.
    /// </summary>
    public InitActionsFactory()
    {
        SetItemType(ItemTypeEnum.InitActions);
    }

    public override DdItem CreateDdItem(EddServiceReference eddServiceReference)
    {
        // Since the argument is ignored, passing null still returns a new InitActions.
        return new InitActions();
    }

    public override DdItemReferenceIdentifier CreateDdItemReferenceIdentifier(CompoundKey childAttributeAccessKey, ReferenceIdentifier parentReferenceIdentifier)
    {
        // The child key is tested first, so it is the one reported when both arguments are null.
        if (childAttributeAccessKey == null)
        {
            throw new ArgumentNullException("childAttributeAccessKey");
        }

        if (parentReferenceIdentifier == null)
        {
            throw new ArgumentNullException("parentReferenceIdentifier");
        }
        CompoundKey groupKey = BuildCompoundKey(childAttributeAccessKey, parentReferenceIdentifier);
        return new AttributeKeywordReferenceIdentifier(ItemTypeEnum.InitActions, groupKey);
    }
}
