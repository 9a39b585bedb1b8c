/*
 * Supplies node information lists for compare-from, device, historic, template and conventional
 * device selection. All but the historic list start from a device node model handler, while the
 * historic list starts from main node details and a handler factory.
 */
using Velledex.DeviceScreens.Interfaces;
using System.Collections.Generic;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    public interface INodeSelectionListProvider
    {
        List<INodeInformation> GetCompareFromSelectionNodeInformationList(IDeviceNodeModelHandler deviceNodeModelHandler);

        List<INodeInformation> GetDeviceSelectionNodeInformationList(IDeviceNodeModelHandler deviceNodeModelHandler);

        List<INodeInformation> GetHistoricSelectionNodeInformationList(INodeDetails mainNodeDetails, IDeviceNodeModelHandlerFactory deviceNodeModelHandlerFactory);

        List<INodeInformation> GetTemplateSelectionNodeInformationList(IDeviceNodeModelHandler nodeModelHandler);

        List<INodeInformation> GetConventionalDeviceSelectionNodeInformationList(IDeviceNodeModelHandler nodeModelHandler);
    }
}
