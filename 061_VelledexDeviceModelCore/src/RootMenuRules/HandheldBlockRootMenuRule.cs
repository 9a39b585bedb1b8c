using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceModel.Core.RootMenuRules
{
    /// <summary>
    /// Menu Rule that holds the Root menu rules for Handheld Block Menu
    /// </summary>
    public class HandheldBlockRootMenuRule : BaseRootMenuRule
    {
        /// <summary>
        /// Handheld Block Root Menu Rule
        /// </summary>
        public HandheldBlockRootMenuRule(ILogger logger)
            : base(LayoutStyle.Table, logger)
        {
            // All three kinds resolve to the same browse name, so each returns the first group
            // whose name contains "DefaultBlockMenu". MaintenanceMenu is not mapped.
            this.RootMenus.Add(DeviceMenu.Configure, "DefaultBlockMenu");
            this.RootMenus.Add(DeviceMenu.DeviceDiagnostics, "DefaultBlockMenu");
            this.RootMenus.Add(DeviceMenu.ProcessVariables, "DefaultBlockMenu");
        }

        /// <summary>
        /// Retreives the menu type for a device
        /// </summary>
        /// <returns>Menu source type</returns>
        public override MenuSourceType GetMenuType()
        {
            return MenuSourceType.HandHeldMenu;
        }
    }
}
