using Velledex.CCS.HsiServices.Interfaces;

namespace Velledex.CCS.Communication.Hsi.Interfaces
{
    /// <summary>
    /// Factory for providing a singleton reference to managing HSI Configurations based off
    /// of a unique specifier and can be used by IHsiProviders and IHsiComms to get more than
    /// just the passed in configuration.
    /// </summary>
    public interface IHsiConfigurationFactory
    {
        /// <summary>
        /// Add a new config to the repository
        /// </summary>
        IHsiConfiguration AddConfig(HsiInstanceSpecifier hsiInstanceSpec, HsiConfigurationData hsiConfigurationData);

        /// <summary>
        /// Get a config from the repository
        /// </summary>
        IHsiConfiguration GetConfig(HsiInstanceSpecifier hsiInstanceSpec);

        /// <summary>
        /// Remove a config from the repository
        /// </summary>
        /// <returns>True if the removal succeeded, false otherwise</returns>
        bool RemoveConfig(HsiInstanceSpecifier hsiInstanceSpec);

    }
}
