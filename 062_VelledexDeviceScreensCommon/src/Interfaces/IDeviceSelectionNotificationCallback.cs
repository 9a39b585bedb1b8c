using Velledex.DeviceScreens.Interfaces;
using System.Threading.Tasks;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// This interface call backs for selection change notifications
    /// </summary>
    public interface IDeviceSelectionNotificationCallback
    {
        /// <summary>
        /// Notify change of device selection.
        /// </summary>
        Task NotifySelectionChangedAsync();

        /// <summary>
        /// Get the user selected value from Question popup (Yes scenario).
        /// </summary>
        UserInteractionResult UserSelectedValue();

        /// <summary>
        /// Saves will proceed to set the flag
        /// </summary>
        /// <param name="willProceed">true if no error</param>
        void SaveWillProceed(bool willProceed);

        /// <summary>
        /// SwitchPerspectiveNotify to revert to last node
        /// </summary>
        void RevertToLastSelectedNodeForNodeSelection();

        /// <summary>
        /// Gets whether the last selection change asked the user.
        /// </summary>
        Task<bool> IsDeviceSelectionPopUpDisplayed();

        /// <summary>
        /// Gets the answer of the device pop-up asked on the last selection change: true when it was shown and answered Yes.
        /// </summary>
        Task<bool> ShowDevicePopup();
    }
}
