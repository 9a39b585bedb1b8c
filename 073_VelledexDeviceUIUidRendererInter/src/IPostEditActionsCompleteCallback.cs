/*
 * Receives the resulting status once post-edit actions have completed.
 */
namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    using CCS.Common.Status;
    using Status = CCS.Common.Status.Status;

    public interface IPostEditActionsCompleteCallback
    {
        void PostEditActionsComplete(Status status);
    }
}
