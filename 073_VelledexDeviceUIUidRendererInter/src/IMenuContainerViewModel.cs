/*
 * A menu item that holds child menu items, launches and loads them through commands, tracks
 * whether its submenu is open, and holds a callback for selection notices.
 */
namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    using System.Windows.Input;

    public interface IMenuContainerViewModel : IMenuItem, IMenuItemCallback
    {
        ICommand LaunchCommand { get; }

        ICommand LoadItemsCommand { get; }

        ItemCollection<IMenuItem> MenuItems { get; }

        bool IsSubMenuOpen { get; set; }

        IMenuItemCallback SelectionNotifierCallback { get; set; }
    }
}
