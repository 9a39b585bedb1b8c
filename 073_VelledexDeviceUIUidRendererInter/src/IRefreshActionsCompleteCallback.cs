/*
 * Receives the resulting status once refresh actions have completed.
 */
using Status = Velledex.CCS.Common.Status.Status;

namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    public interface IRefreshActionsCompleteCallback
    {
        void RefreshActionsActionsComplete(Status status);
    }
}
