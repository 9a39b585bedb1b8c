using Velledex.CCS.Common.Data.ReferenceIdentifier;

namespace Velledex.CCS.Configuration.Common.Interfaces.ReferenceBuilder
{
    /// <summary>
    /// Represents a locator, which is able to get an IDdItemProvider for a given resolvedItemType.
    /// </summary>
    public interface IDdItemProviderLocator
    {
        /// <summary>
        /// Gets the IDdItemProvider for a given resolvedItemType.
        /// </summary>
        /// <param name="resolvedItemType">The resolved ItemType to get a IDdItemProvider for.</param>
        /// <returns>A IDdItemProvider which supports the given ResolvedItemType.</returns>
        IDdItemProvider GetDdItemProvider(ItemTypeEnum resolvedItemType);
    }
}
