/*
 * Supplies XAxis items and their identifiers. CreateDdItem returns a new XAxis without consulting
 * the service reference. CreateDdItemReferenceIdentifier checks both arguments for null and then
 * wraps the parent-joined key as an attribute-keyword identifier tagged XAxis.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Fdi.Core;
using System;

public class XAxisItemFactory : DdItemProvider
{
  public XAxisItemFactory()
  {
    this.SetItemType(ItemTypeEnum.XAxis);
  }

  public override DdItem CreateDdItem(EddServiceReference eddServiceReference)
  {
          return (DdItem)new XAxis();
  }

  public override DdItemReferenceIdentifier CreateDdItemReferenceIdentifier(
    CompoundKey childAttributeAccessKey,
    ReferenceIdentifier parentReferenceIdentifier)
  {
    // If both arguments are null, the exception reports childAttributeAccessKey, because that
    // check comes first.
    if (childAttributeAccessKey == null)
      throw new ArgumentNullException(nameof (childAttributeAccessKey));
    if (parentReferenceIdentifier == null)
      throw new ArgumentNullException(nameof (parentReferenceIdentifier));
    CompoundKey xAxisAttributeAccessKey = this.BuildCompoundKey(childAttributeAccessKey, parentReferenceIdentifier);
    return (DdItemReferenceIdentifier) new AttributeKeywordReferenceIdentifier(ItemTypeEnum.XAxis, xAxisAttributeAccessKey);
  }
}
