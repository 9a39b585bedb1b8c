using Velledex.CCS.HsiServices.Interfaces;
using System;

namespace Velledex.CCS.Communication.Hsi.Interfaces
{
    /// <summary>
    /// Read-Only interface for interfacing with the unique dictionary that contains
    /// the config data for a unique Hsi instance
    /// </summary>
    public interface IHsiConfiguration
    {
        /// <summary>
        /// The unique specifier that the HSI instance comes from
        /// </summary>
        HsiInstanceSpecifier HsiInstanceSpec { get; }

        /// <summary>
        /// The indexer class dictionary that has the configuration data
        /// </summary>
        HsiConfigurationData HsiConfigurationData { get; }

        /// <summary>
        /// Update the configuration data for this configuration
        /// </summary>
        void UpdateConfigurationData(HsiConfigurationData configData);

        /// <summary>
        /// Get a value associated with a specific key from the configuration dictionary
        /// </summary>
        /// <param name="key">The key of the value to get from the data dictionary</param>
        /// <param name="defaultValue">A default value of the appropriate type</param>
        /// <returns>The object from the data dictionary associated with the passed in key. If none is found, returns the passed in default object</returns>
        T Get<T>(string key, T defaultValue);

        /// <summary>
        /// Event that gets triggered whenever the config is updated
        /// </summary>
        event EventHandler<EventArgs<IHsiConfiguration>> HsiConfigurationChanged;
    }
}
