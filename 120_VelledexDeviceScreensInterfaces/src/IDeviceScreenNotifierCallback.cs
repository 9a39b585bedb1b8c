/*
 * Host-side notifications: an update to the high-latency notifier, and a report that a screen has
 * closed with an optional message.
 */
namespace Velledex.DeviceScreens.Interfaces
{
	public interface IDeviceScreenNotifierCallback
	{
		void UpdateHighLatencyNotifier(bool dontShowWarningDialog);

		void DeviceScreenHasClosed(IDeviceScreenCallback closedDeviceScreen, object message = null);
	}
}
