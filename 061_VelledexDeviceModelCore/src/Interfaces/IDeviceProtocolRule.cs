using System.Collections.Generic;

namespace Velledex.DeviceModel.Core.Interfaces
{
    /// <summary>
    /// DeviceTypeRule to construct display menu based on mandatory Root menus.
    /// </summary>
    public interface IDeviceProtocolRule
    {
        /// <summary>
        /// Gets the menu builder process.
        /// </summary>
        /// <returns>List of menu rules for the device specified process</returns>
        Dictionary<IMenuBuilder, List<IMenuRule>> GetMenuBuilderProcess();
    }
}
