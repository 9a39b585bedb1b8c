/*
 * Builds WaveForm items from the symbol-name feature's text. Each one gets a non-value identifier
 * formed by joining the child attribute key to the parent identifier.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Fdi.Core;
using System;

public class WaveFormItemFactory : DdItemProvider
{
  public WaveFormItemFactory()
  {
    this.SetItemType(ItemTypeEnum.WaveForm);
  }

  public override DdItem CreateDdItem(EddServiceReference eddServiceReference)
  {
          // If the SymbolName lookup yields null, or its Value is null, calling ToString throws
          // NullReferenceException and no WaveForm is created.
          return (DdItem)new WaveForm(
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
    CompoundKey waveformAttributeAccessKey = this.BuildCompoundKey(childAttributeAccessKey, parentReferenceIdentifier);
    return (DdItemReferenceIdentifier) new IdedNonValueItemReferenceIdentifier(ItemTypeEnum.WaveForm, waveformAttributeAccessKey);
  }
}
