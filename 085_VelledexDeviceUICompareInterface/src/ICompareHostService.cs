namespace Velledex.DeviceUI.Compare.Interfaces
{
    /// <summary>
    /// Host service
    /// </summary>
    public interface ICompareHostService
    {
        /// <summary>
        /// On Node Selection Changed
        /// </summary>
        void OnNodeSelectionChanged();
    }
}
