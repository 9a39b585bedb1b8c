/*
 * Callback passed to one CreateActionResponseObject overload; it exposes only Notify.
 */
namespace Velledex.DeviceUI.Actions.Interfaces
{
    public interface IActionResponseObjectCallBack
    {
        void Notify();
    }
}
