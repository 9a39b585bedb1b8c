using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;

/// <summary>
/// FDI Information Model - Fdi reference validator implementation.
/// </summary>
public class SupportedReferenceFilter : IReferenceValidator
{
    #region Public methods

    /// <summary>
    /// Is the item a Variable, Bit, Menu or Collection
    /// </summary>
    /// <param name="aReference">The reference to check.</param>
    /// <returns>True when the referenced item is supported.</returns>
    public bool IsValidReference(Reference aReference)
    {
        bool canBeSerialized = false;

        // Only Variable, Bit, Menu and Collection items count as supported; any other item kind,
        // and a null item, matches no case and yields false.
        switch (aReference.DdItem)
        {
            case Variable _:
                canBeSerialized = true;
                break;
            case Bit _:
                canBeSerialized = true;
                break;
            case Menu _:
                canBeSerialized = true;
                break;
            case Collection _:
                canBeSerialized = true;
                break;
        }

        return canBeSerialized;
    }

    #endregion
}
