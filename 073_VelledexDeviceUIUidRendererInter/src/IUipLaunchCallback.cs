/*
 * Holds the callback through which UIP launches are requested.
 */
namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    public interface IUipLaunchCallback
    {
        IUipLaunchNotificationCallback UipLaunchNotificationCallback { get; set; }
    }
}
