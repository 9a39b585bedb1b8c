/*
 * Root-menu rule for handheld blocks in the offline case. It gives the base rule list-style layout
 * and the logger, reports menus as coming from the source itself, and returns a new default
 * offline renderer behavior on each GetBehavior call.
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
    /// Sets the layout style for handheld blocks taking the offline scenario into account
    /// </summary>
    public class OfflineHandheldBlockRootMenuRule : BaseRootMenuRule
    {
        /// <inheritdoc />
        public OfflineHandheldBlockRootMenuRule(ILogger logger)
            : base(LayoutStyle.ListStyle, logger)
        {
            // This is the only mapping the constructor adds; the block menu name is used for
            // offline configuration.
            RootMenus.Add(DeviceMenu.ConfigureOffline, "DefaultBlockMenu");
        }

        /// <inheritdoc />
        public override MenuSourceType GetMenuType() => MenuSourceType.Self;

        /// <inheritdoc />
        public override IRendererBehavior GetBehavior() => new DefaultOfflineRendererBehavior();
    }
}
