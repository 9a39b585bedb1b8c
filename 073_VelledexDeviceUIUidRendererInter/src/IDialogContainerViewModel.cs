namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// A container shown in a window of its own (a UID dialog), not laid out in its parent.
    /// </summary>
    public interface IDialogContainerViewModel : IContainerViewModel
    {
    }
}
