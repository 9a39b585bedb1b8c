using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// Interface for notifying the Main Window.
    /// </summary>
    public interface IDeviceScreenMainWindowCallback
    {
        /// <summary>
        /// To UpdateWindowLabel.
        /// </summary>
        void UpdateWindowLabel();

        /// <summary>
        /// To Activate CopyAll Buttons
        /// </summary>
        /// <param name="isEnabled">true or false</param>
        void ActivateCopyAllButtons(bool isEnabled);

        /// <summary>
        /// To Activate the ActionButtons.
        /// </summary>
        /// <param name="isEnable">true or false</param>
        void ActivateActionButtons(bool isEnable);

        /// <summary>
        /// To update top level menu name
        /// </summary>
        /// <param name="topLevelSelected">selected top level menu name</param>
        /// <param name="deviceMenu">DeviceMenu</param>
        void UpdateTopLevelMenuName(string topLevelSelected, DeviceMenu deviceMenu);

        /// <summary>
        /// To DeviceStatusUpdate.
        /// </summary>
        /// <param name="status">DeviceScreenStatus</param>
        void DeviceStatusUpdate(DeviceScreenStatus status);

        /// <summary>
        /// To get the SaveCancelService.
        /// </summary>
        ISaveCancelServices GetSaveCancelService();
    }
}
