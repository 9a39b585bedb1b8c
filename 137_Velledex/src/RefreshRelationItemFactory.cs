/*
 * Creates refresh-relation items and their identifiers. The relation's name comes from the
 * SymbolName feature of the service reference. Its identifier is an ided non-value identifier over
 * the key merged from the child key and its parent.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Fdi.Core;
using System;



public class RefreshRelationItemFactory : DdItemProvider
{
    public RefreshRelationItemFactory()
    {
        this.SetItemType(ItemTypeEnum.RefreshRelation);
    }

    public override DdItem CreateDdItem(EddServiceReference eddServiceReference)
    {
        // The feature value is converted with ToString, so the name is whatever text that value
        // renders.
        return (DdItem)new RefreshRelation(eddServiceReference.LookUpFeature(FeatureType.SymbolName).Value.ToString());
    }

    public override DdItemReferenceIdentifier CreateDdItemReferenceIdentifier(
      CompoundKey childAttributeAccessKey,
      ReferenceIdentifier parentReferenceIdentifier)
    {
        // Nulls are rejected first, so BuildCompoundKey only sees non-null inputs.
        if (childAttributeAccessKey == null)
            throw new ArgumentNullException(nameof(childAttributeAccessKey));
        if (parentReferenceIdentifier == null)
            throw new ArgumentNullException(nameof(parentReferenceIdentifier));
        CompoundKey attributeAccessKey = this.BuildCompoundKey(childAttributeAccessKey, parentReferenceIdentifier);
        // The RefreshRelation tag must match the type set in the constructor.
        return (DdItemReferenceIdentifier)new IdedNonValueItemReferenceIdentifier(ItemTypeEnum.RefreshRelation, attributeAccessKey);
    }
}
