using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.Utilities.Common.Events;

namespace Velledex.DeviceScreens.ViewModel.Events
{
    /// <summary>
    /// Event to notify that device node selection has completed
    /// </summary>
    public class DeviceNodeSelectionInitializationCompletedEvent : CompositePresentationEvent<ISelectedNodeInformation>
    {
    }
}
