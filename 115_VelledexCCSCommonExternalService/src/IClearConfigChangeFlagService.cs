using System;

namespace Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces
{
    /// <summary>
    /// Interface for services enabling the clearing of the device configuration change bit.
    /// </summary>
    public interface IClearConfigChangeFlagService
    {
        /// <summary>
        /// Event that clients use to request that the SyncService clear the device configuration change bit.
        /// </summary>
        event Action<ClearConfigChangeFlagRequestedEventArgs> NotifyClearConfigChangeFlagRequested;

        /// <summary>
        /// Gets whether a request to clear the system's device configuration change bit is permitted.
        /// </summary>
        GetClearConfigChangeBitPermitResult GetClearConfigChangeBitPermit(GetClearConfigChangeBitPermitSpecifier specifier);
    }
}
