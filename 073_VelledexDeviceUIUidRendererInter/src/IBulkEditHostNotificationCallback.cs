/*
 * Gives a bulk-edit host the callback to use for is-marked-for-transfer parameters.
 */
namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    public interface IBulkEditHostNotificationCallback
    {
        void UpdateBulkEditParameterHostCallBack(IIsMarkedForTransferParameterHostCallback isMarkedForTransferParameterHostCallback);
    }
}
