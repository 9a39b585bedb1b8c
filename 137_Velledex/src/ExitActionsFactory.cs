/*
 * Creates ExitActions data-definition items and their reference identifiers. CreateDdItem returns
 * a new ExitActions and leaves the service reference unread. CreateDdItemReferenceIdentifier
 * validates both keys, builds a combined key with the inherited BuildCompoundKey, and wraps it in
 * an attribute-keyword identifier of type ExitActions.
 */
using System;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Fdi.Core;

public class ExitActionsFactory : DdItemProvider
{
    /// <summary>
    /// Constructor for ExitActionsFactory.
    /// </summary>
    public ExitActionsFactory()
    {
        // The type set here agrees with the ExitActions tag that CreateDdItemReferenceIdentifier
        // stamps on its result.
        SetItemType(ItemTypeEnum.ExitActions);
    }

    public override DdItem CreateDdItem(EddServiceReference eddServiceReference)
    {
        // The argument is not used, so a null reference still produces an item.
        return new ExitActions();
    }

    public override DdItemReferenceIdentifier CreateDdItemReferenceIdentifier(CompoundKey childAttributeAccessKey, ReferenceIdentifier parentReferenceIdentifier)
    {
        if (childAttributeAccessKey == null)
        {
            throw new ArgumentNullException("childAttributeAccessKey");
        }

        if (parentReferenceIdentifier == null)
        {
            throw new ArgumentNullException("parentReferenceIdentifier");
        }

        // This runs only after both null checks pass, so BuildCompoundKey always gets two non-null
        // inputs.
        CompoundKey groupKey = BuildCompoundKey(childAttributeAccessKey, parentReferenceIdentifier);
        return new AttributeKeywordReferenceIdentifier(ItemTypeEnum.ExitActions, groupKey);
    }
}
