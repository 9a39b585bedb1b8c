/*
 * Creates ValueArray items from service references and builds the identifiers that locate them.
 * Unlike the factories that use only the symbol name, CreateDdItem also reads the item id from the
 * last element of the reference's attribute access key. CreateDdItemReferenceIdentifier wraps the
 * parent-joined key as a non-value identifier.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Fdi.Core;
using System;
using System.Linq;

public class ValueArrayItemFactory : DdItemProvider
{
  public ValueArrayItemFactory()
  {
    this.SetItemType(ItemTypeEnum.ValueArray);
  }

  public override DdItem CreateDdItem(EddServiceReference eddServiceReference)
  {
          // Only the final key element supplies the id. Last throws InvalidOperationException when
          // KeyElements is empty, before any item is made.
          ReferenceIdentifierElement referenceIdentifierElement = eddServiceReference.EddServiceReferenceIdentifier.AttributeAccessKey.KeyElements.Last();
          return (DdItem)new Velledex.CCS.Configuration.Interfaces.Items.DDItem.ValueArray(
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
    CompoundKey valueaAttributeAccessKey = this.BuildCompoundKey(childAttributeAccessKey, parentReferenceIdentifier);
    return (DdItemReferenceIdentifier) new IdedNonValueItemReferenceIdentifier(ItemTypeEnum.ValueArray, valueaAttributeAccessKey);
  }
}
