/*
 * Creates a navigation control menu builder from a device model provider, the selected node list,
 * save/cancel services, display-area factory, current node information and editable node model
 * handler.
 */
using Velledex.DeviceScreens.Interfaces;
using System.Collections.Generic;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    public interface INavigationControlMenuBuilderFactory
    {
        INavigationControlMenuBuilder GetBuilder(IDeviceModelProvider deviceModelProvider,
            List<INodeInformation> selectedNodeInformations,
            ISaveCancelServices saveCancelServices,
            IDisplayAreaViewModelFactory displayAreaViewModelFactory,
            INodeInformation currentNodeInformation,
            IEditableNodeModelHandler editableNodeModelHandler);
    }
}
