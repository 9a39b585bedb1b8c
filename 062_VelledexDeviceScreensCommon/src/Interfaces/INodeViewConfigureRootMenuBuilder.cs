/*
 * Returns one root navigation item per call for configure, compare, block configure or block
 * compare menus. Every method except the configure one takes a build specifier and a device view.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    public interface INodeViewConfigureRootMenuBuilder
    {
        IRootNavigationItemViewModel GetConfigureMenuList(IBuildConfigureMenuSpecifier specifier);

        IRootNavigationItemViewModel GetCompareMenuList(IBuildMenuListSpecifier specifier, IView view);

        IRootNavigationItemViewModel GetBlockConfigMenuList(IBuildMenuListSpecifier specifier, IView view);

        IRootNavigationItemViewModel GetBlockCompareMenuList(IBuildMenuListSpecifier specifier, IView view);
    }
}
