/*
 * Keys that name a toolbar action on a device screen. Other is 0 and is the default.
 */
namespace Velledex.DeviceScreens.Interfaces
{
	public enum DeviceScreenActionKey
	{
		Other,
		Ok,
		Apply,
		Save,
		Cancel,
		Close,
		Help
	}
}
