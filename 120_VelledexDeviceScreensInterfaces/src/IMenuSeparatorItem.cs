namespace Velledex.DeviceScreens.Interfaces
{
	/// <summary>
	/// A separator between the entries of a device-screen menu.
	/// </summary>
	public interface IMenuSeparatorItem : IMenuItem
	{
	}
}
