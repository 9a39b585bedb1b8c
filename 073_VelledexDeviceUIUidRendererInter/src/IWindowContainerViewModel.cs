namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// A container shown in a window of its own (a UID window), not laid out in its parent.
    /// </summary>
    public interface IWindowContainerViewModel : IContainerViewModel
    {
    }
}
