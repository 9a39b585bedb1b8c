/*
 * Handle for an opened device screen. Close reports success as a bool.
 */
namespace Velledex.DeviceScreens.Interfaces
{
	public interface IDeviceScreenCallback
	{
		bool Close();
	}
}
