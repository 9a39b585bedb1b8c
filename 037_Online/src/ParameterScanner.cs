/*
 * Runs a scan of one device's parameters. It reads the requested reference identifiers one at a
 * time through an online data source, using work items on a private thread pool, and completes an
 * AsyncResult with the collected source values. ScanSourceValuesAsync resets the scan state and
 * queues the first read. ReadParametersSynchronouslyAsynchronous begins an asynchronous read for
 * the head of the pending list. ApplySourceValues records the returned values and then either
 * queues the next read or calls FinishScan. myLock guards the pending list, the collected values
 * and the progress counters. SetDataSource must be called before a scan, because reads and
 * FinishScan use the data source and the write handler.
 */
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.ScanDeviceProgress;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Threading.Implementation;
using Velledex.CCS.Common.Threading.Interfaces;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.Fdi.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

public class ParameterScanner : IScanDeviceController
{
	#region Private Fields

	private ILogger logger;
	private readonly IPrivateThreadPool2 privateThreadPool;
	/// <summary>
	/// Set true when a scan starts and false in FinishScan; while false, ApplySourceValues ignores
	/// incoming values and no further reads are queued.
	/// </summary>
	private bool scanInProgress;
	/// <summary>
	/// References still waiting for a value; the first entry is the next one read, and entries
	/// leave only when ApplySourceValues records their value.
	/// </summary>
	private List<IdedValueItemReferenceIdentifier> onlineScanReferenceIds;
	/// <summary>
	/// Every reference requested by the current scan; its count is the total reported by
	/// GetScanDeviceProgress.
	/// </summary>
	private List<IdedValueItemReferenceIdentifier> allScanReferenceIds;
	private int actualScanCount;
	/// <summary>
	/// Holds the first value accepted for each reference in the current scan.
	/// </summary>
	private readonly Dictionary<IdedValueItemReferenceIdentifier, SourceValue> parameterSourceValues;
	private IOnlineDataSource onlineDataSource;
	private IWriteHandler writeHandler;
	private IConfigurationSettings configurationSettings;
	private AsyncResult<ScanDeviceSourceValueResult> asyncResult;
	private IWorkspaceDirector workspaceDirector;
	private SystemId deviceId;
	private CallHandleContext callHandleContext;
	private readonly object myLock;
	/// <summary>
	/// Multicast delegate that is replaced as a whole by compare-and-swap in the add and remove
	/// methods rather than being changed under myLock.
	/// </summary>
	private Action completed;

	#endregion Private Fields

	#region Constructors

	public ParameterScanner(IWorkspaceDirector workspaceDirector, ILogger logger, IConfigurationSettings configurationSettings, IPrivateThreadPool2 privateThreadPool)
	{
		this.logger = logger;
		this.privateThreadPool = privateThreadPool;
		this.configurationSettings = configurationSettings;
		scanInProgress = false;
		onlineScanReferenceIds = new List<IdedValueItemReferenceIdentifier>();
		allScanReferenceIds = new List<IdedValueItemReferenceIdentifier>();
		parameterSourceValues = new Dictionary<IdedValueItemReferenceIdentifier, SourceValue>();
		myLock = new object();
		this.workspaceDirector = workspaceDirector;
		actualScanCount = 0;
	}

	#endregion Constructors

	#region Completed Handlers

	/// <summary>
	/// Combines the handler with a snapshot and publishes the result only if the field still holds
	/// that snapshot; otherwise it retries with the value another thread stored, so concurrent adds
	/// and removes are not lost.
	/// </summary>
	public void AddCompletedHandler(Action handler)
	{
		Action oldHandler = completed;
		Action comparand;
		do
		{
			comparand = oldHandler;
			Action newHandler = (Action)Delegate.Combine(comparand, handler);
			oldHandler = Interlocked.CompareExchange(ref completed, newHandler, comparand);
		}
		while ((object)oldHandler != comparand);
	}

	/// <summary>
	/// Uses the same retry loop with Delegate.Remove; removing a handler that was never added
	/// leaves the delegate unchanged.
	/// </summary>
	public void RemoveCompletedHandler(Action handler)
	{
		Action oldHandler = completed;
		Action comparand;
		do
		{
			comparand = oldHandler;
			Action newHandler = (Action)Delegate.Remove(comparand, handler);
			oldHandler = Interlocked.CompareExchange(ref completed, newHandler, comparand);
		}
		while ((object)oldHandler != comparand);
	}

