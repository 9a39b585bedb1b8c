namespace Velledex.DeviceUI.Compare.Interfaces
{
    using System.Collections.ObjectModel;
    using System.Threading.Tasks;
    using Velledex.CCS.Common.Status;
    using Velledex.DeviceUI.UidRenderer.Interfaces;

    /// <summary>
    /// container compare view model interface
    /// </summary>
    public interface IContainerCompareViewModel : ICompareViewModel
    {
        /// <summary>
        /// Gets or sets the item list
        /// </summary>
        ItemCollection<ICompareViewModel> ItemList { get; set; }

        /// <summary>
        /// Gets the items with different values.
        /// </summary>
        ObservableCollection<ICompareViewModel> ItemsWithDifferentValues { get; }

        /// <summary>
        /// Gets the number of different items.
        /// </summary>
        int NumberOfDifferentItems { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is modified.
        /// </summary>
        bool IsModified { get; }

        /// <summary>
        /// Initializes the container items asynchronous.
        /// </summary>
        /// <returns>The Status of the initialization of container items.</returns>
        Task<Status> PopulateItemsAsync();

        /// <summary>
        /// Gets or sets the item equality change notification.
        /// </summary>
        ICompareItemEqualityChangeNotification CompareItemEqualityChangeNotification { get; set; }
    }
}
