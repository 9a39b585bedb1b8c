namespace Velledex.DeviceUI.UidRenderer.Common.Behaviors
{
    /// <summary>
    /// Renderer behavior for the Default Online renderer (e.g. CCS).
    /// Allows user methods and UIPs.
    /// Does not allow value overrides. 
    /// </summary>
    public class DefaultOnlineRendererBehavior : RendererBehavior    
    {
        /// <summary>
        /// Creates a new instance of <see cref="DefaultOnlineRendererBehavior"/>.
        /// </summary>
        public DefaultOnlineRendererBehavior()
            : base(
            shouldAllowValueOutOfRangeInputs: false,
            shouldAllowUserMethodsToRun: true,
            shouldAllowUipsToRun: true)           
        {
        }
    }
}
