/*
 * Root-menu rule for resource menus, using tab-style layout and menus from the resource. Both
 * layout overrides return tab style without reading the data source or functional group, so UID
 * content cannot switch a resource menu to another layout.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceModel.Core.Logging;
using Velledex.DeviceModel.Core.Interfaces;
using Velledex.CCS.Client.Interfaces;

namespace Velledex.DeviceModel.Core.RootMenuRules
{
    /// <summary>
    /// sets the layout style for resource menus
    /// </summary>
    public class ResourceRootMenuRule : BaseRootMenuRule
    {
        /// <inheritdoc />
        public ResourceRootMenuRule(ILogger logger)
            : base(LayoutStyle.TabStyle, logger)
        {
            // Each DeviceMenu value maps to one resource menu name. TemplateResourceRootMenuRule
            // clears all three entries.
            RootMenus.Add(DeviceMenu.ProcessVariables, "ResourceProcessVariablesMenu");
            RootMenus.Add(DeviceMenu.Configure, "ResourceConfigureMenu");
            RootMenus.Add(DeviceMenu.DeviceDiagnostics, "ResourceDiagnosticsMenu");
        }

        /// <inheritdoc />
        public override MenuSourceType GetMenuType() => MenuSourceType.Resource;

        /// <inheritdoc />
        public override LayoutStyle GetMenuLayoutFromUid(IDeviceDataSource dataSource, ITopLevelFunctionalGroup functionalGroup) => LayoutStyle.TabStyle;

        /// <inheritdoc />
        public override LayoutStyle GetMenuLayout() => LayoutStyle.TabStyle;
    }
}
