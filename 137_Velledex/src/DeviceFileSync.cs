/*
 * Copies device parameter values into a sync service whenever that service raises its sync event,
 * and reads single values back from it. The constructor subscribes OnSyncServiceEvent to the
 * event, and both Dispose and the finalizer remove the subscription. The handler reads every file
 * element through the workspace passed to SetDeviceWorkspace. Containers (blocks, item arrays,
 * records, collections) are expanded into their element identifiers, and only Good-quality values
 * are kept, each with its EDD type and size. The collected list is written in one call, bracketed
 * by SyncStarted and SyncCompleted.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Fdi.Core;
using System.Collections;
using System.Diagnostics;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Actions;
using static System.FormattableString;

public class DeviceFileSync : IDeviceValueReader, IDisposable
{
	private readonly ISyncService _syncService;
	private readonly IEddService _eddService;
	private IDeviceWorkspace _deviceWorkspace;
	private readonly ICallContextManager _callContextManager;
	private readonly ILogger _logger;
	private readonly IUserContextFactory _userContextFactory;
	/// <summary>
	/// Created once in the constructor and used as the parent for each call context the handler
	/// creates.
	/// </summary>
	private DefaultCallContext _defaultCallContext;

    public DeviceFileSync(
		ISyncService syncService,
		IEddService eddService,
		ICallContextManager callContextManager,
		ILogger logger,
		IUserContextFactory userContextFactory)
	{
		if (syncService == null)
		{
			throw new ArgumentNullException(nameof(syncService));
		}
        
        if (eddService == null)
		{
			throw new ArgumentNullException(nameof(eddService));
		}
        
        if (callContextManager == null)
		{
			throw new ArgumentNullException(nameof(callContextManager));
		}

        _syncService = syncService;
        _eddService = eddService;
        // The sync service's event holds a reference to this instance until Dispose or the
        // finalizer removes the handler.
        _syncService.SyncServiceEvent += OnSyncServiceEvent;
		_callContextManager = callContextManager;
		_logger = logger;
		_userContextFactory = userContextFactory;

		var logEntry = new LogEntry(Invariant($"DdFile created"),
				new List<string>()
				{
					"General",
					"LifetimeManagement",
				},
				null,
				TraceEventType.Information);
		_logger.Log(logEntry);
		
		_defaultCallContext = new DefaultCallContext(_userContextFactory.CreateUserContext(), "file sync");
	}

	public void SetDeviceWorkspace(IDeviceWorkspace deviceWorkspace)
	{
		if (deviceWorkspace == null)
		{
			throw new ArgumentNullException(nameof(deviceWorkspace));
		}

		_deviceWorkspace = deviceWorkspace;
	}

	public object ReadValue(
		SystemId deviceSystemId,
		IdedValueItemReferenceIdentifier idedValueItemRid,
		CallHandleContext callHandleContext)
	{
		// Only the identifier is passed on. The value comes from the sync service, not from the
		// device workspace.
		return _syncService.ReadParameterValue(idedValueItemRid);
	}

	public void OnSyncServiceEvent(SyncServiceEventArg syncServiceEventArg)
	{
		_syncService.SyncStarted();
		// The try begins only after this context exists, so the finally block destroys only a
		// context that was created.
		var callHandleContext = _callContextManager.CreateCallContext(_deviceWorkspace, _defaultCallContext, "file sync");

		try
		{
			// Each entry's Key identifies the item, and its Value is copied into every FileElement
			// built from that entry.
			var fileElements = _eddService.GetFileElements(callHandleContext, true);
			var fileElementRids = new List<FileElement>();

			foreach (var fileElement in fileElements)
			{
				IList<IdedValueItemReferenceIdentifier> fileOwningContainerElementRids;

				// Both container branches do the same thing: they list every element identifier
				// within the device system named by the event. Any other item type is cast to a
				// single value item.
				switch (fileElement.Key.ResolvedItemType)
				{
					case ItemTypeEnum.Block:
					case ItemTypeEnum.ItemArray:
						var blockReferenceIdentifier = (IdedNonValueItemReferenceIdentifier)fileElement.Key;
						fileOwningContainerElementRids = _deviceWorkspace.GetContainerAllElementRids(
							syncServiceEventArg.SystemId,
							blockReferenceIdentifier, 
							callHandleContext);

						break;
					case ItemTypeEnum.Record:
					case ItemTypeEnum.Collection:
						fileOwningContainerElementRids = 
							_deviceWorkspace.GetContainerAllElementRids(
								syncServiceEventArg.SystemId,
								(IdedNonValueItemReferenceIdentifier)fileElement.Key, 
								callHandleContext);

						break;
					default:
						var variableReferenceIdentifier = (IdedValueItemReferenceIdentifier)fileElement.Key;
						// Calling EndGetValue straight after BeginGetValue with an empty callback
						// waits for the result, so the read is synchronous.
						var variableAsyncResult = ((IWorkspace)_deviceWorkspace).BeginGetValue(
							variableReferenceIdentifier,
							callHandleContext,
							asyncResult => { },
							null);
						var qualifiedValue = ((IWorkspace)_deviceWorkspace).EndGetValue(variableAsyncResult);

						// Values that are not Good quality are skipped and never reach the sync
						// service.
						if (qualifiedValue.Quality.Quality != QualityEnum.Good)
						{
							continue;
						}

						var vr = _eddService.GetParameterTypeAndSize(variableReferenceIdentifier, callHandleContext);

						fileElementRids.Add(new FileElement(
							variableReferenceIdentifier, 
							fileElement.Value, 
							vr.Type, 
							(int)vr.Size, 
							qualifiedValue));


						// A single variable has no elements, so the container loop below is
						// skipped.
						continue;
				}

				// An empty container adds nothing to the list.
				if (fileOwningContainerElementRids.Count > 0)
				{
					foreach (var idedValueItemReferenceIdentifier in fileOwningContainerElementRids)
					{
						var elementAsyncResult = ((IWorkspace)_deviceWorkspace).BeginGetValue(
							idedValueItemReferenceIdentifier,
							callHandleContext,
							asyncResult => { },
							null);
						var qv = ((IWorkspace)_deviceWorkspace).EndGetValue(elementAsyncResult);

						if (qv.Quality.Quality != QualityEnum.Good)
						{
							continue;
						}

						var dr = _eddService.GetParameterTypeAndSize(
							idedValueItemReferenceIdentifier, callHandleContext);

						// Every element gets its container's file entry Value, together with its
						// own type and size.
						fileElementRids.Add(new FileElement(
							idedValueItemReferenceIdentifier,
							fileElement.Value,
							dr.Type,
							(int)dr.Size,
							qv));
					}
				}
			}

			// Nothing is written until all elements have been read, so an exception earlier in the
			// loop means no values are written.
			_syncService.WriteParameterValues(fileElementRids);
		}
		finally
		{
			// The context is destroyed and SyncCompleted is signalled even when a read or the
			// write throws.
			_callContextManager.DestroyCallContext(callHandleContext.CallHandle, "sync complete");
			_syncService.SyncCompleted();
		}
	}

	public void Dispose()
    {
        this._syncService.SyncServiceEvent -= OnSyncServiceEvent;
    }

	~DeviceFileSync()
	{
        // The finalizer also removes the subscription, and then logs the deletion.
        this._syncService.SyncServiceEvent -= OnSyncServiceEvent;
		var logEntry = new LogEntry(Invariant($"DdFile deleted"),
				new List<string>()
				{
					"General",
					"LifetimeManagement",
				},
				null,
				TraceEventType.Information);
		_logger.Log(logEntry);
	}
}
