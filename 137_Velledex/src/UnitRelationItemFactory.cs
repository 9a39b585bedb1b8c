/*
 * Produces UnitRelation items and their identifiers. Each item takes the symbol-name feature's
 * text, and each identifier is a parent-joined compound key wrapped as a non-value identifier.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Fdi.Core;
using System;

public class UnitRelationItemFactory : DdItemProvider
{
  public UnitRelationItemFactory()
  {
    this.SetItemType(ItemTypeEnum.Unit);
  }

  public override DdItem CreateDdItem(EddServiceReference eddServiceReference)
  {
          return (DdItem)new UnitRelation(
          eddServiceReference.LookUpFeature(FeatureType.SymbolName).Value.ToString());
      }

  public override DdItemReferenceIdentifier CreateDdItemReferenceIdentifier(
    CompoundKey childAttributeAccessKey,
    ReferenceIdentifier parentReferenceIdentifier)
  {
    if (childAttributeAccessKey == null)
      throw new ArgumentNullException(nameof (childAttributeAccessKey));
    if (parentReferenceIdentifier == null)
      throw new ArgumentNullException(nameof (parentReferenceIdentifier));
    // The base class's BuildCompoundKey merges the child key with the parent identifier. The
    // merged key is the only key handed on, since no value access key is derived here, unlike in
    // the Variable factory.
    CompoundKey unitRelationAttributeAccessKey = this.BuildCompoundKey(childAttributeAccessKey, parentReferenceIdentifier);
    return (DdItemReferenceIdentifier) new IdedNonValueItemReferenceIdentifier(ItemTypeEnum.UnitRelation, unitRelationAttributeAccessKey);
  }
}
