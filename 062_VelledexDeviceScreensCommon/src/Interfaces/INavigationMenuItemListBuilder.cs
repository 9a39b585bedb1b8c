/*
 * Builds lists of navigation item view models asynchronously from three kinds of input, each
 * described by its own specifier: a UID, UID content or layout content.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Velledex.CCS.Common.Data;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    public interface INavigationMenuItemListBuilder
    {
        Task<List<INavigationItemViewModel>> GetNavigationItemListFromUidAsync(IGetNavigationItemListFromUidSpecifier specifier);

        Task<List<INavigationItemViewModel>> GetNavigationItemListFromUidContent(IGetNavigationItemListFromUidContentSpecifier specifier);

        Task<List<INavigationItemViewModel>> GetNavigationItemListFromLayoutContent(IGetNavigationItemListFromLayoutContentSpecifier specifier);
    }
}
