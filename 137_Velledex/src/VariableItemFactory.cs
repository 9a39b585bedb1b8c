/*
 * Creates Variable items and identifiers that address both attributes and value. CreateDdItem
 * pairs the symbol-name text with the id from the last attribute-key element.
 * CreateDdItemReferenceIdentifier adds a value access key derived from the joined attribute key.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Fdi.Core;
using System;
using System.Linq;

public class VariableItemFactory : DdItemProvider
{
  public VariableItemFactory()
  {
    this.SetItemType(ItemTypeEnum.Variable);
  }

  public override DdItem CreateDdItem(EddServiceReference eddServiceReference)
  {
          // Last throws InvalidOperationException if KeyElements is empty, so no Variable is made
          // in that case.
          ReferenceIdentifierElement referenceIdentifierElement = eddServiceReference.EddServiceReferenceIdentifier.AttributeAccessKey.KeyElements.Last();
          return (DdItem)new Variable(
          eddServiceReference.LookUpFeature(FeatureType.SymbolName).Value.ToString(), 
          referenceIdentifierElement.ItemId);
  }

  public override DdItemReferenceIdentifier CreateDdItemReferenceIdentifier(
    CompoundKey childAttributeAccessKey,
    ReferenceIdentifier parentReferenceIdentifier)
  {
    if (childAttributeAccessKey == null)
      throw new ArgumentNullException(nameof (childAttributeAccessKey));
    if (parentReferenceIdentifier == null)
      throw new ArgumentNullException(nameof (parentReferenceIdentifier));
    CompoundKey variableAttributeAccessKey = this.BuildCompoundKey(childAttributeAccessKey, parentReferenceIdentifier);
    // The value key is derived from the already-joined attribute key, so BuildCompoundKey must run
    // first. Both keys then go into an IdedValueItemReferenceIdentifier.
    CompoundKey variableValueAccessKey = new ReferenceIdentifierBuilder().MakeValueAccessKey(variableAttributeAccessKey);
    return (DdItemReferenceIdentifier) new IdedValueItemReferenceIdentifier(ItemTypeEnum.Variable, variableAttributeAccessKey, variableValueAccessKey);
  }
}
