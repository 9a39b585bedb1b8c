/*
 * Notified when minimum or maximum values change; the argument is optional and defaults to null.
 */
namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    public interface IMinMaxChangeCallback
    {
        void MinMaxValueUpdateNotify(object parameters = null);
    }
}
