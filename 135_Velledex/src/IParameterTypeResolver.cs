using Velledex.CCS.Common.Data.ReferenceIdentifier;

/// <summary>
/// Determines whether an item type is a parameter type.
/// </summary>
public interface IParameterTypeResolver
{
    /// <summary>
    /// Returns true when the given item type counts as a parameter type.
    /// </summary>
    bool IsParameterType(ItemTypeEnum itemType);
}
