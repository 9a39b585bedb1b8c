using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceModel.Core.Logging;
using Velledex.DeviceModel.Core.Interfaces;
using Velledex.CCS.Client.Interfaces;

namespace Velledex.DeviceModel.Core.RootMenuRules
{
    /// <summary>
    /// overrides rootmenu to platform wha specific menus that can return specific urls
    /// </summary>
    public class OverrideRootMenuRule : BaseRootMenuRule
    {
        /// <inheritdoc />
        public OverrideRootMenuRule(ILogger logger)
            : base(LayoutStyle.TileStyle, logger)
        {
        }

        /// <inheritdoc />
        public override MenuSourceType GetMenuType() => MenuSourceType.Device;
    }
}
