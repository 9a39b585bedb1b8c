/*
 * Mutable holder that pairs a device permission with the reason for it; both properties read and
 * write their backing fields directly, with no checks.
 */
using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceScreens.Common
{
    public class DevicePermissionResult : IDevicePermissionResult
    {
        #region Private Fields
        /// <summary>
        /// Until set, each field holds its enum type's default value.
        /// </summary>
        private DevicePermission _permission;
        private DevicePermissionReason _reason;
        #endregion

        #region IDevicePermissionResult Implementation

        /// <summary>
        /// Permission
        /// </summary>
        public DevicePermission Permission
        {
            get
            {
                return _permission;
            }
            set
            {
                _permission = value;
            }
        }

        /// <summary>
        /// Reason
        /// </summary>
        public DevicePermissionReason Reason
        {
            get
            {
                return _reason;
            }
            set
            {
                _reason = value;
            }
        }

        #endregion
    }
}
