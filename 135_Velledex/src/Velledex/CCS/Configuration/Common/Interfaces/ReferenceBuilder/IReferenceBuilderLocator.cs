using Velledex.CCS.Common.Data.ReferenceIdentifier;

namespace Velledex.CCS.Configuration.Common.Interfaces.ReferenceBuilder
{
    /// <summary>
    /// Represents a locator, which is able to get an IReferenceBuilder for a given resolvedItemType.
    /// </summary>
    public interface IReferenceBuilderLocator
    {
        /// <summary>
        /// Gets the IReferenceBuilder for a given resolvedItemType.
        /// </summary>
        /// <param name="resolvedItemType">The resolved ItemType to get a IReferenceBuilder for.</param>
        /// <returns>A IReferenceBuilder which supports the given ResolvedItemType.</returns>
        IReferenceBuilder GetReferenceBuilder(ItemTypeEnum resolvedItemType);
    }
}
