/*
 * Connection states returned by the connection status lookups. Connected is 0, so a default value
 * reads as Connected.
 */
namespace Velledex.DeviceScreens.Interfaces
{
	public enum AmsDeviceConnectionStatus
	{
		Connected,
		NotConnected,
		NotDetermined,
		InUse,
	}
}
