using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// Provides access to device screen common functions that Access services provides
    /// </summary>
    public interface IDeviceScreenAccessServices : IDeviceAccessServices
    {
        /// <summary>
        /// Returns a permission string given a permission reason. This is used when a message
        /// is to be displayed as to why a write is not allowed
        /// </summary>
        /// <param name="permissionReason">permission reason of why a write is not allowed</param>
        /// <returns>a permission string give a permission reason</returns>
        string GetPermissionString(DevicePermissionReason permissionReason);
    }
}
