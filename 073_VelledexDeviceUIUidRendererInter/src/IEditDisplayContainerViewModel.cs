namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// A container shown in a window of its own (a UID edit display), not laid out in its parent.
    /// </summary>
    public interface IEditDisplayContainerViewModel : IContainerViewModel
    {
    }
}
