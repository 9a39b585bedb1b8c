namespace Velledex.DeviceUI.UidRenderer.Common.Behaviors
{
    /// <summary>
    /// Renderer behavior for the FDI offline renderer.
    /// Supports user methods, doesn't allow UIPs.
    /// Allows out of ranged display values to be input. 
    /// </summary>
    public class FdiOfflineRendererBehavior : RendererBehavior
    {
        /// <summary>
        /// Creates a new instance of <see cref="FdiOfflineRendererBehavior"/>.
        /// </summary>
        public FdiOfflineRendererBehavior()
            : base(
            shouldAllowValueOutOfRangeInputs: true,
            shouldAllowUserMethodsToRun: true,
            shouldAllowUipsToRun: false)
        {
        }
    }
}
