namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// Interface for ContainerLayoutHeirarchyItem
    /// Defines the Layout rule for ROW and columns
    /// </summary>
    public interface IContainerLayoutHeirarchyItem : ILayoutHeirarchyItem
    {
        /// <summary>
        /// Holds the row and column rule for this level of the layout hierarchy.
        /// </summary>
        ILayoutRule LayoutRule { get; set; }
    }
}
