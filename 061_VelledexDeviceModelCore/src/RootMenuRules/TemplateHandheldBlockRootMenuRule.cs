/*
 * Template variant of the handheld block rule. It narrows the menus to Configure and returns the
 * default offline renderer behavior.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Behaviors;

namespace Velledex.DeviceModel.Core.RootMenuRules
{
    /// <summary>
    /// sets the layout style for handheld blocks
    /// </summary>
    public class TemplateHandheldBlockRootMenuRule : HandheldBlockRootMenuRule
    {
        /// <inheritdoc />
        public TemplateHandheldBlockRootMenuRule(ILogger logger)
            : base(logger)
        {
            // Drops every entry the base constructor registered, so Configure is the only menu
            // this rule maps.
            RootMenus.Clear();
            RootMenus.Add(DeviceMenu.Configure, "DefaultBlockMenu");
        }

        /// <inheritdoc />
        public override IRendererBehavior GetBehavior() => new DefaultOfflineRendererBehavior();
    }
}
