using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Behaviors;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceModel.Core.RootMenuRules
{
    /// <summary>
    /// Menu Rule that holds the Root menu rules for Device Menu
    /// </summary>
    public class DeviceRootMenuRule : BaseRootMenuRule
    {
        /// <summary>
        /// Device Root Menu Rule
        /// </summary>
        public DeviceRootMenuRule(ILogger logger)
            : base(LayoutStyle.Cyvovan, logger)
        {
            // These four are the only kinds this rule accepts. Any other DeviceMenu makes
            // TryGetMenu log a warning and return null.
            this.RootMenus.Add(DeviceMenu.Configure, "device_root_menu");
            this.RootMenus.Add(DeviceMenu.ProcessVariables, "process_variables_root_menu");
            this.RootMenus.Add(DeviceMenu.DeviceDiagnostics, "diagnostic_root_menu");
            this.RootMenus.Add(DeviceMenu.Maintenance, "maintenance_root_menu");
        }


        /// <summary>
        /// Retreives the menu type for a device
        /// </summary>
        /// <returns>Menu source type</returns>
        public override MenuSourceType GetMenuType()
        {
            // These root menus are read from EDDL rather than the base default, DTM.
            return MenuSourceType.Eddl;
        }

        /// <summary>
        /// Retreives the renderer behaviour
        /// </summary>
        /// <returns>Renderer behaviour</returns>
        public override IRendererBehavior GetBehavior()
        {
            // The flags are passed positionally, so their order must match the RendererBehavior
            // constructor.
            return new RendererBehavior(false, true, true);
        }
    }
}
