using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// ConstantItemFactory
/// </summary>
public class ConstantItemFactory : DdItemProvider
{
    #region Constructor

    /// <summary>
    /// Constructor.
    /// </summary>
    public ConstantItemFactory()
    {
        // Registers this factory under ItemTypeEnum.Constant.
        this.SetItemType(ItemTypeEnum.Constant);
    }

    #endregion

    #region DdItemProvider

    /// <summary>
    /// Makes a ConstantItem object.
    /// </summary>
    /// <param name="eddServiceReference">an FDI EddServiceReference.</param>
    /// <returns>a DdItem.</returns>
    public override DdItem CreateDdItem(EddServiceReference eddServiceReference)
    {
        // The raw item value is passed through as an object with no conversion, so its runtime
        // type is whatever the service supplies.
        return new ConstantItem(
                eddServiceReference.LookUpFeature(FeatureType.Value).Value as object);
    }

    /// <summary>
    /// Creates a DdItemReferenceIdentifier.
    /// </summary>
    /// <param name="childAttributeAccessKey">A CompoundKey. This is the fully-qualilfied reference</param>
    /// <param name="parentReferenceIdentifier">The DdItemReferenceIdentifier of the parent</param>
    /// <returns>A ConstantItemReferenceIdentifier</returns>
    public override DdItemReferenceIdentifier CreateDdItemReferenceIdentifier(
        CompoundKey childAttributeAccessKey,
        ReferenceIdentifier parentReferenceIdentifier)
    {
        // Both arguments are ignored; every constant gets an identical identifier, so the
        // identifier alone cannot tell two constants apart.
        return new ConstantItemReferenceIdentifier();
    }
    #endregion
}
