using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces
{
    /// <summary>
    /// Get Device Type information service result
    /// </summary>
    public class GetDeviceTypeInformationResult
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public GetDeviceTypeInformationResult(Velledex.CCS.Common.Status.Status status, DeviceTypeInformation deviceTypeInformation)
        {
            // No check ties the info to the status here; the contract in the property comment is
            // left to the service that builds the result.
            this.Status = status;
            this.DeviceTypeInformation = deviceTypeInformation;
        }

        /// <summary>
        /// Gets the result status.
        /// </summary>
        public Status.Status Status { get; private set; }

        /// <summary>
        /// Gets the device type information.
        /// Must not be <c>null</c> if <see cref="Status"/> is <see cref="DeviceInformationServiceStatusCode.Success"/>.
        /// May be <c>null</c> if <see cref="Status"/> is <see cref="DeviceInformationServiceStatusCode.NoPath"/>.
        /// </summary>
        public DeviceTypeInformation DeviceTypeInformation { get; private set; }
    }
}
