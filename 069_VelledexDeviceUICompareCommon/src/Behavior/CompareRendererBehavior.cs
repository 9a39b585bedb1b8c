/*
 * Extends the renderer behavior with a second behavior for the right-hand node of a comparison;
 * the three permission flags pass unchanged to the base class, and the extra behavior is stored
 * alongside them.
 */
using Velledex.DeviceUI.UidRenderer.Common.Behaviors;
using Velledex.DeviceUI.UidRenderer.Interfaces;


namespace Velledex.DeviceUI.Compare.Common.Behavior
{
    public class CompareRendererBehavior : RendererBehavior, ICompareRendererBehavior
    {
        public IRendererBehavior RightNodeRendererBehavior { get; private set; }

        public CompareRendererBehavior(
            bool shouldAllowValueOutOfRangeInputs,
            bool shouldAllowUserMethodsToRun,
            bool shouldAllowUipsToRun,
            IRendererBehavior rightNodeRendererBehavior)
            : base(shouldAllowValueOutOfRangeInputs, shouldAllowUserMethodsToRun, shouldAllowUipsToRun)
        {
            // Stored without a null check and assigned only here.
            this.RightNodeRendererBehavior = rightNodeRendererBehavior;
        }
    }
}
