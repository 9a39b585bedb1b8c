namespace Velledex.DeviceScreens.Interfaces
{
	/// <summary>
	/// Subset of IDeviceScreenFullCallBack without sub windows, message boxes or refocusing. The
	/// members are declared again, not inherited, so keep their signatures in step with the full
	/// callback by hand.
	/// </summary>
	public interface IDeviceScreenPartialCallBack
	{
		/// <summary>
		/// Toggles Copy All To Right and Copy All to Left Global Actions
		/// </summary>
		/// <param name="isCopyAllToLeftAndCopyAllToRightEnable">If set to <c>true</c> then enable copy all to left and copy all to right global actions else disable them.</param>
		void EnableCopyAllToLeftAndCopyAllToRight(bool isCopyAllToLeftAndCopyAllToRightEnable);

		/// <summary>
		/// Enables or disables the Save and Cancel Global Actions on the toolbar.
		/// </summary>
		/// <param name="isSaveCancelEnable">A value indicating whether the Save and Cancel Global Actions are to be enabled or disabled.</param>
		void EnableSaveAndCancel(bool isSaveCancelEnable);

		/// <summary>
		/// Communicates the Device Screen Error.
		/// </summary>
		/// <param name="deviceScreenError">The device screen error</param>
		void HandleDeviceScreenError(IDeviceScreenError deviceScreenError);

		/// <summary>
		/// Closes the device screen.
		/// </summary>
		void CloseDeviceScreen();

		/// <summary>
		/// Handles the Device Screen Change Status
		/// </summary>
		/// <param name="status">Current Status of DeviceScreen</param>
		void DeviceStatusUpdate(DeviceScreenStatus status);
	}
}
