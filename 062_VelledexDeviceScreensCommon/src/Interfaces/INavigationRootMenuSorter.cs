/*
 * Reorders the given root navigation item list by priority and returns nothing.
 */
using System.Collections.Generic;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    public interface INavigationRootMenuSorter
    {
        void SortByPriority(List<IRootNavigationItemViewModel> navigationRootMenuList);
    }
}
