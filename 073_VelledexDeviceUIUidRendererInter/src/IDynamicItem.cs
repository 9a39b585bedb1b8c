namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// Contract for dynamic items
    /// </summary>
    public interface IDynamicItem
    {
        /// <summary>
        /// Refreshes state of the item.
        /// </summary>
        void RefreshState();

        /// <summary>
        /// Resets the state of internal executing state flag 
        /// </summary>
        void ResetFlags();
    }
}
