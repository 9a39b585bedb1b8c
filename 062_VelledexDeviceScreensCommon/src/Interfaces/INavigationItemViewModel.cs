using Velledex.CCS.Common.Data;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// Item in the navigation tree. It is loaded asynchronously, and DoneLoading shows when its
    /// children are ready.
    /// </summary>
    public interface INavigationItemViewModel : INavigationItemViewModelInitializer, IMessengerMember
    {
        string NavigationItemPath { get; }

        /// <summary>
        /// Gets the kind of the navigation item: the name of its view model class.
        /// </summary>
        string NavigationItemKind { get; }

        string Label { get; }

        string Help { get; }

        bool IsExpanded { get; }

        bool ShowSubWindowIcon { get; }

        /// <summary>
        /// False once bad data has been reported for this item, so the tree can flag it.
        /// </summary>
        bool IsDataGood { get; }

        bool IsMainMenu { get; }

        bool CanBeSelected { get; }

        bool IsSelected { get; set; }

        bool DoneLoading { get; }
        
        /// <summary>
        /// Thread-safe because children can be filled from background initialization while the UI
        /// enumerates them.
        /// </summary>
        FastThreadSafeCollection<INavigationItemViewModel> Children { get; }

        // Check to see if the Current Item Transform to Selected Item (depending on RootMenu)
        bool CanTransitionToSelectedItem();

        // Selects the first Selectable menu
        bool SelectFirstSelectableMenu();

        // Expand TreeNode at Selected Navigation Item Path
        System.Threading.Tasks.Task<bool> SetSelectedMenuAsync(string navigationItemPath);

        // UnSelect the NavigationItem
        System.Threading.Tasks.Task UnSelectItemsAsync();
    }
}
