/*
 * Extends renderer layouts with a root menu label and type, a menu layout format and an
 * unimplemented-view flag.
 */
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    public interface IUidRendererLayout : IRendererLayout
    {
        string GetRootNavigationMenuLabel();
        LayoutFormat GetMenuLayoutFormat();
        bool IsUnimplementedView { get; }
        DeviceMenu RootMenuType { get; }
    }
}
