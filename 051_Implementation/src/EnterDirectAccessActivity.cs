/*
 * Puts a device node into direct access by chaining four steps, each a Begin call followed at once
 * by its End: lock the device node, start its session, pause polling on the view node behind its
 * "Online" reference, and start the node's action manager. A failure undoes the earlier steps in
 * reverse order, either inline or through RollBackDirectAccess, which the catch blocks call while
 * lockedDeviceNode is still set. Once all four steps succeed, a communication lock is requested
 * and an enter event is reported. Every path sets Result and then calls RaiseCompleted.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Communication.LockingManager.Interfaces;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using PausePollingSpecifier = Velledex.CCS.Configuration.Interfaces.Specifiers.PausePollingSpecifier;
using ResumePollingSpecifier = Velledex.CCS.Configuration.Interfaces.Specifiers.ResumePollingSpecifier;

/// <summary>
/// Provides enter direct access functionality for device nodes
/// </summary>
public class EnterDirectAccessActivity : NodeActivityBase
{
	private readonly IAddressSpace _addressSpace;
	private readonly ILogger _logger;
	private readonly ICommunicationLockingManager _communicationLockingManager;
	private readonly IActionManagerResolver _actionManagerResolver;
	private readonly INotificationService _notificationService;

	public EnterDirectAccessActivity(
		IAddressSpace addressSpace,
		DirectAccessSpecifier specifier,
		IAsyncResult asyncResult,
		ILogger logger,
		ICommunicationLockingManager communicationLockingManager,
		IActionManagerResolver actionManagerResolver,
		INotificationService notificationService) : base(asyncResult, specifier.Id, specifier.CallContext)
	{
		_addressSpace = addressSpace;
		// Stores the specifier through the base class; Invoke reads the node path and call context
		// back from Specifier.
		SetNodeSpecifier(specifier);
		_logger = logger;
		_communicationLockingManager = communicationLockingManager;
		_actionManagerResolver = actionManagerResolver;
		_notificationService = notificationService;
	}

	/// <summary>
	/// Implements action execution of entering direct access to a device
	/// </summary>
	public override void Invoke()
	{
		// Rollback markers: lockedDeviceNode is set only once the session has started, and
		// pausedViewNode only once polling is paused, so the catch blocks undo just the steps that
		// completed; both are cleared again after an inline cleanup or once all steps succeed.
		IDeviceNode lockedDeviceNode = null;
		IViewNode pausedViewNode = null;
		try
		{
			var node = _addressSpace.GetNode(Specifier.NodeRelativePath, Specifier.CallContext);
			var deviceNode = node as IDeviceNode;
			if (deviceNode == null)
			{
				// A path that resolves to a non-device node fails before anything is locked, so
				// the catch has nothing to roll back.
				throw new StatusException(new Status(StatusCodes.InformationModelStatus.InformationInvalidPath, default(StatusType), false), $"Node is not a Device Node, node relative path : {node.BrowsePath}");
			}

			deviceNode.Lock(Specifier.CallContext.UserContext);

			// The callback is empty and the status is taken from EndStart right away, so the
			// session start runs as one step in sequence.
			var asyncResult = deviceNode.Session.BeginStart(ar => { }, null);
			var status = deviceNode.Session.EndStart(asyncResult);
			if (!status.IsSuccessful)
			{
				// The session did not start, so only the lock taken above is released;
				// lockedDeviceNode is still null here, so the catch skips the rollback.
				deviceNode.Unlock(Specifier.CallContext.UserContext);
				throw new StatusException(status, "Error Entering Direct Access for Device Activity Tracker.");
			}
			lockedDeviceNode = deviceNode;

			var onlineReference = deviceNode.GetReference("Online", Specifier.CallContext);
			// The cast throws if the Online target is not a view node; that exception reaches the
			// general catch, which stops the session and unlocks because lockedDeviceNode is
			// already set.
			var viewNode = (IViewNode)_addressSpace.GetNode(onlineReference.Target.NodeId);
			var pausePollingSpecifier = new PausePollingSpecifier(Specifier.CallContext);
			asyncResult = viewNode.ConfigurationManager.BeginPausePolling(pausePollingSpecifier, ar => { }, null);
			var pausePollingResult = viewNode.ConfigurationManager.EndPausePolling(asyncResult);
			if (!pausePollingResult.Status.IsSuccessful)
			{
				// Polling never paused, so cleanup stops the session and unlocks; a failed stop is
				// only logged, so the unlock still runs.
				asyncResult = deviceNode.Session.BeginStop(ar => { }, null);
				status = deviceNode.Session.EndStop(asyncResult);
				if (!status.IsSuccessful)
				{
					var resumeEntry = new LogEntry("Error resuming Activities",
						new List<string> { "General", "Information Model" },
						null,
						TraceEventType.Warning);
					resumeEntry.ExtendedProperties.Add("Status", status);
					_logger.Log(resumeEntry);
				}
				deviceNode.Unlock(Specifier.CallContext.UserContext);
				// Cleared before throwing so the catch does not stop the session and unlock a
				// second time.
				lockedDeviceNode = null;
				throw new StatusException(pausePollingResult.Status, "Error Entering Direct Access -Pause Polling Failed.");
			}
			pausedViewNode = viewNode;

			var actionManager = _actionManagerResolver.ResolveForNode(deviceNode);
			asyncResult = actionManager.BeginStartManager(ar => { }, null);
			status = actionManager.EndStartManager(asyncResult);
			if (!status.IsSuccessful)
			{
				// Kept apart from status, which is reused below for the session stop, so the
				// thrown exception reports the action manager failure.
				var actionManagerStatus = status;
				var actionManagerEntry = new LogEntry("Failed to Enter Direct Access for Action Manager.",
					new List<string> { "General", "Information Model" },
					null,
					TraceEventType.Warning);
				actionManagerEntry.ExtendedProperties.Add("Status", actionManagerStatus);
				_logger.Log(actionManagerEntry);

				// Undoes the pause and then the session start, in reverse order; each failure is
				// logged and the remaining steps still run.
				var resumePollingSpecifier = new ResumePollingSpecifier(Specifier.CallContext);
				asyncResult = viewNode.ConfigurationManager.BeginResumePolling(resumePollingSpecifier, ar => { }, null);
				var resumePollingResult = viewNode.ConfigurationManager.EndResumePolling(asyncResult);
				if (!resumePollingResult.Status.IsSuccessful)
				{
					var pollingEntry = new LogEntry("Error resuming Polling",
						new List<string> { "General", "Information Model" },
						null,
						TraceEventType.Warning);
					pollingEntry.ExtendedProperties.Add("Status", resumePollingResult.Status);
					_logger.Log(pollingEntry);
				}

				asyncResult = deviceNode.Session.BeginStop(ar => { }, null);
				status = deviceNode.Session.EndStop(asyncResult);
				if (!status.IsSuccessful)
				{
					var activitiesEntry = new LogEntry("Error resuming Activities",
						new List<string> { "General", "Information Model" },
						null,
						TraceEventType.Warning);
					activitiesEntry.ExtendedProperties.Add("Status", status);
					_logger.Log(activitiesEntry);
				}
				deviceNode.Unlock(Specifier.CallContext.UserContext);
				lockedDeviceNode = null;
				throw new StatusException(actionManagerStatus, "Error Entering Direct Access -Pause Action Manager Failed.");
			}
			// All four steps succeeded, so a later exception from the communication lock or the
			// notification no longer rolls back direct access.
			lockedDeviceNode = null;
			pausedViewNode = null;

			// A failed communication lock is only logged as a warning; the activity still reports
			// success.
			if (!_communicationLockingManager.Lock(new LockingManagerSpecifier(deviceNode.SystemId, Specifier.CallContext)).Status.IsSuccessful)
			{
				var lockEntry = new LogEntry("Warning.  Unable to lock communiction while entering direct access.",
					new List<string> { "General", "Information Model" },
					null,
					TraceEventType.Warning);
				lockEntry.ExtendedProperties.Add("UserContext", Specifier.CallContext.UserContext);
				_logger.Log(lockEntry);
			}

			_notificationService.ReportNotification(new EnterDirectAccessEvent(deviceNode.SystemId, Specifier.CallContext));

			// Success returns a new Node holding only the identity fields of the resolved node.
			Result = new DirectAccessResult(Target, new Status(null, default(StatusType), true), new Node() { NodeId = node.NodeId, BrowseName = node.BrowseName, BrowsePath = node.BrowsePath, TypeDefinition = node.TypeDefinition });
		}
		catch (StatusException ex)
		{
			if (lockedDeviceNode != null)
			{
				RollBackDirectAccess(lockedDeviceNode, pausedViewNode);
			}
			// The status carried by the exception becomes the result status, with no node
			// attached.
			Result = new DirectAccessResult(Target, ex.Status, null);
			var logEntry = new LogEntry("Direct Access Activity RunAsync() ended unsuccessfully with StatusException.",
				new List<string> { "General", "Information Model" },
				null,
				TraceEventType.Error);
			logEntry.ExtendedProperties.Add("Activity", this);
			logEntry.ExtendedProperties.Add("Exception", ex);
			_logger.Log(logEntry);
		}
		catch (Exception ex)
		{
			if (lockedDeviceNode != null)
			{
				RollBackDirectAccess(lockedDeviceNode, pausedViewNode);
			}
			Result = new DirectAccessResult(
					Target, 
					new Status(StatusCodes.InformationModelStatus.Good, default(StatusType), false), 
					null);
			var logEntry = new LogEntry("Unhandled exception occurred while executing RunAsync() for enter DirectAccess Mode activity.",
				new List<string> { "General", "Information Model" },
				null,
				TraceEventType.Error);
			logEntry.ExtendedProperties.Add("Activity", this);
			logEntry.ExtendedProperties.Add("Exception", ex);
			_logger.Log(logEntry);
		}
		// Both catch blocks swallow their exception, so completion is raised on every path.
		RaiseCompleted();
	}

	/// <summary>
	/// Undoes direct access after an exception: resumes polling when it had been paused, stops the
	/// session, then unlocks the device node. Each step has its own try, so a step that throws is
	/// logged and the later steps still run.
	/// </summary>
	private void RollBackDirectAccess(IDeviceNode deviceNode, IViewNode viewNode)
	{
		Action<Exception> logFailure = ex =>
		{
			var rollbackEntry = new LogEntry("Error resuming Activities",
				new List<string> { "General", "Information Model" },
				null,
				TraceEventType.Warning);
			rollbackEntry.ExtendedProperties.Add("Exception", ex);
			_logger.Log(rollbackEntry);
		};
		if (viewNode != null)
		{
			try
			{
				var resumeResult = viewNode.ConfigurationManager.BeginResumePolling(new ResumePollingSpecifier(Specifier.CallContext), ar => { }, null);
				viewNode.ConfigurationManager.EndResumePolling(resumeResult);
			}
			catch (Exception ex)
			{
				logFailure(ex);
			}
		}
		try
		{
			var stopResult = deviceNode.Session.BeginStop(ar => { }, null);
			deviceNode.Session.EndStop(stopResult);
		}
		catch (Exception ex)
		{
			logFailure(ex);
		}
		try
		{
			deviceNode.Unlock(Specifier.CallContext.UserContext);
		}
		catch (Exception ex)
		{
			logFailure(ex);
		}
	}
}
