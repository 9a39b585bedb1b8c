namespace Velledex.CCS.Common.Data.View
{
    /// <summary>
    /// The view kind implemented by DeviceOnlineView; callers test a view with "is IDeviceOnlineView".
    /// </summary>
    public interface IDeviceOnlineView : IView
    {
    }
}
