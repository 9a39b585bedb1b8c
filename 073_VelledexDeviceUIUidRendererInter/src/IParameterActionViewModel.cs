namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// A parameter's pre-edit, post-edit or refresh action list, as an attribute view model.
    /// </summary>
    public interface IParameterActionViewModel
    {
    }
}
