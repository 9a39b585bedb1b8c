namespace Velledex.DeviceScreens.Interfaces
{
	/// <summary>
	/// Values are explicit, so new members should not renumber existing ones.
	/// </summary>
	public enum DeviceMenu
	{
		ProcessVariables = 0,
		Configure = 1,
		ConfigureOffline = 2,
		DeviceDiagnostics = 3,
		Maintenance = 4,
        Compare = 5,
        ConfigureForBulkTransfer = 6,
		NotDefined = 7,
	}
}
