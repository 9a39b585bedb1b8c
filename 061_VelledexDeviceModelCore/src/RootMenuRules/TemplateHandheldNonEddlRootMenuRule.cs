using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Behaviors;

namespace Velledex.DeviceModel.Core.RootMenuRules
{
    /// <summary>
    /// sets the layout style for handheld non eddl menu
    /// </summary>
    public class TemplateHandheldNonEddlRootMenuRule : HandheldNonEddlRootMenuRule
    {
        /// <inheritdoc />
        public TemplateHandheldNonEddlRootMenuRule(ILogger logger)
            : base(logger)
        {
        }

        /// <inheritdoc />
        public override IRendererBehavior GetBehavior() => new DefaultOfflineRendererBehavior();
    }
}
