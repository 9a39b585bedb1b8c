using Velledex.DeviceScreens.Interfaces;
using System.Threading.Tasks;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// Callback to notify view models about on selection change
    /// </summary>
    public interface ICompareDeviceSelectionChangeCallback
    {
        /// <summary>
        /// Notify on device node selection
        /// </summary>
        Task NotifyOnSelectionChangeAsync();

        /// <summary>
        /// Devices content area for messages
        /// </summary>
        void DisplayMessage(IPopUpMessage message);
    }
}
