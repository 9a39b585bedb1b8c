namespace Velledex.DeviceUI.Actions.Interfaces
{
    /// <summary>
    /// View model of actions run silently: its host window is shown only when the device asks
    /// the user something, and hidden or closed again as the action's state is updated.
    /// </summary>
    public interface IDiscreetActionViewModel : IActionViewModel
    {
    }
}
