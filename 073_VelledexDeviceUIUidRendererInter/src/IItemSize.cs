namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// This is the interface for the item size.
    /// </summary>
    public interface IItemSize
    {
        /// <summary>
        /// This is the minimum height for this item.
        /// </summary>
        /// <value>
        /// The minimum height.
        /// </value>
        uint MinHeight { get; }

        /// <summary>
        /// This is the minimum width for this item.
        /// </summary>
        /// <value>
        /// The minimum width.
        /// </value>
        uint MinWidth { get; }

        /// <summary>
        /// This is the maximum height for this item.
        /// </summary>
        /// <value>
        /// The maximum height.
        /// </value>
        uint MaxHeight { get; }

        /// <summary>
        /// This is the maximum width for this item.
        /// </summary>
        /// <value>
        /// The maximum width.
        /// </value>
        uint MaxWidth { get; }

        /// <summary>
        /// Computes the four bounds above; they are unsigned, so no size can be negative.
        /// </summary>
        void CalculateSize();
    }
}
