/*
 * Supplies Vector items and their identifiers. The item is built with no input from the service
 * reference, and the identifier is an attribute-keyword identifier over the parent-joined key.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Fdi.Core;
using System;

public class VectorItemFactory : DdItemProvider
{
  public VectorItemFactory()
  {
    this.SetItemType(ItemTypeEnum.Vector);
  }

  public override DdItem CreateDdItem(EddServiceReference eddServiceReference)
  {
          // The service reference is never read here, so every call returns a fresh Vector built
          // without arguments, even when the reference is null.
          return (DdItem)new Vector();
  }

  public override DdItemReferenceIdentifier CreateDdItemReferenceIdentifier(
    CompoundKey childAttributeAccessKey,
    ReferenceIdentifier parentReferenceIdentifier)
  {
    if (childAttributeAccessKey == null)
      throw new ArgumentNullException(nameof (childAttributeAccessKey));
    if (parentReferenceIdentifier == null)
      throw new ArgumentNullException(nameof (parentReferenceIdentifier));
    CompoundKey vectorAttributeAccessKey = this.BuildCompoundKey(childAttributeAccessKey, parentReferenceIdentifier);
    return (DdItemReferenceIdentifier) new AttributeKeywordReferenceIdentifier(ItemTypeEnum.Vector, vectorAttributeAccessKey);
  }
}
