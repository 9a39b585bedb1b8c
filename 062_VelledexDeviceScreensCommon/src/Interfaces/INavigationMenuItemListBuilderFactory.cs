/*
 * Creates a navigation menu item list builder and takes no arguments.
 */
namespace Velledex.DeviceScreens.Common.Interfaces
{
    public interface INavigationMenuItemListBuilderFactory
    {
        INavigationMenuItemListBuilder CreateBuilder();
    }
}
