namespace Velledex.DeviceScreens.Interfaces
{
	/// <summary>
	/// Permission value provided by the ProVox NetConnectivityManager.
	/// User can have write permission on the device/ write permission denied on device or user permission on device is indeterminate or failed to get user device permissions from Operation server.
	/// </summary>
	public enum DevicePermission
	{
		/// <summary>
		/// HasNoPermission is the zero value, so an unset permission denies access.
		/// </summary>
		HasNoPermission,
		Indeterminate,
		HasPermission,
	}
}
