namespace Velledex.DeviceScreens.Interfaces
{
	/// <summary>
	/// Host-side callbacks for a full device screen: toolbar actions, sub windows, message boxes,
	/// errors and status. It declares every member of IDeviceScreenPartialCallBack again instead of
	/// inheriting it, so a signature change in one must be repeated in the other by hand.
	/// Sub-window methods use the screen content as the key. RefocusExistingSubWindow returns false
	/// when that content is not yet open, which tells the caller to open it.
	/// </summary>
	public interface IDeviceScreenFullCallBack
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
		/// Closes the device screen.
		/// </summary>
		void CloseDeviceScreen();

		/// <summary>
		/// Launches the new Device Screen in a sub Window
		/// </summary>
		/// <param name="deviceScreenViewModel">The sub window content</param>
		/// <param name="ownerDeviceScreenViewModel"> The owner device screen view model, showing which device screen has invoked the sub window</param>
		/// <param name="launchItemType"> The launch item type, indicating whether the item is full UID, UIP or Incompatible</param>
		void OpenSubWindow(ISubWindowContent deviceScreenViewModel, IContent ownerDeviceScreenViewModel, LaunchItemType launchItemType);

		/// <summary>
		/// Closes the sub window for the associated Device Screen
		/// </summary>
		/// <param name="deviceScreenViewModel">The sub window content</param>
		void CloseSubWindow(ISubWindowContent deviceScreenViewModel);

		/// <summary>
		/// Closes all the sub windows for the device screens
		/// </summary>
		void CloseAllSubWindows();

		/// <summary>
		/// Re-focus the device screen if it is already open
		/// </summary>
		/// <param name="deviceScreenViewModel">The device screen the requesting device screen wants to navigate to.</param>
		/// <returns>true if and only if the device screen is already open, false otherwise.</returns>
		bool RefocusExistingSubWindow(IContent deviceScreenViewModel);

        /// <summary>
        /// To Display a dialog with the mentioned message
        /// </summary>
        /// <param name="popUpMessage">The message to display.</param>
        /// <returns>The result of the dialog.</returns>
	    IDeviceScreenPopUpResult ShowMessageBox(IPopUpMessage popUpMessage);

	    /// <summary>
	    /// Communicates the Device Screen Error.
	    /// </summary>
	    /// <param name="deviceScreenError">The device screen error</param>
	    void HandleDeviceScreenError(IDeviceScreenError deviceScreenError);

		/// <summary>
		/// Handles the Device Screen Change Status
		/// </summary>
		/// <param name="status">Current Status of DeviceScreen</param>
		void DeviceStatusUpdate(DeviceScreenStatus status);
	}
}
