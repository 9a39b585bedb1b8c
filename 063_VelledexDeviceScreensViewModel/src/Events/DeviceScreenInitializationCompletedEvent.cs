using Velledex.Utilities.Common.Events;

namespace Velledex.DeviceScreens.ViewModel.Events
{
    /// <summary>
    /// Event to notify that device screen initialization has completed
    /// </summary>
    public class DeviceScreenInitializationCompletedEvent : CompositePresentationEvent<object>
    {
    }
}
