using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Fdi.Core;
using System;

/// <summary>
/// DataPointsXValuesFactory
/// </summary>
public class DataPointsXValuesFactory : DdItemProvider
{
    #region Constructor

    /// <summary>
    /// Constructor.
    /// </summary>
    public DataPointsXValuesFactory()
    {
        // Registers this factory under ItemTypeEnum.DataPointsXValues.
        this.SetItemType(ItemTypeEnum.DataPointsXValues);
    }

    #endregion

    #region DdItemProvider

    /// <summary>
    /// Makes a DataPointsXValues object.
    /// </summary>
    /// <param name="eddServiceReference">an FDI EddServiceReference.</param>
    /// <returns>a DdItem.</returns>
    public override DdItem CreateDdItem(EddServiceReference eddServiceReference)
    {
        // The X value list is created empty; the service reference is not read here.
        return new DataPointsXValues();
    }

    /// <summary>
    /// Creates a DdItemReferenceIdentifier.
    /// </summary>
    /// <param name="childAttributeAccessKey">A CompoundKey. This is the fully-qualilfied reference</param>
    /// <param name="parentReferenceIdentifier">The DdItemReferenceIdentifier of the parent</param>
    /// <returns>A three key DdItemReferenceIdentifier.</returns>
    public override DdItemReferenceIdentifier CreateDdItemReferenceIdentifier(
        CompoundKey childAttributeAccessKey,
        ReferenceIdentifier parentReferenceIdentifier)
    {
        // Both arguments are required because the identifier extends the parent's compound key
        // with the child key.
        if (childAttributeAccessKey == null)
        {
            throw new System.ArgumentNullException(nameof(childAttributeAccessKey));
        }

        if (parentReferenceIdentifier == null)
        {
            throw new System.ArgumentNullException(nameof(parentReferenceIdentifier));
        }

        // Build the compound key based on the parent's compound key and the child's object constant string.
        var parentCompoundKey = this.BuildCompoundKey(childAttributeAccessKey, parentReferenceIdentifier);

        // Create the ReferenceIdentifier based on the ItemType and compound key.
        var ddItemReferenceIdentifier = new AttributeKeywordReferenceIdentifier(ItemTypeEnum.DataPointsXValues, parentCompoundKey);

        // An attribute-keyword identifier is used, not an item identifier, so the X values are
        // addressed as an attribute of their parent.
        return ddItemReferenceIdentifier;
    }
    #endregion
}
