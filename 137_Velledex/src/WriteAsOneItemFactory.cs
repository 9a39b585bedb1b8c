/*
 * Creates WriteAsOne items from the symbol-name feature's text and builds their non-value
 * identifiers. The paired WriteAsOneItems factory uses keyword identifiers instead.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Fdi.Core;
using System;

public class WriteAsOneItemFactory : DdItemProvider
{
  public WriteAsOneItemFactory()
  {
    this.SetItemType(ItemTypeEnum.WriteAsOne);
  }

  public override DdItem CreateDdItem(EddServiceReference eddServiceReference)
  {
          return (DdItem)new WriteAsOne(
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
    // The arguments are validated first, so this method never passes a null child key or parent
    // identifier to BuildCompoundKey. The joined key is then tagged WriteAsOne.
    CompoundKey writeAsOneAttributeAccessKey = this.BuildCompoundKey(childAttributeAccessKey, parentReferenceIdentifier);
    return (DdItemReferenceIdentifier) new IdedNonValueItemReferenceIdentifier(ItemTypeEnum.WriteAsOne, writeAsOneAttributeAccessKey);
  }
}
