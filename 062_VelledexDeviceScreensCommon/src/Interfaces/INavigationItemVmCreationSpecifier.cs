/*
 * Read-only inputs for creating one navigation item view model: label, help, path, layout format
 * and UID layout, a navigation item view model factory, error handler, messenger, root menu label
 * and value, save/cancel services, node model handler and node id.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.InformationModel.Data;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    public interface INavigationItemVmCreationSpecifier
    {
        string Label { get; }

        string Help { get; }

        string NavigationItemPath { get; }

        LayoutFormat LayoutFormat { get; }

        IUidLayout UidLayout { get; }

        INavigationItemViewModelFactory NavigationItemViewModelFactory { get; }

        IDeviceScreenErrorHandler ErrorHandler { get; }

        IDeviceMessenger Messenger { get; }

        string RootMenuLabel { get; }

        DeviceMenu RootMenu { get; }

        ISaveCancelServices SaveCancelServices { get; }

        INodeModelHandler NodeModelHandler { get; }

        NodeId NodeId { get; }
    }
}
