/*
 * Creates record items from a service reference, unlike the action factories, which ignore that
 * reference. The record's name is taken from the SymbolName feature, and its id from the last
 * element of the reference's attribute access key. Identifiers for records use the ided non-value
 * form instead of the attribute-keyword form.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Fdi.Core;
using System;
using System.Linq;



public class RecordItemFactory : DdItemProvider
{
    public RecordItemFactory()
    {
        this.SetItemType(ItemTypeEnum.Record);
    }

    public override DdItem CreateDdItem(EddServiceReference eddServiceReference)
    {
        // Last() takes the final element of the reference's own key, and its ItemId becomes the
        // record's id; an empty key makes Last throw InvalidOperationException.
        ReferenceIdentifierElement referenceIdentifierElement = eddServiceReference.EddServiceReferenceIdentifier.AttributeAccessKey.KeyElements.Last<ReferenceIdentifierElement>();
        // The SymbolName feature value is passed through ToString to give the record's name.
        return (DdItem)new Record(eddServiceReference.LookUpFeature(FeatureType.SymbolName).Value.ToString(), referenceIdentifierElement.ItemId);
    }

    public override DdItemReferenceIdentifier CreateDdItemReferenceIdentifier(
      CompoundKey childAttributeAccessKey,
      ReferenceIdentifier parentReferenceIdentifier)
    {
        if (childAttributeAccessKey == null)
            throw new ArgumentNullException(nameof(childAttributeAccessKey));
        if (parentReferenceIdentifier == null)
            throw new ArgumentNullException(nameof(parentReferenceIdentifier));
        CompoundKey attributeAccessKey = this.BuildCompoundKey(childAttributeAccessKey, parentReferenceIdentifier);
        // Records get an IdedNonValueItemReferenceIdentifier over the merged key, tagged with the
        // same Record type as the constructor.
        return (DdItemReferenceIdentifier)new IdedNonValueItemReferenceIdentifier(ItemTypeEnum.Record, attributeAccessKey);
    }
}
