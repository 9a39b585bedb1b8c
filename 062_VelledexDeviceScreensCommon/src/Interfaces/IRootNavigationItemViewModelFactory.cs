/*
 * Creates one root navigation item view model from a label, path, DeviceMenu and root menu
 * specifier. It also takes shared services, latency and expansion flags, a node model handler, a
 * configure root menu builder, help text and renderer behavior. Factories are registered per
 * DeviceMenu through IRootNavigationItemViewModelFactoryRegistration.
 */
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    public interface IRootNavigationItemViewModelFactory
    {
        INavigationItemViewModel CreateItemViewModel(
            string label,
            string navigationItemPath,
            IRootNavigationMenuSpecifier rootNavigationMenuSpecifier,
            IDeviceScreenErrorHandler errorHandler,
            IDeviceMessenger messenger,
            bool isHighLatency,
            bool isExpanded,
            DeviceMenu menu,
            ISaveCancelServices saveCancelServices,
            IDisplayAreaViewModelFactory displayAreaViewModelFactory,
            INodeModelHandler nodeModelHandler,
            INodeViewConfigureRootMenuBuilder nodeViewConfigureRootMenuListBuilder,
            string help,
            IRendererBehavior rendererBehavior);
    }
}
