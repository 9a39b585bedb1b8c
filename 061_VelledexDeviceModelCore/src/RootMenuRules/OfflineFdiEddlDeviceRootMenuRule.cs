using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Behaviors;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceModel.Core.RootMenuRules
{
    /// <summary>
    /// Menu Rule that holds the Root menu rules for Offline fdi eddl Device Menu
    /// </summary>
    public class OfflineFdiEddlDeviceRootMenuRule : BaseRootMenuRule
    {
        /// <summary>
        /// Offline Fdi Device Root Menu Rule
        /// </summary>
        public OfflineFdiEddlDeviceRootMenuRule(ILogger logger)
            : base(LayoutStyle.Cyvovan, logger)
        {
            // This uses its own browse name, not "device_root_menu". With the base class's
            // substring matching, it only finds a group whose name contains "offline_root_menu".
            this.RootMenus.Add(DeviceMenu.ConfigureOffline, "offline_root_menu");
        }

        /// <summary>
        /// Retreives the menu type for a device
        /// </summary>
        /// <returns>Menu source type</returns>
        public override MenuSourceType GetMenuType()
        {
            return MenuSourceType.Eddl;
        }

        /// <summary>
        /// Retreives the renderer behaviour
        /// </summary>
        /// <returns>Renderer behaviour</returns>
        public override IRendererBehavior GetBehavior()
        {
            // This is the FDI-specific offline behaviour, so it differs from the plain offline
            // EDDL rule only in rendering and in root name.
            return new FdiOfflineRendererBehavior();
        }
    }
}
