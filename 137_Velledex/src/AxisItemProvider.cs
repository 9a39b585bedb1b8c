/*
 * Supplies axis items to the DD item framework. The constructor records the Axis item type, and
 * CreateDdItem builds an Axis named by the symbol-name feature of the EDD reference.
 * CreateDdItemReferenceIdentifier joins the parent's access path and the child key through the
 * base BuildCompoundKey.
 */
using System;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Fdi.Core;

public class AxisItemProvider : DdItemProvider
{
    public AxisItemProvider()
    {
        this.SetItemType(ItemTypeEnum.Axis);
    }

    public override DdItem CreateDdItem(EddServiceReference eddServiceReference)
    {
        // The symbol-name feature's value is turned into text and becomes the axis mnemonic.
        string itemMnemonic = eddServiceReference.LookUpFeature(FeatureType.SymbolName).Value.ToString();
        return new Axis(itemMnemonic);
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

        var compoundKey = this.BuildCompoundKey(childAttributeAccessKey, parentReferenceIdentifier);
        // Axis identifiers carry only the item key, with no separate value access key like the one
        // the bit provider adds.
        return new IdedNonValueItemReferenceIdentifier(ItemTypeEnum.Axis, compoundKey);
    }
}
