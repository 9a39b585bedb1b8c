namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// interface to proved default label for container view models.
    /// </summary>
    public interface IContainerDefaultLabelProvider
    {
        /// <summary>
        /// get default label
        /// </summary>
        /// <returns></returns>
        string GetDefaultLabel();
    }
}
