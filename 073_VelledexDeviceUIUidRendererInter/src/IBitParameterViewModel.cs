namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// A parameter view model of a single bit of a bit-enumerated value.
    /// </summary>
    public interface IBitParameterViewModel
    {
    }
}
