/*
 * Supplies WriteAsOneItems items, which are built without reading the service reference. Their
 * identifiers are attribute-keyword identifiers over the parent-joined key, tagged
 * WriteAsOneItems.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Fdi.Core;
using System;

public class WriteAsOneItemsFactory : DdItemProvider
{
  public WriteAsOneItemsFactory()
  {
    this.SetItemType(ItemTypeEnum.WriteAsOneItems);
  }

  public override DdItem CreateDdItem(EddServiceReference eddServiceReference)
  {
          // No feature or key is read, so the result does not depend on eddServiceReference, and a
          // null argument causes no exception here.
          return (DdItem)new WriteAsOneItems();
  }

  public override DdItemReferenceIdentifier CreateDdItemReferenceIdentifier(
    CompoundKey childAttributeAccessKey,
    ReferenceIdentifier parentReferenceIdentifier)
  {
    if (childAttributeAccessKey == null)
      throw new ArgumentNullException(nameof (childAttributeAccessKey));
    if (parentReferenceIdentifier == null)
      throw new ArgumentNullException(nameof (parentReferenceIdentifier));
    // This is the same join as in the other factories; only the identifier class and the tag
    // differ.
    CompoundKey writeAsOneItemsAttributeAccessKey = this.BuildCompoundKey(childAttributeAccessKey, parentReferenceIdentifier);
    return (DdItemReferenceIdentifier) new AttributeKeywordReferenceIdentifier(ItemTypeEnum.WriteAsOneItems, writeAsOneItemsAttributeAccessKey);
  }
}
