using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Fdi.Core;
using System;

/// <summary>
/// TemplateFactory
/// </summary>
public class TemplateFactory : DdItemProvider
{
    #region Constructor

    /// <summary>
    /// Constructor
    /// </summary>
    public TemplateFactory()
    {
        // Registers this factory under ItemTypeEnum.Template, the item type the engine resolves templates to.
        this.SetItemType(ItemTypeEnum.Template);
    }

    #endregion

    #region DdItemProvider

    /// <summary>
    /// Makes a DdTemplate Object.
    /// </summary>
    /// <param name="eddServiceReference">an FDI EddServiceReference.</param>
    /// <returns>a DdItem.</returns>
    public override DdItem CreateDdItem(EddServiceReference eddServiceReference)
    {
        // The template's name is the localized item name; a missing feature or a null value
        // throws.
        return new DdTemplate(eddServiceReference.LookUpFeature(FeatureType.SymbolName).Value.ToString());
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
            throw new ArgumentNullException(nameof(childAttributeAccessKey));
        }

        if (parentReferenceIdentifier == null)
        {
            throw new ArgumentNullException(nameof(parentReferenceIdentifier));
        }

        // Build the compound key based on the parent's compound key and the child's object constant string.
        var parentCompoundKey = this.BuildCompoundKey(childAttributeAccessKey, parentReferenceIdentifier);

        // Create the ReferenceIdentifier based on the ItemType and compound key.
        var ddItemReferenceIdentifier = new IdedNonValueItemReferenceIdentifier(ItemTypeEnum.Block, parentCompoundKey);

        // The identifier carries ItemTypeEnum.Block, not DdTemplate, so anything matching
        // identifiers by item type sees this template as a block.
        return ddItemReferenceIdentifier;
    }
    #endregion
}
