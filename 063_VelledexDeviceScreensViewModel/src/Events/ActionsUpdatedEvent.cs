using Velledex.Utilities.Common.Events;

namespace Velledex.DeviceScreens.ViewModel.Events
{
    /// <summary>
    /// Action updated event of peer device
    /// </summary>
    public class ActionsUpdatedEvent : CompositePresentationEvent<ActionsUpdated>
    {
    }
}
