namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// The view model of a static text item.
    /// </summary>
    public interface ITextViewModel
    {
    }
}
