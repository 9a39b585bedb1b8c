/*
 * Supplies a root menu list builder for a device screen type. Both methods take the same settings:
 * function-block display, device latency, protocol, default menu source, error handler,
 * save/cancel services, display-area factory and node model handler.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.Utilities.Common;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    public interface INavigationRootMenuListBuilderProvider
    {
        INavigationRootMenuListBuilder GetNavigationRootMenuListProvider(DeviceScreenType deviceScreenType,
            IView deviceView,
            bool shouldShowFunctionBlocks,
            bool isHighLatencyDevice,
            Protocol deviceProtocol,
            MenuSourceType defaultMenuSourceType,
            IDeviceScreenErrorHandler errorHandler,
            ISaveCancelServices saveCancelServices,
            IDisplayAreaViewModelFactory displayAreaViewModelFactory,
            INodeModelHandler nodeModelHandler);


        /// <summary>
        /// Compare form that takes a list of device views instead of one view and leaves every
        /// other parameter the same.
        /// </summary>
        INavigationRootMenuListBuilder GetCompareNavigationRootMenuListProvider(DeviceScreenType deviceScreenType,
            System.Collections.Generic.List<IView> deviceViews,
            bool shouldShowFunctionBlocks,
            bool isHighLatencyDevice,
            Protocol deviceProtocol,
            MenuSourceType defaultMenuSourceType,
            IDeviceScreenErrorHandler errorHandler,
            ISaveCancelServices saveCancelServices,
            IDisplayAreaViewModelFactory displayAreaViewModelFactory,
            INodeModelHandler nodeModelHandler);
    }
}
