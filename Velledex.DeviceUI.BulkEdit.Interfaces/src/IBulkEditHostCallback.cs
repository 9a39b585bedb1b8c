namespace Velledex.DeviceUI.BulkEdit.Interfaces
{
    /// <summary>
    /// The host side of a bulk-edit renderer (the screen content view model hands itself over as this).
    /// </summary>
    public interface IBulkEditHostCallback
    {
    }
}
