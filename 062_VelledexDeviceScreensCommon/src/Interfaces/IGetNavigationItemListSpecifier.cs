/*
 * Read-only bundle of the inputs for building a navigation item list: menu source and layout
 * format, error handler, messenger, root menu label and value, navigation item path, save/cancel
 * services and node model handler.
 */
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    public interface IGetNavigationItemListSpecifier
    {
        MenuSourceType MenuSourceType { get; }

        LayoutFormat LayoutFormat { get; }

        IDeviceScreenErrorHandler ErrorHandler { get; }

        IDeviceMessenger Messenger { get; }

        string RootMenuLabel { get; }

        string NavigationItemPath { get; }

        DeviceMenu RootMenu { get; }

        ISaveCancelServices SaveCancelServices { get; }

        INodeModelHandler NodeModelHandler { get; }
    }
}
