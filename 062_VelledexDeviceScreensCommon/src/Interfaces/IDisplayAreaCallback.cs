using Velledex.DeviceScreens.Interfaces;
using System.Collections.Generic;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// Interface for communication between the DisplayArea and the DeviceScreen ViewModel.
    /// </summary>
    public interface IDisplayAreaCallback
    {
        /// <summary>
        /// Update the device screen view model rendered errors to the display.
        /// </summary>
        void UpdateRendererErrorList(List<IDeviceScreenError> rendererErrors);

        /// <summary>
        /// Update the device screen status on the device screen view model.
        /// </summary>
        void UpdateDeviceScreenStatus(DeviceScreenStatus status);

        /// <summary>
        /// To update topLevelSelectedMenu name.
        /// </summary>
        /// <param name="toplevelSelectedMenu">top level selected menu name</param>
        /// <param name="deviceMenu">device Menu</param>
        void UpdateTopLevelMenuName(string toplevelSelectedMenu, DeviceMenu deviceMenu);
    }
}
