using Velledex.CCS.Common.Data;

namespace Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces
{
    /// <summary>
    /// Interface to provide access to DD item values for parameters.
    /// For parameters under revision management, the values are the default values at the specified system ID, not the values of the default parameter values).
    /// </summary>
    public interface IDdParamValueProvider
    {
        /// <summary>
        /// Adds a parameter value.
        /// </summary>
        /// <param name="systemId">The system identifier.</param>
        /// <param name="itemId">The item ID of the parameter DD item.</param>
        /// <param name="value">The value.</param>
        void AddParameter(SystemId systemId, uint itemId, object value);

        /// <summary>
        /// Gets whether the provider can provide an item value for the specified DD item.
        /// </summary>
        /// <param name="systemId">The system identifier.</param>
        /// <param name="itemId">The item ID of the parameter DD item.</param>
        /// <returns>true if the provider can provide the item value; false otherwise.</returns>
        bool CanRead(SystemId systemId, uint itemId);

        /// <summary>
        /// Reads the parameter value.
        /// </summary>
        /// <param name="systemId">The system identifier.</param>
        /// <param name="itemId">The item ID of the parameter DD item.</param>
        /// <returns>The read parameter value. May be <c>null</c>.</returns>
        object ReadParamValue(SystemId systemId, uint itemId);
    }
}
