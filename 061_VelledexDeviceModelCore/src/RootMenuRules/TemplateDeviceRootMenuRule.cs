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
    /// sets the menu root for the template device especially for tiled and embedded view
    /// </summary>
    public class TemplateDeviceRootMenuRule : BaseRootMenuRule
    {
        /// <inheritdoc />
        public TemplateDeviceRootMenuRule(ILogger logger)
            : base(LayoutStyle.TileStyle, logger)
        {
            // Template devices only answer the configure menu; the rule uses the offline renderer
            // behavior since no live device is attached.
            RootMenus.Add(DeviceMenu.Configure, "device_root_menu");
        }

        /// <inheritdoc />
        public override MenuSourceType GetMenuType() => MenuSourceType.Device;

        /// <inheritdoc />
        public override IRendererBehavior GetBehavior() => new DefaultOfflineRendererBehavior();
    }
}
