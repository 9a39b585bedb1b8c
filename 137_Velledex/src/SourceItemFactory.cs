/*
 * Turns service references into Source items and builds their identifiers. CreateDdItem passes the
 * symbol-name feature's text to the Source, and CreateDdItemReferenceIdentifier joins a child key
 * to its parent identifier and tags the result Source.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Fdi.Core;
using System;

public class SourceItemFactory : DdItemProvider
{
  public SourceItemFactory()
  {
    this.SetItemType(ItemTypeEnum.Source);
  }

  public override DdItem CreateDdItem(EddServiceReference eddServiceReference)
  {
          return (DdItem)new Source(eddServiceReference.LookUpFeature(FeatureType.SymbolName).Value.ToString());
  }

  public override DdItemReferenceIdentifier CreateDdItemReferenceIdentifier(
    CompoundKey childAttributeAccessKey,
    ReferenceIdentifier parentReferenceIdentifier)
  {
    // The null checks run before any key is built. If both arguments are null, the exception names
    // childAttributeAccessKey because it is tested first.
    if (childAttributeAccessKey == null)
      throw new ArgumentNullException(nameof (childAttributeAccessKey));
    if (parentReferenceIdentifier == null)
      throw new ArgumentNullException(nameof (parentReferenceIdentifier));
    CompoundKey sourceAttributeAccessKey = this.BuildCompoundKey(childAttributeAccessKey, parentReferenceIdentifier);
    return (DdItemReferenceIdentifier)new IdedNonValueItemReferenceIdentifier(ItemTypeEnum.Source, sourceAttributeAccessKey);
  }
}
