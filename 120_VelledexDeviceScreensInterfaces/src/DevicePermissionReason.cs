namespace Velledex.DeviceScreens.Interfaces
{
	/// <summary>
	/// Reason value provided by the ProVox NetConnectivityManager.
	/// while calling DeviceSecurity functionality
	/// </summary>
	public enum DevicePermissionReason
	{
		/// <summary>
		/// FailedToGetPermission is zero, so a default reason reads as a failed lookup.
		/// </summary>
		FailedToGetPermission,
		UserHasNoWritePermission,
		UserHasNoReadPermission,
		SisDeviceLock,
		UserHasPermission,
		IsLocked,
	}
}
