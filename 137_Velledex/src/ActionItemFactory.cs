using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Creates items for creating actions.
/// </summary>
public class ActionItemFactory : DdItemProvider
{
    /// <summary>
    /// Initializes an instance of the class.
    /// </summary>
    public ActionItemFactory()
    {
        // This registers the factory under ItemTypeEnum.Action, the key DdItemProviderLocator uses
        // to find it.
        this.SetItemType(ItemTypeEnum.Action);
    }

    /// <summary>
    /// Creates the concrete dd item.
    /// </summary>
    /// <param name="eddServiceReference">The edd service reference.</param>
    /// <returns>The new action.</returns>
    public override DdItem CreateDdItem(EddServiceReference eddServiceReference)
    {
        // The action is named by the Symbol feature's value converted to text.
        return new Action((string) (eddServiceReference.LookUpFeature(FeatureType.SymbolName).Value).ToString());
    }

    /// <summary>
    /// Gets the reference identifier for a given identified attribute.
    /// </summary>
    /// <param name="childAttributeAccessKey">The child attribute key.</param>
    /// <param name="parentReferenceIdentifier">The parent reference identifier.</param>
    /// <returns>A new item reference identifier.</returns>
    public override DdItemReferenceIdentifier CreateDdItemReferenceIdentifier(CompoundKey childAttributeAccessKey, ReferenceIdentifier parentReferenceIdentifier)
    {
        if (childAttributeAccessKey == null)
            throw new System.ArgumentNullException("childAttributeAccessKey");
        if (parentReferenceIdentifier == null)
            throw new System.ArgumentNullException("parentReferenceIdentifier");
        // The compound key combines the child access key with the parent identifier, so both are
        // checked for null first.
        var cdiInstance = this.BuildCompoundKey(childAttributeAccessKey, parentReferenceIdentifier);
        // The identifier is always typed as Action, whatever the parent's type is.
        return new IdedNonValueItemReferenceIdentifier(ItemTypeEnum.Action, cdiInstance);
    }
}
