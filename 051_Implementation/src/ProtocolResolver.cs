/*
 * Picks the request builder that matches an asset's protocol. The constructor indexes builders by
 * ResponseType. GetRequestBuilder asks the device information service for the asset's protocol and
 * looks up a builder by that protocol object's runtime type.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Status;

public class ProtocolResolver : IProtocolProvider
{
	private readonly IDeviceInformationService deviceInformationService;
	private readonly Dictionary<Type, IRequestBuilder> requestBuilders = new Dictionary<Type, IRequestBuilder>();

	public ProtocolResolver(IEnumerable<IRequestBuilder> builders, IDeviceInformationService deviceInformationService)
	{
		this.deviceInformationService = deviceInformationService;
		foreach (IRequestBuilder item in builders)
		{
			// Dictionary.Add throws ArgumentException if two builders share a ResponseType.
			requestBuilders.Add(item.ResponseType, item);
		}
	}

	public IRequestBuilder GetRequestBuilder(SystemId systemId)
	{
		GetProtocolResult protocol = deviceInformationService.GetProtocol(systemId);
		if (!protocol.Status.IsSuccessful)
		{
			throw new StatusException(protocol.Status, string.Format("Unable to locate protocol for asset: {0}", systemId));
		}
		// The indexer throws KeyNotFoundException when no builder is registered for the protocol's
		// type.
		return requestBuilders[protocol.Protocol.GetType()];
	}
}
