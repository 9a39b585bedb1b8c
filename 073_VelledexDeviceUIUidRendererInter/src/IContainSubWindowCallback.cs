/*
 * Shares a settable callback used to report sub-window launches.
 */
namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    public interface IContainSubWindowCallback
    {
        ISubWindowLaunchNotificationCallback SubWindowLaunchNotificationCallback { get; set; }
    }
}
