/*
 * Offline root-menu rule for wireless devices, using tile-style layout and menus taken from the
 * device. GetBehavior creates a new default offline renderer behavior on every call.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceModel.Core.Logging;
using Velledex.DeviceModel.Core.Interfaces;
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Behaviors;

namespace Velledex.DeviceModel.Core.RootMenuRules
{
    /// <summary>
    /// sets the layout style for a wireless menu
    /// </summary>
    public class OfflineWirelessRootMenuRule : BaseRootMenuRule
    {
        /// <inheritdoc />
        public OfflineWirelessRootMenuRule(ILogger logger)
            : base(LayoutStyle.TileStyle, logger)
        {
            // Uses the same menu name that WirelessRootMenuRule maps to Configure, so offline
            // configuration opens that menu.
            RootMenus.Add(DeviceMenu.ConfigureOffline, "device_root_wha_menu");
        }

        /// <inheritdoc />
        public override MenuSourceType GetMenuType() => MenuSourceType.Device;

        /// <inheritdoc />
        public override IRendererBehavior GetBehavior() => new DefaultOfflineRendererBehavior();
    }
}
