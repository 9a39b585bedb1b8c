/*
 * Supplies Vectors items and their identifiers in the same way as the single-vector factory.
 * CreateDdItem takes nothing from the service reference, and the identifier is an
 * AttributeKeywordReferenceIdentifier rather than one that carries an id.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Fdi.Core;
using System;

public class VectorsItemFactory : DdItemProvider
{
  public VectorsItemFactory()
  {
    this.SetItemType(ItemTypeEnum.Vectors);
  }

  public override DdItem CreateDdItem(EddServiceReference eddServiceReference)
  {
          return (DdItem)new Vectors();
  }

  public override DdItemReferenceIdentifier CreateDdItemReferenceIdentifier(
    CompoundKey childAttributeAccessKey,
    ReferenceIdentifier parentReferenceIdentifier)
  {
    if (childAttributeAccessKey == null)
      throw new ArgumentNullException(nameof (childAttributeAccessKey));
    if (parentReferenceIdentifier == null)
      throw new ArgumentNullException(nameof (parentReferenceIdentifier));
    // Only the combined key and the Vectors tag reach the identifier. No value access key is
    // derived, unlike in the Variable factory.
    CompoundKey vectorsAttributeAccessKey = this.BuildCompoundKey(childAttributeAccessKey, parentReferenceIdentifier);
    return (DdItemReferenceIdentifier) new AttributeKeywordReferenceIdentifier(ItemTypeEnum.Vectors, vectorsAttributeAccessKey);
  }
}