	#endregion Completed Handlers

	#region Public Methods

	public void SetDataSource(IOnlineDataSource onlineDataSource, IWriteHandler writeHandler)
	{
		this.onlineDataSource = onlineDataSource;
		this.writeHandler = writeHandler;
	}

	public ScanDeviceProgress GetScanDeviceProgress()
	{
		ScanDeviceProgress result;
		// The total, done count and flag are read under one lock so they describe the same moment,
		// e.g. (5, 3, true) after three of five values arrive.
		lock (myLock)
		{
			ScanDeviceProgress scanDeviceProgress = new ScanDeviceProgress(allScanReferenceIds.Count, actualScanCount, scanInProgress);
			result = scanDeviceProgress;
		}
		return result;
	}

	public void ScanSourceValuesAsync(IEnumerable<IdedValueItemReferenceIdentifier> refIds, SystemId systemId, CallHandleContext context, AsyncResult<ScanDeviceSourceValueResult> result)
	{
		scanInProgress = true;
		// Values left over from a previous scan are discarded before the new reference lists are
		// built.
		parameterSourceValues.Clear();
		deviceId = systemId;
		asyncResult = result;
		allScanReferenceIds = refIds.ToList();
		// The pending list is a separate copy, so removing references from it does not change the
		// total in allScanReferenceIds.
		onlineScanReferenceIds = Enumerable.ToList(allScanReferenceIds);
		callHandleContext = context;
		actualScanCount = 0;
		logger.Log(new LogEntry($"Scan started for {deviceId.ToString()} with {allScanReferenceIds.Count} variables to be read", new List<string> { "Scanner" }, null, TraceEventType.Information));
		WorkItemContext item = new WorkItemContext(deviceId, context.Context, ReadParametersSynchronouslyAsynchronous, null, "Start Scan");
		privateThreadPool.QueueUserWorkItem(item);
		// Handlers are raised as soon as the first read is queued, before any value has arrived.
		RaiseCompleted();
	}

