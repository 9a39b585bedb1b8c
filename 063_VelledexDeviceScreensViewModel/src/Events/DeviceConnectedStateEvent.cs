using Velledex.Utilities.Common.Events;

namespace Velledex.DeviceScreens.ViewModel.Events
{
    /// <summary>
    /// Event which is raised when the connected state of the device changes; the node selector is
    /// disabled until the node selection ends.
    /// </summary>
    public class DeviceConnectedStateEvent : CompositePresentationEvent<object>
    {
    }
}
