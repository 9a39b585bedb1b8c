namespace Velledex.DeviceScreens.Interfaces
{
	/// <summary>
	/// An entry of a device-screen menu (action, method, separator, critical-parameters entry);
	/// readers tell the kinds apart by type.
	/// </summary>
	public interface IMenuItem
	{
	}
}
