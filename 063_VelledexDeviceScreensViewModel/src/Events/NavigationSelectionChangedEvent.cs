using Velledex.DeviceScreens.Interfaces;
using Velledex.Utilities.Common.Events;

namespace Velledex.DeviceScreens.ViewModel.Events
{
    /// <summary>
    /// Event which is raised when the navigation tree item changes.
    /// </summary>
    public class NavigationSelectionChangedEvent : CompositePresentationEvent<DeviceMenu>
    {
    }
}
