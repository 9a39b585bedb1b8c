namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// The interface to be used for the row layout item.
    /// </summary>
    public interface IRowLayoutItem : ILayoutHeirarchyItem
    {
        /// <summary>
        /// Row index of this item in the layout.
        /// </summary>
        ushort RowNumber { get; }
    }
}
