namespace Velledex.DeviceScreens.Interfaces
{
	/// <summary>
	/// Indicates the ErrorBar display type based on which menu is active.
	/// When Error display type is AlwaysOn, the error will show in error bar irrespective of menu type.
	/// </summary>
	public enum ErrorDisplayType
	{
		/// <summary>
		/// AlwaysOn is zero, so an unset display type shows on every menu.
		/// </summary>
		AlwaysOn = 0,
		MenuSpecific = 1,
		Popup = 2,
		ErrorBar = 3,
		EventLogAndLogger = 4,
		ShowBoth = 5,
		MessageWithDetails,
		UserVisible,
		Normal,
		ErrorMessage,
	}
}
