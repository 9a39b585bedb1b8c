using Velledex.Utilities.Common.Events;

namespace Velledex.DeviceScreens.ViewModel.Events
{
    /// <summary>
    /// Event which is raised on pressing CTRL SHIFT key
    /// </summary>
    public class CtrlShiftEvent : CompositePresentationEvent<bool>
    {
    }
}
