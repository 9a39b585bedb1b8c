using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Logging.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Velledex.CCS.InformationModel.Data;

/// <summary>
/// The unlock activity class.
/// </summary>
public class UnlockActivity : NodeActivityBase
{
	/// <summary>
	/// The address space
	/// </summary>
	private readonly IAddressSpace _addressSpace;

	/// <summary>
	/// The logger
	/// </summary>
	private readonly ILogger _logger;

	/// <summary>
	/// The Device node
	/// </summary>
	private IAccessControlNode deviceNode;

	/// <summary>
	/// Gets or sets UnlockSpecifier object.
	/// </summary>
	private UnlockSpecifier ActivitySpecifier
	{
		// Yields null if the stored specifier is not an UnlockSpecifier, which would make the
		// CallContext read in Invoke throw.
		get { return Specifier as UnlockSpecifier; }
		set { SetNodeSpecifier(value); }
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="UnlockActivity" /> class.
	/// </summary>
	/// <param name="addressSpace">The address space.</param>
	/// <param name="specifier">Specifier for Unlock method.</param>
	/// <param name="asyncResult">IAsyncResult instance of the asynchronous operation.</param>
	/// <param name="logger">The logger.</param>
	public UnlockActivity(IAddressSpace addressSpace, UnlockSpecifier specifier, IAsyncResult asyncResult, ILogger logger)
		: base(asyncResult, specifier.Id, specifier.CallContext)
	{
		_addressSpace = addressSpace;
		ActivitySpecifier = specifier;
		_logger = logger;
	}

	/// <summary>
	/// Processes the work of the thread.
	/// </summary>
	public override void Invoke()
	{
		try
		{
			var node = _addressSpace.GetNode(Specifier.NodeRelativePath, Specifier.CallContext);

			// Retrieve Device Node from search result
			deviceNode = node as IAccessControlNode;

			if (deviceNode == null)
			{
				// Only access control nodes can be unlocked; any other node type ends the activity
				// with AccessControlNodeIsNotDevice.
				throw new StatusException(new Status(StatusCodes.InformationModelStatus.AccessControlNodeIsNotDevice),
					$"Node is not a AccessControlNode, node relative path : {node.BrowsePath}");
			}

			// Completion is raised by UnlockCallback on success; Invoke raises it only when the
			// unlock could not be started.
			deviceNode.BeginUnlock(ActivitySpecifier.CallContext, new AsyncCallback(UnlockCallback), this);
		}
		catch (StatusException ex)
		{
			Result = new UnlockResult(Target, ex.Status, null);

			// Log Unhandled Exception
			var logEntry = new LogEntry("RunAsync() ended unsuccessfully with StatusException.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
			logEntry.ExtendedProperties.Add("Activity", this);
			logEntry.ExtendedProperties.Add("Exception", ex);

			_logger.Log(logEntry);

			RaiseCompleted();
		}
		catch (Exception ex)
		{
			Result = new UnlockResult(Target, new Status(StatusCodes.InformationModelStatus.UnexpectedError), null);

			// Log Unhandled Exception
			var logEntry = new LogEntry("Unhandled exception occurred while executing RunAsync() for unlock activity.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
			logEntry.ExtendedProperties.Add("Activity", this);
			logEntry.ExtendedProperties.Add("Exception", ex);

			_logger.Log(logEntry);

			RaiseCompleted();
		}
	}

	/// <summary>
	/// Unlock callback.
	/// </summary>
	/// <param name="async">The asynchronous.</param>
	private void UnlockCallback(IAsyncResult async)
	{
		Status unlockStatus;

		try
		{
			// EndUnlock must be called on the same node that began the unlock, with the async
			// result it handed back.
			unlockStatus = deviceNode.EndUnlock(async);
		}
		catch (StatusException status)
		{
			unlockStatus = status.Status;

			// Log Unhandled Exception
			var logEntry = new LogEntry("UnlockCallback() ended unsuccessfully with statusException.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
			logEntry.ExtendedProperties.Add("Activity", this);
			logEntry.ExtendedProperties.Add("Exception", status);

			_logger.Log(logEntry);
		}
		catch (Exception ex)
		{
			// Any exception other than StatusException is reported as UnexpectedError, and its
			// details go only to the log.
			unlockStatus = new Status(StatusCodes.InformationModelStatus.UnexpectedError);
			// Log Unhandled Exception
			var logEntry = new LogEntry("Unhandled exception occurred while executing UnlockCallback() for unlock activity.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
			logEntry.ExtendedProperties.Add("Activity", this);
			logEntry.ExtendedProperties.Add("Exception", ex);

			_logger.Log(logEntry);
		}

		// Create result
		Result =  new UnlockResult(Target, unlockStatus, new Node
		{
			NodeId = deviceNode.NodeId,
			BrowseName = deviceNode.BrowseName,
			BrowsePath = deviceNode.BrowsePath,
			TypeDefinition = deviceNode.TypeDefinition
		});

		RaiseCompleted();
	}
}
