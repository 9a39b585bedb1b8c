using Velledex.CCS.Common.Data;

namespace Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces
{
    /// <summary>
    /// Interface representing a service through which to request information about devices.
    /// </summary>
    public interface IDeviceInformationService
    {
        /// <summary>
        /// Gets the communication protocol by which a device is accessed.
        /// </summary>
        /// <param name="systemId">The system ID of the device.</param>
        /// <returns>The device protocol along with an indication of whether the system ID references a valid device path.</returns>
        GetProtocolResult GetProtocol(SystemId systemId);

        /// <summary>
        /// Gets the device type information.
        /// </summary>
        /// <param name="systemId">The system ID.</param>
        /// <returns>The device type information along with an indication of whether the system ID references a valid device path.</returns>
        GetDeviceTypeInformationResult GetDeviceTypeInformation(SystemId systemId);
    }
}
