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
    /// Sets the layout style for a resource menu taking the offline scenario into account
    /// </summary>
    public class OfflineResourceRootMenuRule : BaseRootMenuRule
    {
        /// <inheritdoc />
        public OfflineResourceRootMenuRule(ILogger logger)
            : base(LayoutStyle.TabStyle, logger)
        {
            // Offline resources open straight on the configure menu through the detail view; no
            // default or diagnostic entry exists.
            RootMenus.Add(DeviceMenu.ConfigureOffline, "ResourceConfigureMenu");
        }

        /// <inheritdoc />
        public override MenuSourceType GetMenuType() => MenuSourceType.Resource;

        /// <inheritdoc />
        public override IRendererBehavior GetBehavior() => new DefaultOfflineRendererBehavior();
    }
}
