using Velledex.CCS.Configuration.Interfaces.Items.DDItem;

namespace Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces
{
    /// <summary>
    /// Interface representing the device-specific rule about whether invalid DD items should be added from the device to the information model.
    /// Concrete implementations are expected to examine the version of the device in the DD item for determining whether to make the item available to framework components.
    /// Invalid DD items' attribute values are sanitized (the values are not interpretable by the framework).
    /// </summary>
    /// <remarks>
    /// For example, the convention we plan to use for HART devices is to consume (add to the information model) any *higher* versioned DD items, whether or not they are valid,
    /// based on the presumption that their content is feature-enhanced compatible with older versioned items, there are no removed features in the higher version, etc.
    /// This convention would be followed regardless of whether a higher version item is valid or invalid.
    /// </remarks>
    public interface IValidityRule
    {
        /// <summary>
        /// Whether invalid DD items should be added to the information model.
        /// </summary>
        /// <param name="ddItem">The (invalid) DD item.</param>
        /// <returns>true if the invalid DD item should be added to the information model; false otherwise.</returns>
        bool ShouldAddInvalidItems(DdItem ddItem);
    }
}
