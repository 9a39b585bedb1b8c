namespace Velledex.DeviceScreens.Interfaces
{
	/// <summary>
	/// Device Screen Error can have any of the following dispositions.
	/// </summary>
	public enum ErrorDisposition
	{
		/// <summary>
		/// Critical is zero, so an unset disposition reads as Critical.
		/// </summary>
		Critical = 0,
		ShowAsDialog = 1,
		ShowToErrorBar = 2,
		Log = 3,
		Clear = 4,
		ReThrow = 5,
		Terminate = 6,
		ReloadScreen = 7,
		Warning = 8,
		Block = 9,
		CanReThrow,
		CanRetry,
		CloseSafely,
		Continue,
		Halt,
		LogAndPopUp,
		NOTIFY_USER_ONLY,
		Notify,
		OperationNoLongerAvailable,
		Retry,
		ReturnToDeviceScreen,
		DisplayUnhandledErrorText,
		DisplayTimeExceptionText,
		ApplicationException,
		ContinueWithoutPropagation,
		Recovered,
		Recoverable,
	}
}
