/*
 * Creates Grid items named from their service reference, along with their reference identifiers.
 * CreateDdItem passes the SymbolName feature value, converted to a string, into the Grid
 * constructor. CreateDdItemReferenceIdentifier rejects null keys, combines them through the
 * inherited BuildCompoundKey, and wraps them in an IdedNonValueItemReferenceIdentifier tagged
 * Grid.
 */
using System;

using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Fdi.Core;

public class GridFactory : DdItemProvider
{
    /// <summary>
    /// Constructor for GridFactory.
    /// </summary>
    public GridFactory()
    {
        SetItemType(ItemTypeEnum.Grid);
    }

    public override DdItem CreateDdItem(EddServiceReference eddServiceReference)
    {
        // This is a chain of member accesses, so a null at any step throws NullReferenceException
        // rather than ArgumentNullException.
        return new Grid(eddServiceReference.LookUpFeature(FeatureType.SymbolName).Value.ToString());
    }

    public override DdItemReferenceIdentifier CreateDdItemReferenceIdentifier(CompoundKey childAttributeAccessKey, ReferenceIdentifier parentReferenceIdentifier)
    {
        // The child key is validated first, so when both arguments are null the exception names
        // it.
        if (childAttributeAccessKey == null)
        {
            throw new ArgumentNullException("childAttributeAccessKey");
        }

        if (parentReferenceIdentifier == null)
        {
            throw new ArgumentNullException("parentReferenceIdentifier");
        }

        CompoundKey groupKey = BuildCompoundKey(childAttributeAccessKey, parentReferenceIdentifier);
        return new IdedNonValueItemReferenceIdentifier(ItemTypeEnum.Grid, groupKey);
    }
}
