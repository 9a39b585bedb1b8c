namespace Velledex.DeviceScreens.Interfaces
{
    using System.Threading.Tasks;

    using Velledex.CCS.Common.Data;

    /// <summary>
    /// Asynchronous lookup by system id. Forcing the status is off unless the caller passes true.
    /// </summary>
    public interface IDeviceConnectionStatusServiceAdministrator
    {
        /// <summary>
        /// Gets the device connection status based on SystemId
        /// </summary>
        Task<AmsDeviceConnectionStatus> GetDeviceConnectionStatus(SystemId systemId, bool forceGetStatus = false);
    }
}
