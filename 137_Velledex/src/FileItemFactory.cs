/*
 * Creates File items named by their service reference, plus matching reference identifiers.
 * CreateDdItem takes the SymbolName feature value as a string and hands it to the File
 * constructor. CreateDdItemReferenceIdentifier rejects null keys, combines them through the
 * inherited BuildCompoundKey, and returns an IdedNonValueItemReferenceIdentifier tagged File.
 */
using System;

using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Fdi.Core;

public class FileItemFactory : DdItemProvider
{
    /// <summary>
    /// Constructor for FileItemFactory.
    /// </summary>
    public FileItemFactory()
    {
        SetItemType(ItemTypeEnum.File);
    }

    public override DdItem CreateDdItem(EddServiceReference eddServiceReference)
    {
        // Dereferencing the service reference, the looked-up feature or its Value throws
        // NullReferenceException if any of them is null.
        return new File(eddServiceReference.LookUpFeature(FeatureType.SymbolName).Value.ToString());
    }

    public override DdItemReferenceIdentifier CreateDdItemReferenceIdentifier(CompoundKey childAttributeAccessKey, ReferenceIdentifier parentReferenceIdentifier)
    {
        // The child key is checked before the parent, so it is named when both arguments are null.
        if (childAttributeAccessKey == null)
        {
            throw new ArgumentNullException("childAttributeAccessKey");
        }

        if (parentReferenceIdentifier == null)
        {
            throw new ArgumentNullException("parentReferenceIdentifier");
        }
        CompoundKey groupKey = BuildCompoundKey(childAttributeAccessKey, parentReferenceIdentifier);
        return new IdedNonValueItemReferenceIdentifier(ItemTypeEnum.File, groupKey);
    }
}
