// Left out of the build (see the project file): another version of the child-list build, called in place of
// UidRootNavigationItemViewModel.GetNavigationMenuListAsync; moved here from BulkEditBlockNavigationItemViewModel.cs unchanged.
using System.Threading.Tasks;

using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;

using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.ViewModel.Navigation.RootItemViewModels;
using Velledex.DeviceScreens.ViewModel.Specifiers;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.Navigation.ItemViewModels
{
    public partial class BulkEditBlockNavigationItemViewModel
    {
        /// <summary>
        /// The builder gets the current children wrapped in a FastThreadSafeCollection, this item
        /// as their parent, and the menu shortcuts that RendererBehavior gives for this item's Uid;
        /// the loop starts only once the awaited list is ready.
        /// </summary>
        protected override async Task<Status> GetNavigationMenuListAsync()
        {
            foreach (INavigationItemViewModel navigationItemViewModel 
                     in await NavigationMenuItemListBuilder.BuildNavigationMenuList(new FastThreadSafeCollection<INavigationItemViewModel>(ChildNavigationItems), 
                                                                                    this,
                                                                                    RendererBehavior.GetMenuShortcuts(this.Uid)))
            {
                // Each returned item is appended, so the returned items follow whatever
                // ChildNavigationItems already held.
                this.ChildNavigationItems.Add(navigationItemViewModel);
            }
            
            // The result is successful whenever the build completes, because no built item is
            // checked here.
            return new Status(null, StatusType.Successful, true);
        }
    }
}
