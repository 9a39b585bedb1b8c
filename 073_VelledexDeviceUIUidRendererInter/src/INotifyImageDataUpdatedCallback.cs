/*
 * Receives a notice, with no data, that image data has been updated.
 */
namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    public interface INotifyImageDataUpdatedCallback
    {
        void NotifyImageDataUpdated();
    }
}
