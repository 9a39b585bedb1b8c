using Velledex.CCS.Common.Status;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceScreens.Common
{
    /// <summary>
    /// Outcome of a save, cancel, sub-window or reset operation, handed to the save/cancel
    /// services when the operation has completed.
    /// </summary>
    public class CancelSaveData : SaveCancelBaseData
    {
        /// <summary>Initializes the outcome of the given save/cancel request (its operation, sub-window and node handler).</summary>
        public CancelSaveData(ISaveCancelData request)
        {
            Operation = request.Operation;
            SubWindowContent = request.SubWindowContent;
            EditableNodeModelHandler = request.EditableNodeModelHandler;
            ServiceReason = request.ServiceReason;
            IsTagChanged = request.IsTagChanged;
        }

        /// <summary>Gets or sets the status the operation returned (its data: the exit-edit-mode results).</summary>
        public Status OperationStatus { get; set; }

        /// <summary>Gets or sets a value indicating whether the operation succeeded.</summary>
        public bool IsSuccessful { get; set; }

        /// <summary>Gets or sets the message shown when the operation failed.</summary>
        public string ErrorMessage { get; set; }

        /// <summary>Gets or sets the error of a failed operation.</summary>
        public IDeviceScreenError Exception { get; set; }
    }
}
