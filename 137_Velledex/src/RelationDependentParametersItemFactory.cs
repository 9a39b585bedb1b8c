/*
 * Creates relation-dependent parameter items and their identifiers. CreateDdItem returns an empty
 * RelationDependentParameters and does not read the service reference.
 * CreateDdItemReferenceIdentifier validates its inputs, merges them into a compound key and tags
 * it as an attribute keyword.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Fdi.Core;
using System;



public class RelationDependentParametersItemFactory : DdItemProvider
{
    public RelationDependentParametersItemFactory()
    {
        this.SetItemType(ItemTypeEnum.RelationDependentParameters);
    }

    public override DdItem CreateDdItem(EddServiceReference eddServiceReference)
    {
        return (DdItem)new RelationDependentParameters();
    }

    public override DdItemReferenceIdentifier CreateDdItemReferenceIdentifier(
      CompoundKey childAttributeAccessKey,
      ReferenceIdentifier parentReferenceIdentifier)
    {
        // Both arguments are required, and a null one raises ArgumentNullException with its name.
        if (childAttributeAccessKey == null)
            throw new ArgumentNullException(nameof(childAttributeAccessKey));
        if (parentReferenceIdentifier == null)
            throw new ArgumentNullException(nameof(parentReferenceIdentifier));
        CompoundKey attributeAccessKey = this.BuildCompoundKey(childAttributeAccessKey, parentReferenceIdentifier);
        // Keep this RelationDependentParameters tag the same as the constructor's item type.
        return (DdItemReferenceIdentifier)new AttributeKeywordReferenceIdentifier(ItemTypeEnum.RelationDependentParameters, attributeAccessKey);
    }
}
