namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// A parameter view model whose value indexes an array or list.
    /// </summary>
    public interface IIndexParameterViewModel
    {
    }
}
