/*
 * Template variant of the resource rule. It keeps tab-style layout and the resource menu source,
 * maps only Configure, and returns the default offline renderer behavior.
 */
using Velledex.DeviceScreens.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Behaviors;

namespace Velledex.DeviceModel.Core.RootMenuRules
{
    /// <summary>
    /// sets the layout style for resource menus
    /// </summary>
    public class TemplateResourceRootMenuRule : ResourceRootMenuRule
    {
        /// <inheritdoc />
        public TemplateResourceRootMenuRule(ILogger logger)
            : base(logger)
        {
            // Removes the three mappings ResourceRootMenuRule added, including its own Configure
            // entry, before Configure is added again.
            RootMenus.Clear();
            RootMenus.Add(DeviceMenu.Configure, "ResourceConfigureMenu");
        }

        /// <inheritdoc />
        public override IRendererBehavior GetBehavior() => new DefaultOfflineRendererBehavior();
    }
}
