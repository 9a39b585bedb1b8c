/*
 * Receives notice that a menu item's launch has completed.
 */
namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    public interface IMenuItemCallback
    {
        void OnLaunchCompleted();
    }
}
