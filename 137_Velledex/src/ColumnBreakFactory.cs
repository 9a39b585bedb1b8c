using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// ColumnBreakFactory
/// </summary>
public class ColumnBreakFactory : DdItemProvider
{
    #region Constructor

    /// <summary>
    /// Constructor.
    /// </summary>
    public ColumnBreakFactory()
    {
        // Registers this factory under ItemTypeEnum.ColumnBreak.
        this.SetItemType(ItemTypeEnum.ColumnBreak);
    }

    #endregion

    #region DdItemProvider

    /// <summary>
    /// Makes a ColumnBreak object.
    /// </summary>
    /// <param name="eddServiceReference">an FDI EddServiceReference.</param>
    /// <returns>a DdItem object.</returns>
    public override DdItem CreateDdItem(EddServiceReference eddServiceReference)
    {
        // A column break carries no data, so the service reference is not read.
        return new ColumnBreak();
    }

    /// <summary>
    /// Creates a DdItemReferenceIdentifier.
    /// </summary>
    /// <param name="childAttributeAccessKey">A CompoundKey. This is the fully-qualilfied reference</param>
    /// <param name="parentReferenceIdentifier">The DdItemReferenceIdentifier of the parent</param>
    /// <returns>A one key DdItemReferenceIdentifier.</returns>
    public override DdItemReferenceIdentifier CreateDdItemReferenceIdentifier(
        CompoundKey childAttributeAccessKey,
        ReferenceIdentifier parentReferenceIdentifier)
    {
        // For non item or value objects, a simple itemtype based reference identifier is fine.
        return new ItemKeywordReferenceIdentifier(ItemTypeEnum.ColumnBreak);
    }
    #endregion
}
