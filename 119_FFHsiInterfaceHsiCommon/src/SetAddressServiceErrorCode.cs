/*
 * Result codes for changing a device's node address, each with Description text. 0 is success, and
 * each failure has its own negative value from -1 to -10.
 */
using System.ComponentModel;

namespace FFHsiInterface.Hsi.Common
{
    public enum SetAddressServiceErrorCode {
        [Description("OK / execution finished successfully")]
        Success = 0,

        [Description("SetAddress Failed / cancelled by caller")]
        FailedCancelled = -1,

        /// <summary>
        /// Unlike the other codes here, CallFailed concerns the service ID, not the address change.
        /// </summary>
        [Description("Call Failed / unknown service ID")]
        CallFailed = -2,

        [Description("SetAddress Failed / not initialized")]
        FailedNotInitialized = -3,

        [Description("SetAddress Failed / not connected to a network")]
        FailedNotConnected = -4,

        [Description("SetAddress Failed / no device found responding to old address")]
        FailedNoDeviceFound = -5,

        [Description("SetAddress Failed / duplicate address error")]
        FailedDuplicateAddress = -6,

        [Description("SetAddress Failed / device did not accept new address")]
        FailedNewAddressNotAccepted = -7,

        [Description("SetAddress Failed / invalid old address")]
        FailedInvalidOldAddress = -8,

        [Description("SetAddress Failed / invalid new address")]
        FailedInvalidNewAddress = -9,

        /// <summary>
        /// An address change is refused while the device is in connected status.
        /// </summary>
        [Description("SetAddress Failed / not possible in status connected")]
        FailedDeviceConnected = -10

    }
}
