/*
 * Allows a request only when the device's protocol object is a HartProtocol and its manufacturer
 * id is 0x1A; every other device is refused. Construction also adds command 44 to the inherited
 * HighPriorityCommands collection.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;

public class HartRequestFilter : PriorityCommandSelector
{
    private readonly IDeviceInformationService _deviceInformationService;

    public HartRequestFilter(IDeviceInformationService deviceInformationService)
    {
        _deviceInformationService = deviceInformationService;
        HighPriorityCommands.Add(44);
    }

    public override bool CanSendRequest(SystemId systemId, IdedValueItemReferenceIdentifier referenceIdentifier, RequestOperation operation)
    {
        // The && short-circuits, so the device type information is fetched only for devices whose
        // protocol is a HartProtocol.
        if (_deviceInformationService.GetProtocol(systemId).Protocol is HartProtocol &&
            _deviceInformationService.GetDeviceTypeInformation(systemId).DeviceTypeInformation.ManufacturerId == 0x1A)
        {
            return true;
        }
        return false;
    }
}
