/*
 * Adds one display flag to the shared renderer behavior: whether can-transfer buttons are shown.
 * The flag is set once by the constructor into a readonly field and exposed through
 * ShouldShowCanTransferButtons, while the other three flags go unchanged to RendererBehavior.
 */
namespace Velledex.DeviceUI.BulkEdit.Common.Behavior
{
    using Velledex.DeviceUI.UidRenderer.Common.Behaviors;
    using Velledex.DeviceUI.UidRenderer.Interfaces;

    public class BulkEditRendererBehavior : RendererBehavior, IBulkEditRendererBehavior
    {
        private readonly bool shouldShowCanTransferButtons;

        /// <summary>
        /// Gets a value indicating whether the can-transfer buttons are shown.
        /// </summary>
        public bool ShouldShowCanTransferButtons => this.shouldShowCanTransferButtons;

        /// <summary>
        /// The first flag is kept here; the other three go to the base constructor in the same
        /// order. Swapping two bool arguments at a call site still compiles.
        /// </summary>
        public BulkEditRendererBehavior(bool shouldShowCanTransferButtons, bool shouldAllowValueOutOfRangeInputs, bool shouldAllowUserMethodsToRun, bool shouldAllowUipsToRun)
            : base(shouldAllowValueOutOfRangeInputs, shouldAllowUserMethodsToRun, shouldAllowUipsToRun)
        {
            this.shouldShowCanTransferButtons = shouldShowCanTransferButtons;
        }
    }
}
