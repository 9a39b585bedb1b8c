using System.Collections.Generic;
using Velledex.CCS.Common.Data;

namespace Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces
{
    /// <summary>
    /// Interface representing a service through which to request information about collections of devices.
    /// </summary>
    public interface IDeviceCollectionService
    {
        /// <summary>
        /// Gets the system IDs of all devices.
        /// </summary>
        /// <returns>The list of all devices' system IDs. Must not be <c>null</c>.</returns>
        IEnumerable<SystemId> GetAllSystemIds();
    }
}
