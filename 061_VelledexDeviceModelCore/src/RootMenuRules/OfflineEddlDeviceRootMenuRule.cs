using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Behaviors;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceModel.Core.RootMenuRules
{
    /// <summary>
    /// Menu Rule that holds the Root menu rules for Offline eddl Device Menu
    /// </summary>
    public class OfflineEddlDeviceRootMenuRule : BaseRootMenuRule
    {
        /// <summary>
        /// Offline Eddl Device Root Menu Rule
        /// </summary>
        public OfflineEddlDeviceRootMenuRule(ILogger logger)
            : base(LayoutStyle.Cyvovan, logger)
        {
            // Only the offline kind is mapped, under the same browse name the online device rule
            // uses for DeviceMenu.
            this.RootMenus.Add(DeviceMenu.ConfigureOffline, "device_root_menu");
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
            // This uses the offline renderer behaviour instead of the base class's online default.
            return new DefaultOfflineRendererBehavior();
        }
    }
}
