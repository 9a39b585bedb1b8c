namespace Velledex.DeviceUI.UidRenderer.Common.Interfaces
{
    /// <summary>
    /// Marks a finite state machine of the renderer (such as the cell analyzer of the layout).
    /// </summary>
    public interface IFiniteStateMachine
    {
    }
}
