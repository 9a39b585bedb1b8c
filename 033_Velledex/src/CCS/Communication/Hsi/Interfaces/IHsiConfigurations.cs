using Velledex.CCS.HsiServices.Interfaces;
using System;

namespace Velledex.CCS.Communication.Hsi.Interfaces
{
    /// <summary>
    /// This interface differs from IHsiConfigurationFactory in that RemoveConfig returns nothing
    /// and changes are reported through the two events below.
    /// </summary>
    public interface IHsiConfigurations
    {
        /// <summary>
        /// Create new IHsiConfiguration to allow interfacing with the Configuration Data indexer class
        /// </summary>
        IHsiConfiguration CreateConfig(HsiInstanceSpecifier hsiInstanceSpec, HsiConfigurationData hsiConfigurationData);

        /// <summary>
        /// Get the referenced Configuration for a given HSI instance specifier
        /// </summary>
        IHsiConfiguration GetConfig(HsiInstanceSpecifier hsiInstanceSpec);

        /// <summary>
        /// Remove Configuration for a HSI
        /// </summary>
        void RemoveConfig(HsiInstanceSpecifier hsiInstanceSpecifier);

        /// <summary>
        /// This event carries the new configuration so subscribers can attach to it.
        /// </summary>
        event EventHandler<EventArgs<IHsiConfiguration>> HsiConfigurationCreated;
        /// <summary>
        /// This event carries only the specifier, since the configuration has already been removed.
        /// </summary>
        event EventHandler<EventArgs<HsiInstanceSpecifier>> HsiConfigurationRemoved;
    }
}
