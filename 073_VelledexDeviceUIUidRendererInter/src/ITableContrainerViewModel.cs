namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// The view model of a table container.
    /// </summary>
    public interface ITableContrainerViewModel
    {
    }
}
