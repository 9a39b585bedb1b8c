using Velledex.CCS.Common.Status;

namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    using Status = CCS.Common.Status.Status;

    /// <summary>
    /// This interface defines the callback for pre edit actions completed.
    /// </summary>
    public interface IPreEditActionsCompleteCallback
    {
        /// <summary>
        /// Receives the status once pre edit actions finish; use it to decide whether editing can
        /// go on.
        /// </summary>
        void PreEditActionsComplete(Status status);
    }
}
