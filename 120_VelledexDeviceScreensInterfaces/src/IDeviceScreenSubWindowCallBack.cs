namespace Velledex.DeviceScreens.Interfaces
{
	/// <summary>
	/// Callbacks from a sub window to its device screen. Errors are reported and cleared through
	/// separate methods, each given the error object.
	/// </summary>
	public interface IDeviceScreenSubWindowCallBack 
	{
		/// <summary>
		/// Updates the device screen actions on the DeviceScreens toolbar
		/// that the current device screen refers to.
		/// </summary>
		void UpdateDeviceScreenActions();

		/// <summary>
		/// Handles the Device Screen Change Status
		/// </summary>
		/// <param name="status">Current Status of DeviceScreen</param>
		void DeviceStatusUpdate(DeviceScreenStatus status);

		/// <summary>
		/// Handles the Device Screen Error.
		/// </summary>
		/// <param name="deviceScreenError">The Device Screen Error.</param>
		void HandleDeviceScreenError(IDeviceScreenError deviceScreenError);

		/// <summary>
		/// Clears the Device Screen Error.
		/// </summary>
		/// <param name="deviceScreenError">The Device Screen Error.</param>
		void HandleClearDeviceScreenError(IDeviceScreenError deviceScreenError);
	}
}
