using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Fdi.Core;
using System;
using System.Linq;

/// <summary>
///     DdItemProvider for a Collection.
/// </summary>
public class CollectionFactory : DdItemProvider
{
    #region Constructor

    /// <summary>
    /// Constructor.
    /// </summary>
    public CollectionFactory()
    {
        // Registers this factory under ItemTypeEnum.Collection.
        this.SetItemType(ItemTypeEnum.Collection);
    }

    #endregion

    #region DdItemProvider

    /// <summary>
    ///     Makes a Collection object.
    /// </summary>
    /// <param name="eddServiceReference">an FDI EddServiceReference.</param>
    /// <returns>a Collection.</returns>
    public override DdItem CreateDdItem(EddServiceReference eddServiceReference)
    {
        // The collection's name is the localized item name; a missing feature or a null value
        // throws.
        return new Collection(eddServiceReference.LookUpFeature(FeatureType.SymbolName).Value.ToString());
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
        // Both arguments are required because the identifier is built from the parent's key
        // extended by the child key.
        if (childAttributeAccessKey == null)
        {
            throw new ArgumentNullException(nameof(childAttributeAccessKey));
        }

        if (parentReferenceIdentifier == null)
        {
            throw new ArgumentNullException(nameof(parentReferenceIdentifier));
        }

        // Build the compound key based on the parent's compound key and the child's object constant string.
        var parentCompoundKey = BuildCompoundKey(childAttributeAccessKey, parentReferenceIdentifier);

        // Create the ReferenceIdentifier based on the ItemType and compound key.
        var ddItemReferenceIdentifier = new IdedNonValueItemReferenceIdentifier(parentCompoundKey.KeyElements.Last().ItemType, parentCompoundKey);

        // Unlike the other factories, the item type comes from the last element of the built key,
        // so a collection reached through another item type is identified by that type. An empty
        // key throws from Last().
        return ddItemReferenceIdentifier;
    }
    #endregion
}
