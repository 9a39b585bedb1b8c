using Velledex.Utilities.Common.Events;

namespace Velledex.DeviceScreens.ViewModel.Events
{
    /// <summary>
    /// Event is raised when the selected node in navigation tree gets changed.
    /// </summary>
    public class CompareNodeSelectionChangedEvent : CompositePresentationEvent<CompareNodeDetails>
    {
    }
}
