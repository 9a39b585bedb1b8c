/*
 * Gets a synchronous connection status for a device, identified by its SystemId and its view.
 */
namespace Velledex.DeviceScreens.Interfaces
{
	using Velledex.CCS.Client.Interfaces;
	using Velledex.CCS.Common.Data;

	public interface IDeviceConnectionStatus
	{
		AmsDeviceConnectionStatus GetDeviceConnectionStatus(SystemId SystemId, IView DeviceView);
	}
}
