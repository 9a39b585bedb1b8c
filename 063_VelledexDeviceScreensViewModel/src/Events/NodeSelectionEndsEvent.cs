using Velledex.Utilities.Common.Events;

namespace Velledex.DeviceScreens.ViewModel.Events
{
    /// <summary>
    /// Event which is raised when the node selection ends
    /// </summary>
    public class NodeSelectionEndsEvent : CompositePresentationEvent<object>
    {
    }
}
