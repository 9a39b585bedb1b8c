namespace Velledex.CCS.Client.Interfaces
{
    /// <summary>
    /// The offline (stored) configuration of a device opened for editing; created from a DeviceSpecifier.
    /// </summary>
    public interface IOfflineDeviceEditView : IView
    {
    }
}
