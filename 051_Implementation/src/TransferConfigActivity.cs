/*
 * Finds the node at the specifier's relative path, requires it to be both a view node and a
 * config-transfer node, and starts the config transfer on the action manager resolved for that
 * node's access-control node. Invoke begins the asynchronous call, and TransferConfigCallback ends
 * it, stores the result and raises completion. The deviceViewNode field carries the resolved node
 * from Invoke to the callback, so the callback depends on Invoke having set it. A failure before
 * the asynchronous call starts becomes a failed result, and completion is raised at once.
 */
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Interfaces.Results;

public class TransferConfigActivity : NodeActivityBase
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
	/// The device view node found at NodeRelativePath
	/// </summary>
	private IViewNode deviceViewNode;
	/// <summary>
	/// The action manager resolver
	/// </summary>
	private readonly IActionManagerResolver _actionManagerResolver;

	/// <summary>
	/// Represents the Specifier for Transfer Config method
	/// </summary>
	private TransferConfigSpecifier ActivitySpecifier
	{
		// Returns null if the stored node specifier is not a TransferConfigSpecifier; the
		// constructor stores the one it is given.
		get { return Specifier as TransferConfigSpecifier; }
		set { SetNodeSpecifier(value); }
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="TransferConfigActivity"/> class.
	/// </summary>
	/// <param name="addressSpace">The address space.</param>
	/// <param name="specifier">Specifier for Transfer Config method.</param>
	/// <param name="actionManagerResolver">The action manager resolver.</param>
	/// <param name="asyncResult">IAsyncResult instance of the asynchronous operation.</param>
	/// <param name="logger">The logger.</param>
	public TransferConfigActivity(IAddressSpace addressSpace, TransferConfigSpecifier specifier, IActionManagerResolver actionManagerResolver, IAsyncResult asyncResult, ILogger logger)
		: base(asyncResult, specifier.Source.SystemId, specifier.CallContext)
	{
		_addressSpace = addressSpace;
		_logger = logger;
		ActivitySpecifier = specifier;
		_actionManagerResolver = actionManagerResolver;
	}

	/// <summary>
	/// Processes the work of the thread.
	/// </summary>
	public override void Invoke()
	{
		try
		{
			var node = _addressSpace.GetNode(Specifier.NodeRelativePath, Specifier.CallContext);
			// Both casts are taken on the same node, so one object has to serve as the view node
			// and as the transfer target.
			deviceViewNode = node as IViewNode;
			var transferConfigNode = node as IConfigTransfer;

			// A node that is a view node but not a config-transfer node is rejected here too, with
			// NotImplemented.
			if (deviceViewNode == null || transferConfigNode == null)
			{
				throw new StatusException(new Status(StatusCodes.InformationModelStatus.NotImplemented),
						$"Fail to retrieve Scan Device View node from address space with node relative path: {Specifier.NodeRelativePath}.  This might not be supported on this node.");
			}

			// The manager is picked by the view node's access-control node; the callback resolves
			// it again the same way to end the call.
			var actionManager = _actionManagerResolver.ResolveForNode(deviceViewNode.AccessControlNode);
			// A new specifier is built from the node id and relative path, plus the caller's
			// source, destination, call context and IgnorePreChecks flag.
			var transferSpecifier = new TransferConfigSpecifier(Specifier.NodeRelativePath.NodeId, Specifier.NodeRelativePath.RelativePath, ActivitySpecifier.Source, ActivitySpecifier.Destination, ActivitySpecifier.CallContext, ActivitySpecifier.IgnorePreChecks);
			// No state object is passed, because the callback reads deviceViewNode instead; on
			// this path completion is raised only from the callback.
			actionManager.BeginTransferConfigSpecified(transferConfigNode, transferSpecifier, TransferConfigCallback, null);
		}
		catch (Exception ex)
		{
			// Defaults to UnexpectedError; a StatusException keeps its own status, for example
			// NotImplemented from the cast check above.
			var status = new Status(StatusCodes.InformationModelStatus.UnexpectedError);
			var statusException = ex as StatusException;
			if (statusException != null)
				status = statusException.Status;

			this.Result = new TransferConfigResult(ActivitySpecifier.Id, status, null);
			//Log the error.
			var logEntry = new LogEntry("Unhandled exception occurred while executing TransferConfig Activity", new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
			logEntry.ExtendedProperties.Add("Activity", this);
			logEntry.ExtendedProperties.Add("Exception", ex);
			this._logger.Log(logEntry);
			RaiseCompleted();
		}
	}

	/// <summary>
	/// Transfer config callback.
	/// </summary>
	/// <param name="async">The asynchronous result.</param>
	private void TransferConfigCallback(IAsyncResult async)
	{
		Status transferStatus;
		// Stays null when ending the transfer throws, so the result then carries no parameter
		// errors.
		IEnumerable<TransferConfigParameterErrorResult> parameterErrors = null;

		try
		{
			// Ending on the same manager that began the call relies on ResolveForNode returning it
			// again for the same access-control node.
			var transferResult = _actionManagerResolver.ResolveForNode(deviceViewNode.AccessControlNode).EndTransferConfigSpecified(async);
			transferStatus = transferResult.Status;
			parameterErrors = transferResult.ParameterErrorResultList;
		}
		catch (StatusException status)
		{
			transferStatus = status.Status;

			var logEntry = new LogEntry("TransferConfigCallback() ended unsuccessfully with statusException.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
			logEntry.ExtendedProperties.Add("Activity", this);
			logEntry.ExtendedProperties.Add("Exception", status);
			_logger.Log(logEntry);
		}
		catch (Exception ex)
		{
			transferStatus = new Status(StatusCodes.InformationModelStatus.UnexpectedError);

			var logEntry = new LogEntry("Unhandled exception occurred while executing TransferConfigCallback() for pause polling activity.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
			logEntry.ExtendedProperties.Add("Activity", this);
			logEntry.ExtendedProperties.Add("Exception", ex);
			_logger.Log(logEntry);
		}

		// Reached whether ending succeeded or threw, so each callback sets a result and raises
		// completion exactly once.
		Result = new TransferConfigResult(ActivitySpecifier.Id, transferStatus, parameterErrors);
		RaiseCompleted();
	}
}
