using System;
using System.Diagnostics;
using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// A class that reads host parameter values through the synchronise service.</summary>
public class TransferConfigDdFile : IDeviceValueReader, IDisposable
{
	/// <summary>
	/// Every read goes to this service; the class keeps no values of its own.
	/// </summary>
	private readonly ISyncService syncService;

	/// <summary>
	/// The constructor of the transfer config DD file object.</summary>
	/// <param name="syncService">The synchronise service</param>
	/// <param name="logger">The logger</param>
	public TransferConfigDdFile(ISyncService syncService, ILogger logger)
	{
		// Both arguments are checked before any field is set, so a failed construction leaves
		// nothing half built.
		if (syncService == null)
		{
			throw new ArgumentNullException("syncService");
		}

		if (logger == null)
		{
			throw new ArgumentNullException("logger");
		}

		this.syncService = syncService;
		// The logger is used only for this entry and is not stored.
		logger.Log(new LogEntry("TransferConfigDdFile created", new List<string> { "General", "LifetimeManagement" }, TraceEventType.Information));
	}

	#region IDeviceValueReader Members

	/// <summary>
	/// Applies the device workspace.</summary>
	/// <param name="device">The device workspace.</param>
	public void SetDeviceWorkspace(IDeviceWorkspace device)
	{
	}

	/// <summary>
	/// Reads a DD variable's value from the host.</summary>
	/// <param name="systemId">Identifies the device being configured.</param>
	/// <param name="referenceIdentifier">The variable to be read.</param>
	/// <param name="context">Identifies a method call handle context.</param>
	/// <returns>The variable's value.</returns>
	public object ReadValue(SystemId systemId, IdedValueItemReferenceIdentifier referenceIdentifier, CallHandleContext context)
	{
		// The system id and call context are not passed on, so the read depends only on the
		// reference identifier.
		return this.syncService.ReadParameterValue(referenceIdentifier);
	}

	/// <summary>
	/// Disposes the system.</summary>
	public void Dispose()
	{
	}

	#endregion
}
