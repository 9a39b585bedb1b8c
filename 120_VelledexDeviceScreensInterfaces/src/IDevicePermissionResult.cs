namespace Velledex.DeviceScreens.Interfaces
{
	/// <summary>
	/// The result of a device permission check.
	/// </summary>
	public interface IDevicePermissionResult
	{
		/// <summary>
		/// Gets the permission the user has on the device.
		/// </summary>
		DevicePermission Permission { get; }

		/// <summary>
		/// Gets the reason for the permission.
		/// </summary>
		DevicePermissionReason Reason { get; }
	}
}
