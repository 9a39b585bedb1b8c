namespace Velledex.DeviceScreens.Interfaces
{
	/// <summary>
	/// The device screen popup result interface.
	/// </summary>
    public interface IDeviceScreenPopUpResult : IPopUpResult
    {
		/// <summary>
		/// Gets or sets the don't show warning dialog.
		/// </summary>
	    bool DontShowWarningDialog { get; set; }
    }
}
