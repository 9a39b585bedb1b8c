/*
 * Receives error notifications raised by a renderer.
 */
namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    public interface IRendererErrorNotificationCallback
    {
        void OnRendererError(IErrorNotification errorNotification);
    }
}
