/*
 * Supplies bit items. The constructor records the Bit item type, and CreateDdItem wraps the symbol
 * name in square brackets. CreateDdItemReferenceIdentifier builds the item key from parent and
 * child through BuildCompoundKey, then derives a second, value access key from that same key.
 */
using System;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Fdi.Core;

public class BitItemProvider : DdItemProvider
{
    public BitItemProvider()
    {
        this.SetItemType(ItemTypeEnum.Bit);
    }

    public override DdItem CreateDdItem(EddServiceReference eddServiceReference)
    {
        var d = eddServiceReference.LookUpFeature(FeatureType.SymbolName);
        // For a symbol name X the bit is named "[X]"; string.Format writes a null value as an
        // empty string, giving "[]".
        return new Bit(string.Format("[{0}]", d.Value));
    }

    public override DdItemReferenceIdentifier CreateDdItemReferenceIdentifier(CompoundKey childAttributeAccessKey,
                                                                              ReferenceIdentifier
                                                                                  parentReferenceIdentifier)
    {
        if (childAttributeAccessKey == null)
        {
            throw new ArgumentNullException("childAttributeAccessKey");
        }

        if (parentReferenceIdentifier == null)
        {
            throw new ArgumentNullException("parentReferenceIdentifier");
        }

        CompoundKey compoundKey = this.BuildCompoundKey(childAttributeAccessKey,
                                                        parentReferenceIdentifier);
        // Bits are value items, so the identifier holds both the item key and a value access key
        // made from it by ReferenceIdentifierBuilder.
        CompoundKey valueCompoundKey = new ReferenceIdentifierBuilder().MakeValueAccessKey(compoundKey);
        return new IdedValueItemReferenceIdentifier(ItemTypeEnum.Bit, compoundKey, valueCompoundKey);
    }
}
