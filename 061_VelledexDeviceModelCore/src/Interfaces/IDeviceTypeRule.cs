using System.Collections.Generic;
using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceModel.Core.Interfaces
{
    /// <summary>
    /// DeviceTypeRule to construct display menu based on mandatory Root menus.
    /// </summary>
    public interface IDeviceTypeRule
    {
        /// <summary>
        /// Gets the custom device menus.
        /// </summary>
        /// <returns>List of root menus which can be based on the device type or external protocols</returns>
        List<DeviceMenu> GetMenus();

        /// <summary>
        /// Determines whether action button is visible for the device type or protocol
        /// </summary>
        /// <returns> If true action button will be visible otherwise not</returns>
        bool IsActionButtonVisible();

        /// <summary>
        /// Determines wether to display e-signature button
        /// </summary>
        /// <returns>If true the e-signature button will be displayed otherwise not</returns>
        bool CanDisplayESignature();
    }
}
