using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// ChartFactory
/// </summary>
public class ChartFactory : DdItemProvider
{
    #region Constructor

    /// <summary>
    /// Constructor.
    /// </summary>
    public ChartFactory()
    {
        // Registers this factory under ItemTypeEnum.Chart, matching the type used for the
        // identifier below.
        this.SetItemType(ItemTypeEnum.Chart);
    }

    #endregion

    #region DdItemProvider

    /// <summary>
    /// Makes a Chart object.
    /// </summary>
    /// <param name="eddServiceReference">an FDI EddServiceReference.</param>
    /// <returns>a DdItem.</returns>
    public override DdItem CreateDdItem(EddServiceReference eddServiceReference)
    {
        // The chart's name is the localized item name; a missing feature or a null value throws
        // here rather than producing an unnamed chart.
        return new Chart(eddServiceReference.LookUpFeature(FeatureType.SymbolName).Value.ToString());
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
        // Both arguments are required because the identifier is built from the parent's compound
        // key extended by the child key.
        if (childAttributeAccessKey == null)
        {
            throw new System.ArgumentNullException(nameof(childAttributeAccessKey));
        }

        if (parentReferenceIdentifier == null)
        {
            throw new System.ArgumentNullException(nameof(parentReferenceIdentifier));
        }

        // Build the compound key based on the parent's compound key and the child's object constant string.
        var parentCompoundKey = BuildCompoundKey(childAttributeAccessKey, parentReferenceIdentifier);

        // Create the ReferenceIdentifier based on the ItemType and compound key.
        var ddItemReferenceIdentifier = new IdedNonValueItemReferenceIdentifier(ItemTypeEnum.Chart, parentCompoundKey);

        // The identifier type is fixed to Chart regardless of what the compound key contains.
        return ddItemReferenceIdentifier;
    }

    #endregion
}
