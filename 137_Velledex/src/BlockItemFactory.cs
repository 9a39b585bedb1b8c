using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Fdi.Core;

/// <summary>
///     The DdItemProvider for EddBlock.
/// </summary>
public class BlockItemFactory : DdItemProvider
{
    #region Constructor

    /// <summary>
    ///     Constructor.
    /// </summary>
    public BlockItemFactory()
    {
        // Registers this factory under ItemTypeEnum.Block, the type the base provider dispatches
        // on; the returned identifier also uses Block.
        SetItemType(ItemTypeEnum.Block);
    }

    #endregion

    #region DdItemProvider

    /// <summary>
    /// Makes a Block object.
    /// </summary>
    /// <param name="eddServiceReference">an FDI EddServiceReference.</param>
    /// <returns>a Block.</returns>
    public override DdItem CreateDdItem(EddServiceReference eddServiceReference)
    {
        // Stays null when neither pass finds a matching key element, so a key with no block
        // elements yields a Block built from null.
        string tag = null;

        // Get the set of attribute access key elements with ItemType=Block
        var firstElements = eddServiceReference.EddServiceReferenceIdentifier.AttributeAccessKey.KeyElements
            .Where(
                a => a.ItemType == ItemTypeEnum.Block);

        // Get the Capitalized Casing Version of the set.
        var capitalizedElements = eddServiceReference.EddServiceReferenceIdentifier.AttributeAccessKey
            .KeyElements
            .Where(a => a.ItemType == ItemTypeEnum.Block);

        // The capitalized BLOCK elements are read first so their id forms the prefix; only the
        // last one survives because each pass overwrites the tag.
        var blockElementList = capitalizedElements as IList<ReferenceIdentifierElement> ??
                               capitalizedElements.ToList();

        if (blockElementList.Count() != 0)
        {
            foreach (var blockElement in blockElementList)
            {
                // for each block element generate a block tag
                tag = blockElement.ItemId.ToString(CultureInfo.InvariantCulture) + "_";
            }
        }

        // The Block elements are appended after the prefix, in key order, with no separator
        // between them. Example: a BLOCK element with id 7 and Block elements 3 and 12 give
        // "7_312".
        var referenceIdentifierElements = firstElements is IList<ReferenceIdentifierElement> list
            ? list
            : firstElements.ToList();

        if (referenceIdentifierElements.Count != 0)
        {
            foreach (var blockElement in referenceIdentifierElements)
            {
                // for each block element append its id to the block tag
                tag += blockElement.ItemId.ToString(CultureInfo.InvariantCulture);
            }
        }

        // The tag is the only data carried into the Block, so changing the concatenation order
        // changes how blocks are named.
        return new Block(tag);
    }

    /// <summary>
    /// Creates a DdItemReferenceIdentifier.
    /// </summary>
    /// <param name="childAttributeAccessKey">A CompoundKey. This is the fully-qualilfied reference</param>
    /// <param name="parentReferenceIdentifier">The DdItemReferenceIdentifier of the parent</param>
    /// <returns>An IdedNonValueItemReferenceIdentifier.</returns>
    public override DdItemReferenceIdentifier CreateDdItemReferenceIdentifier(
        CompoundKey childAttributeAccessKey,
        ReferenceIdentifier parentReferenceIdentifier)
    {
        // Both arguments are checked before BuildCompoundKey, which would otherwise receive null.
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
        var ddItemReferenceIdentifier = new IdedNonValueItemReferenceIdentifier(ItemTypeEnum.Block, parentCompoundKey);

        return ddItemReferenceIdentifier;
    }

    #endregion
}
