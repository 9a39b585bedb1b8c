using Velledex.DeviceScreens.Interfaces;
using Velledex.Utilities.Common.Events;

namespace Velledex.DeviceScreens.ViewModel.Events
{
    /// <summary>
    /// Event to notify that device screen view has been switched
    /// </summary>
    public class DeviceScreenViewSwitchedEvent : CompositePresentationEvent<IDeviceModelProvider>
    {
    }
}
