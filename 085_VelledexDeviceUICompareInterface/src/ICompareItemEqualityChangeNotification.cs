namespace Velledex.DeviceUI.Compare.Interfaces
{
    /// <summary>
    /// Compare Item Comparison result notification
    /// </summary>
    public interface ICompareItemEqualityChangeNotification
    {
        /// <summary>
        /// On Notify Item Equality Change
        /// </summary>
        /// <param name="compareItem">the item</param>
        /// <param name="isEditInProgress"> isEditInProgress value</param>
        void OnNotifyItemEqualityChange(ICompareViewModel compareItem, bool isEditInProgress);
    }
}
