namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// This represents the layout manager factory.
    /// </summary>
    public interface ILayoutManagerFactory
    {
        /// <summary>
        /// This creates a new layout manager.
        /// </summary>
        ILayoutManager<ILayoutItem> CreateLayoutManager(ILayoutRule layoutRule);
    }
}
