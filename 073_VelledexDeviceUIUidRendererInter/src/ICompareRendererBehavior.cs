namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// The inherited behaviour applies to the left node. The right node uses its own behaviour.
    /// </summary>
    public interface ICompareRendererBehavior : IRendererBehavior
    {
        /// <summary>
        /// Renderer behavior that is applied to the right node.
        /// </summary>
        IRendererBehavior RightNodeRendererBehavior { get; }
    }
}
