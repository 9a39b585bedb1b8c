using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;

/// <summary>
/// Hands each device the write handler of its protocol: of the handlers given (one per protocol, as
/// 114's OnlineDataSourceProvider creates them), the one whose ValueType is the type of the protocol the
/// device information service reports for the device.
/// </summary>
public class OperationRouter : IHandlerProvider
{
    private readonly List<IWriteHandler> handlers;
    private readonly IDeviceInformationService deviceInformationService;

    public OperationRouter(IEnumerable<IWriteHandler> handlers, IDeviceInformationService deviceInformationService)
    {
        this.handlers = new List<IWriteHandler>(handlers ?? throw new ArgumentNullException(nameof(handlers)));
        this.deviceInformationService = deviceInformationService ?? throw new ArgumentNullException(nameof(deviceInformationService));
    }

    /// <summary>
    /// The handler for the device's protocol; ArgumentException when the protocol can't be had or no
    /// handler serves it.
    /// </summary>
    public IWriteHandler GetHandlerFor(SystemId systemId)
    {
        var result = deviceInformationService.GetProtocol(systemId);
        if (!result.Status.IsSuccessful || result.Protocol == null)
        {
            throw new ArgumentException($"No protocol for device [{systemId}]");
        }

        return handlers.FirstOrDefault(h => h.ValueType == result.Protocol.GetType())
            ?? throw new ArgumentException($"No handler for protocol [{result.Protocol.GetType()}] of device [{systemId}]");
    }
}
