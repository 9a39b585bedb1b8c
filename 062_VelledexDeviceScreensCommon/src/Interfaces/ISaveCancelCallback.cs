/*
 * Receives screen status, given either as an enum or as a full status, along with busy messages
 * and save/cancel button state. It also receives calls to preprocess, refresh or revert UID
 * renderers.
 */
using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    public interface ISaveCancelCallback
    {
        void UpdateDeviceScreenStatus(DeviceScreenProcessStatusEnum status);

        void UpdateDeviceScreenStatus(DeviceScreenStatus status);

        void UpdateSaveAndCancelButton(bool isEditInProgress);

        void UpdateBusyDeviceScreenMessage(string message);

        void PreprocessUidRenderers();

        void RefreshUidRenderers();

        void RevertUidRenderers();
    }
}
