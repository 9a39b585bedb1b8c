/*
 * Opens a device screen from its information and a primary and secondary model provider. Bootstrap
 * produces the creator.
 */
namespace Velledex.DeviceScreens.Interfaces
{
    /// <summary>
    /// Devie screen creator interface.
    /// </summary>
    public interface IDeviceScreenCreator
    {
	   IDeviceScreenCallback OpenDeviceScreen(IDeviceScreenInformation deviceScreenInformation, IDeviceModelProvider modelProvider, IDeviceModelProvider secondaryModelProvider);
    }
}
