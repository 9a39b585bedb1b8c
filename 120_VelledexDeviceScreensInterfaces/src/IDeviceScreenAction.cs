namespace Velledex.DeviceScreens.Interfaces
{
	/// <summary>
	/// IDeviceScreenAction is a screen action that is used to make ok, apply, cancel, close enum available on the DeviceScreens toolbar of the device screen it refers to.
	/// </summary>
	public interface IDeviceScreenAction
	{
		/// <summary>
		/// The device screen action name.
		/// </summary>
		string Label { get; }

		/// <summary>
		/// Enables or disables the device screen action.
		/// </summary>
		bool Enable  {get; set;}

		/// <summary>
		/// Handles the device screen action.
		/// </summary>
		void ExecuteAction();

		/// <summary>
		/// Specifies the enum for the action.
		/// </summary>
		DeviceScreenActionKey ActionKey { get; }
	}
}
