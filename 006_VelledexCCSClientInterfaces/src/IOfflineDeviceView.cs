namespace Velledex.CCS.Client.Interfaces
{
    /// <summary>
    /// The offline (stored) configuration of a device, opened read-only; created from a DeviceSpecifier.
    /// </summary>
    public interface IOfflineDeviceView : IView
    {
    }
}
