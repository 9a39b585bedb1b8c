/*
 * Builds plain Reference objects for items that a container addresses by position. The constructor
 * lists the V4 container types, the user interface closure types, and the image and grid types
 * this builder serves. Build checks both arguments and picks an item provider from the item type
 * the reference resolves to. It then reads the Index feature and turns it into a Variable-typed
 * compound key under the parent identifier.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Common.Interfaces.ReferenceBuilder;
using Velledex.CCS.Configuration.Constants;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Fdi.Core;

public class IndexedReferenceBuilder : ReferenceBuilderBase, IIndexedBaseReferenceBuilder, IReferenceBuilder
{
    public IndexedReferenceBuilder(IDdItemProviderLocator ddItemProviderLocator) : base(ddItemProviderLocator)
    {
        // Each entry is a container item type whose child references this builder is registered to
        // build; SetContainerItemTypes receives the whole list at once.
        List<ItemTypeEnum> sourceReferenceItemTypeCollection = new List<ItemTypeEnum>()
        {
            ItemTypeEnum.VariableV4,
            ItemTypeEnum.FileV4,
            ItemTypeEnum.ArrayV4, //:Parameter
            ItemTypeEnum.RecordV4, //:Parameter
            ItemTypeEnum.IndexedArrayV4, //:Parameter
            ItemTypeEnum.MenuV4, //:Parameter
            ItemTypeEnum.ListV4, //:Parameter
            ItemTypeEnum.CommandV4, //:Parameter
            ItemTypeEnum.MethodV4, //:Parameter
            ItemTypeEnum.BlockCharacteristicsV4, //:Parameter
            ItemTypeEnum.CollectionV4, //: Parameter
            ItemTypeEnum.ResponseCodesV4, //: Parameter
            ItemTypeEnum.UserInterfaceClosureParameter, // :Parameter
            ItemTypeEnum.UserInterfaceClosureMethod, // :Parameter
            ItemTypeEnum.UserInterfaceClosureFile, // :Parameter
            ItemTypeEnum.UserInterfaceClosureList, // :Parameter
            ItemTypeEnum.UserInterfaceClosureMenu,
            ItemTypeEnum.ImageV4,
            ItemTypeEnum.GridV4
        };

        SetContainerItemTypes(sourceReferenceItemTypeCollection);
        // Stores the locator in the inherited field that Build reads through
        // this.ddItemProviderLocator.
        this.ddItemProviderLocator = ddItemProviderLocator;
    }

    public override Reference Build(EddServiceReference eddServiceReference, ReferenceIdentifier parentReferenceIdentifier)
    {
        if (eddServiceReference == null)
        {
            throw new ArgumentNullException(nameof(eddServiceReference));
        }

        if (parentReferenceIdentifier == null)
        {
            throw new ArgumentNullException(nameof(parentReferenceIdentifier));
        }

        // The provider follows the referenced item's resolved type. A variable under a menu
        // therefore gets a variable item, not a menu item.
        IDdItemProvider ddItemProvider = ddItemProviderLocator.GetDdItemProvider(eddServiceReference.EddServiceReferenceIdentifier.ResolvedItemType);
        DdItem ddItem = ddItemProvider.CreateDdItem(eddServiceReference);

        // Feature - FDIFeatureObjectIndex.
        uint ddItemIndex = Convert.ToUInt32(eddServiceReference.LookUpFeature(FeatureType.Index).Value);
        // Construct the Key ItemTypeEnum.Variable.
        CompoundKey variableAccessKey = BuildCompoundKey(eddServiceReference, ItemTypeEnum.Variable, ddItemIndex);

        // Only the identifier and the item are kept; no name, help or label is copied onto this
        // Reference.
        return new Reference(ddItemProvider.CreateDdItemReferenceIdentifier(variableAccessKey, parentReferenceIdentifier), ddItem);
    }
}
