/*
 * Root-menu rule for wireless devices, using tile-style layout and menus taken from the device. It
 * does not override GetBehavior, unlike the offline and template rules.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceModel.Core.Logging;
using Velledex.DeviceModel.Core.Interfaces;
using Velledex.CCS.Client.Interfaces;

namespace Velledex.DeviceModel.Core.RootMenuRules
{
    /// <summary>
    /// sets the layout style for a wireless menu
    /// </summary>
    public class WirelessRootMenuRule : BaseRootMenuRule
    {
        /// <inheritdoc />
        public WirelessRootMenuRule(ILogger logger)
            : base(LayoutStyle.TileStyle, logger)
        {
            RootMenus.Add(DeviceMenu.ProcessVariables, "process_variables_root_wha_menu");
            RootMenus.Add(DeviceMenu.DeviceDiagnostics, "diagnostic_root_wha_menu");
            // OfflineWirelessRootMenuRule maps ConfigureOffline to this same menu name.
            RootMenus.Add(DeviceMenu.Configure, "device_root_wha_menu");
        }

        /// <inheritdoc />
        public override MenuSourceType GetMenuType() => MenuSourceType.Device;
    }
}
