namespace Velledex.CCS.Common.Data.View
{
    /// <summary>
    /// The view kind implemented by DeviceOfflineView; callers test a view with "is IDeviceOfflineView".
    /// </summary>
    public interface IDeviceOfflineView : IView
    {
    }
}
