namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// This defines an item's behavior.
    /// </summary>
    public interface IItemBehavior
    {
        /// <summary>
        /// Pushes the renderer-wide behavior flags down to an item so it can adjust what it allows.
        /// </summary>
        void UpdateBehavior(IRendererBehavior rendererBehavior);
    }
}