	public void ApplySourceValues(IEnumerable<IdedValueItemReferenceIdentifier> refIds, IEnumerable<SourceValue> sourceValues)
	{
		bool hasRemaining = false;
		lock (myLock)
		{
			if (!scanInProgress)
			{
				return;
			}
			try
			{
				int i = 0;
				// Values are paired with refIds by position. For example, with refIds [A, B, C]
				// and values [vA, vB], only A and B are considered. More values than refIds makes
				// ElementAt throw, which ends the scan as ScanFailed.
				foreach (SourceValue sourceValue in sourceValues)
				{
					IdedValueItemReferenceIdentifier key = refIds.ElementAt(i);
					// A value is kept only if its reference has no value yet and was still
					// pending, so duplicate or unrequested references are ignored.
					if (!parameterSourceValues.TryGetValue(key, out SourceValue existing) && onlineScanReferenceIds.Remove(key))
					{
						parameterSourceValues.Add(key, sourceValue);
					}
					i++;
				}
				actualScanCount = parameterSourceValues.Count;
				hasRemaining = onlineScanReferenceIds.Any();
				// FinishScan takes myLock again; Monitor locks are re-entrant, so calling it while
				// this lock is held does not block.
				if (!hasRemaining)
				{
					FinishScan(new ConfigurationStatus());
				}
				else
				{
					FinishReadParametersSynchronouslyAsynchronous();
				}
			}
			catch (Exception ex)
			{
				logger.Log(new LogEntry($"Exception caught while manipulating scanned items list for {deviceId.ToString()} in AddScannedParameterValues().  Message: {ex.Message} ", new List<string> { "Scanner" }, null, TraceEventType.Error));
				// After a failure the pending list is emptied so that no further reads are queued,
				// and the scan finishes with ScanFailed.
				onlineScanReferenceIds.Clear();
				hasRemaining = false;
				FinishScan(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ScanFailed));
			}
		}
		try
		{
			// Handlers are raised here only when reads remain; on the finishing path FinishScan
			// raises them itself, while this method still holds myLock.
			if (hasRemaining)
			{
				RaiseCompleted();
			}
		}
		catch (Exception ex2)
		{
			logger.Log(new LogEntry($"Exception caught while triggering next scanned item for {deviceId.ToString()} in AddScannedParameterValues().  Message: {ex2.Message} ", new List<string> { "Scanner" }, null, TraceEventType.Error));
			throw ex2;
		}
	}

	#endregion Public Methods

	#region Private Methods

	/// <summary>
	/// Completes the scan and reports the collected values.
	/// </summary>
	/// <param name="status">The status of the scan.</param>
	private void FinishScan(Status status)
	{
		lock (myLock)
		{
			try
			{
				scanInProgress = false;
				uint successCount = 0;
				uint failureCount = 0;
				uint communicationErrorCount = 0;
				// The values are copied into a list before they are counted and turned into
				// results.
				List<KeyValuePair<IdedValueItemReferenceIdentifier, SourceValue>> list = Enumerable.ToList(parameterSourceValues);
				List<ScanParamSourceValueResult> results = new List<ScanParamSourceValueResult>();
				foreach (KeyValuePair<IdedValueItemReferenceIdentifier, SourceValue> item in list)
				{
					// For example, one good value, one local-communication error and one other
					// error give 1 success, 2 failures and 1 communication error.
					if (!item.Value.Quality.IsError)
					{
						successCount++;
					}
					else
					{
						failureCount++;
						Status itemStatus = item.Value.Quality.AdditionalInformation as Status;
						// A failure counts as a communication error only when its quality carries
						// an unsuccessful Status of LocalCommunication or DeviceCommunication
						// type.
						if (itemStatus != null && !itemStatus.IsSuccessful && (itemStatus.StatusType == StatusType.LocalCommunication || itemStatus.StatusType == StatusType.DeviceCommunication))
						{
							communicationErrorCount++;
						}
					}
					results.Add(new ScanParamSourceValueResult(item.Key, item.Value));
				}
				if (communicationErrorCount > 0)
				{
					for (int i = 0; i < results.Count; i++)
					{
						IdedValueItemReferenceIdentifier refId = results[i].RefId;
						// Both references are cast to DdItemReferenceIdentifier; if either is
						// another type, the cast throws and the catch below ends the scan as
						// ScanFailed.
						IdedValueItemReferenceIdentifier resolvedRefId = writeHandler.ResolveReference(refId, callHandleContext);
						// When any item failed with a local or device communication error, every
						// result whose reference resolves through the write handler to the same
						// value access key is dropped, so that value is not reported and is not
						// saved. Restarting from the first element after a removal keeps the
						// indices valid.
						if (((DdItemReferenceIdentifier)refId).ValueAccessKeyEquals((DdItemReferenceIdentifier)resolvedRefId))
						{
							results.RemoveAt(i);
							i = -1;
						}
					}
					logger.Log(new LogEntry($"Communications error detected while scanning.  CCC value will not be saved. ", new List<string> { "Scanner", deviceId.ToString() }, null, TraceEventType.Warning));
				}
				ScanDeviceSourceValueResult result = new ScanDeviceSourceValueResult(status, results);
				// The caller receives the results before the stored values are cleared. If an
				// exception is thrown before that, the catch ends the scan as failed.
				asyncResult.SetAsCompleted(result, null, false);
				parameterSourceValues.Clear();
				logger.Log(new LogEntry($"Finish Scan successfully completed for {deviceId.ToString()} with {successCount} variables successfully read and {failureCount} variables with failures", new List<string> { "Scanner" }, null, TraceEventType.Information));
			}
			catch (Exception ex)
			{
				logger.Log(new LogEntry($"Exception caught in FinishScan() for {deviceId.ToString()}.  Message:{ex.Message} ", new List<string> { "Scanner" }, null, TraceEventType.Error));
				// The check keeps the result from being completed twice when the exception is
				// thrown after SetAsCompleted has already run, for example by the log call.
				if (!asyncResult.IsCompleted)
				{
					asyncResult.SetAsCompleted(new ScanDeviceSourceValueResult(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ScanFailed), new List<ScanParamSourceValueResult>()), null, false);
				}
			}
		}
		// Raised outside this method's lock on both the success and the failure path.
		RaiseCompleted();
	}

	private void ReadParametersSynchronouslyAsynchronousCallback(IAsyncResult result)
	{
		// The per-read call context arrives as the async state, so it can be destroyed before the
		// read is ended.
		CallHandleContext context = result.AsyncState as CallHandleContext;
		if (context != null)
		{
			workspaceDirector.CallContextManager.DestroyCallContext(context.CallHandle, "scan");
		}
		onlineDataSource.EndGetSourceValue(result);
	}

	/// <summary>
	/// Queues the read of the next parameter while the scan is in progress.
	/// </summary>
	private void FinishReadParametersSynchronouslyAsynchronous()
	{
		lock (myLock)
		{
			// The flag is checked under the lock, so no read is queued once FinishScan has cleared
			// it.
			if (scanInProgress)
			{
				WorkItemContext item = new WorkItemContext(deviceId, callHandleContext.Context, ReadParametersSynchronouslyAsynchronous, null, "Start Scan");
				privateThreadPool.QueueUserWorkItem(item);
			}
		}
	}

	/// <summary>
	/// Gets the next parameter.
	/// </summary>
	/// <returns></returns>
	private IdedValueItemReferenceIdentifier GetRefIdForNextScannedParameter()
	{
		IdedValueItemReferenceIdentifier result = null;
		lock (myLock)
		{
			if (onlineScanReferenceIds.Any())
			{
				// The head is returned without being removed; it leaves the list only when its
				// value is applied.
				result = onlineScanReferenceIds.First();
			}
		}
		return result;
	}

	/// <summary>
	/// Starts reading the next parameter, or finishes the scan when none is left.
	/// </summary>
	/// <param name="state">Unused work item state.</param>
	private void ReadParametersSynchronouslyAsynchronous(object state = null)
	{
		IdedValueItemReferenceIdentifier refId = null;
		try
		{
			refId = GetRefIdForNextScannedParameter();
		}
		catch (Exception ex)
		{
			// The exception is logged and refId stays null, so control falls into the branch that
			// ends the scan as ScanFailed.
			logger.Log(new LogEntry($"Exception caught while trying to get next RefId for {deviceId.ToString()} in ScanNextParameter().  Message: {ex.Message}", new List<string> { "Scanner" }, null, TraceEventType.Error));
		}
		if (refId != null)
		{
			try
			{
				WorkspaceHandle workspaceHandle = workspaceDirector.GetWorkspaceHandle(WorkspaceId.Device);
				IWorkspace workspace = workspaceDirector.GetWorkspace(workspaceHandle);
				// Each read gets its own call context in the device workspace, derived from the
				// scan's context. The same context is passed as the async state so the callback
				// can destroy it.
				CallHandleContext context = workspaceDirector.CallContextManager.CreateCallContext(workspace, callHandleContext.Context, "scan");
				GetSourceValueSpecifier sourceValueSpecifier = new GetSourceValueSpecifier(deviceId, refId, configurationSettings.ParameterSynchronizationCommPriority, context, true);
				onlineDataSource.BeginGetSourceValue(sourceValueSpecifier, context, ReadParametersSynchronouslyAsynchronousCallback, context);
			}
			catch (Exception ex2)
			{
				logger.Log(new LogEntry($"Exception caught while calling BeginGetSourceValue() for refId {refId.ToString()} for {deviceId.ToString()}.  Message: {ex2.Message}", new List<string> { "Scanner" }, null, TraceEventType.Error));
				// The head reference was not removed, so the work item queued here tries the same
				// reference again.
				FinishReadParametersSynchronouslyAsynchronous();
			}
		}
		else
		{
			try
			{
				// This path is reached whenever no reference is pending. For example, a scan
				// started with an empty refIds finds nothing on its first read and ends as
				// ScanFailed.
				logger.Log(new LogEntry($"ReferenceId in ScanNextParameter is NULL  for {deviceId.ToString()} ", new List<string> { "Scanner" }, null, TraceEventType.Error));
				FinishScan(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ScanFailed));
			}
			catch (Exception ex3)
			{
				logger.Log(new LogEntry($"Exception caught while trying to FinishScan() for {deviceId.ToString()} in ScanNextParameter().  Message: {ex3.Message}", new List<string> { "Scanner" }, null, TraceEventType.Error));
			}
		}
	}

	private void RaiseCompleted()
	{
		// The null-conditional operator reads the field once, so a handler removed concurrently
		// cannot cause a null invocation.
		completed?.Invoke();
	}

	#endregion Private Methods
}
