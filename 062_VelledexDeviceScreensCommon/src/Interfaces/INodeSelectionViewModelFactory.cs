/*
 * Creates node selection view models for device screens: a device selection with callbacks, a
 * device view without selection, and a compare selection. Each of them receives the node model
 * handler factory.
 */
using Velledex.DeviceScreens.Interfaces;
using System;
using System.Collections.Generic;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    public interface INodeSelectionViewModelFactory
    {
        IDeviceNodeSelectionViewModel CreateDeviceSelectionViewModel(IDeviceNodeModelHandler nodeModelHandler,
            DeviceScreenType deviceScreenType,
            IDeviceNodeSelectionCallback deviceNodeSelectionCallback,
            INodeModelHandlerFactory deviceNodeModelhandlerFactory,
            IDeviceSelectionNotificationCallback deviceSelectionNotificationCallback);

        /// <summary>
        /// Takes only the handler and the factory, with no screen type or callbacks.
        /// </summary>
        IDeviceNodeWithoutSelectionViewModel CreateDeviceWithoutSelectionViewModel(IDeviceNodeModelHandler nodeModelHandler,
            INodeModelHandlerFactory deviceNodeModelhandlerFactory);

        /// <summary>
        /// The compare selection also needs a messenger, the candidate node details and a selected
        /// timestamp, and it uses compare-specific handler and callback types.
        /// </summary>
        ICompareNodeSelectionViewModel CreateCompareDeviceSelectionViewModel(IDeviceMessenger messenger,
            ICompareNodeModelHandler compareNodeModelhandler,
            DeviceScreenType deviceScreenType,
            List<INodeDetails> deviceNodeSelectionDetails,
            ICompareNodeSelectionCallback compareNodeSelectionCallback,
            INodeModelHandlerFactory nodeModelHandlerFactory,
            IDeviceSelectionNotificationCallback deviceSelectionNotificationCallback,
            DateTime selectedTimeStamp);
    }
}
