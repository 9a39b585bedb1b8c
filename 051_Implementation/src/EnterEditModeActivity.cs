/*
 * Puts an access control node into edit mode asynchronously. Invoke resolves the node from the
 * specifier's path, keeps it in _accessControlNode and starts BeginEnterEditMode with
 * EnterEditModCallback. That callback later ends the call, builds the result and raises
 * completion. Invoke raises completion itself only when an exception stops it, so on the normal
 * path completion comes from the callback.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;

/// <summary>
/// Provides enter edit mode functionality to devices
/// </summary>
public class EnterEditModeActivity : NodeActivityBase
{
	/// <summary>
	/// Set in Invoke and read in the callback, which has no other way to reach the resolved node;
	/// it is null until Invoke has resolved it.
	/// </summary>
	private IAccessControlNode _accessControlNode;
	private readonly IAddressSpace _addressSpace;
	private readonly ILogger _logger;

	/// <summary>
	/// Hides the base Specifier with the typed edit-mode specifier; the getter returns null if the
	/// stored specifier has another type, and the setter stores through SetNodeSpecifier.
	/// </summary>
	private new EnterEditModeSpecifier Specifier
	{
		get { return base.Specifier as EnterEditModeSpecifier; }
		set { SetNodeSpecifier(value); }
	}

	/// <summary>
	/// Initializes a new instance of the <see cref="EnterEditModeActivity"/> class
	/// </summary>
	/// <param name="addressSpace">.</param>
	/// <param name="specifier"><see cref="EnterEditModeSpecifier"/></param>
	/// <param name="asyncResult">asynchronous result instance</param>
	/// <param name="logger">logger</param>
	public EnterEditModeActivity(IAddressSpace addressSpace, EnterEditModeSpecifier specifier, IAsyncResult asyncResult, ILogger logger) : base(asyncResult, specifier.Id, specifier.CallContext)
	{
		_addressSpace = addressSpace;
		Specifier = specifier;
		_logger = logger;
	}

	/// <summary>
	/// Implements the code in activity to move node to edit mode
	/// All device types are supported through this implementation
	/// </summary>
	public override void Invoke()
	{
		try
		{
			var node = _addressSpace.GetNode(base.Specifier.NodeRelativePath, base.Specifier.CallContext);
			_accessControlNode = node as IAccessControlNode;
			// A node that does not support access control fails with a no-match status before any
			// edit-mode call starts.
			if (_accessControlNode == null)
			{
				throw new StatusException(new Status(StatusCodes.InformationModelStatus.InformationNoMatch, default(StatusType), false), $"Node is not a AccessControlNode, node relative path : {node.BrowsePath}");
			}
			// Because the callback and this are passed in, Result and completion are set in
			// EnterEditModCallback, not here.
			_accessControlNode.BeginEnterEditMode(Specifier.CallContext, EnterEditModCallback, this);
		}
		catch (StatusException ex)
		{
			Result = new EnterEditModeResult(Target, ex.Status, null);
			var logEntry = new LogEntry("RunAsync() ended unsuccessfully with StatusException.",
				new List<string> { "General", "Information Model" },
				null,
				TraceEventType.Error);
			logEntry.ExtendedProperties.Add("Activity", this);
			logEntry.ExtendedProperties.Add("Exception", ex);
			_logger.Log(logEntry);
			// Completion must be raised here because the callback never runs when the call was not
			// started.
			RaiseCompleted();
		}
		catch (Exception ex)
		{
			Result = new EnterEditModeResult(Target, new Status(StatusCodes.InformationModelStatus.Good, default(StatusType), false), null);
			var logEntry = new LogEntry("Unhandled exception occurred while executing RunAsync() for enter edit mode activity.",
				new List<string> { "General", "Information Model" },
				null,
				TraceEventType.Error);
			logEntry.ExtendedProperties.Add("Activity", this);
			logEntry.ExtendedProperties.Add("Exception", ex);
			_logger.Log(logEntry);
			RaiseCompleted();
		}
	}

	/// <summary>
	/// Implements the code to set Enter edit mode result
	/// </summary>
	private void EnterEditModCallback(IAsyncResult ar)
	{
		// Either the End result or the status from a caught exception becomes the result status;
		// exceptions are not rethrown.
		Status status;
		try
		{
			status = _accessControlNode.EndEnterEditMode(ar);
		}
		catch (StatusException ex)
		{
			status = ex.Status;
			var logEntry = new LogEntry("EnterEditModCallback() ended unsuccessfully with statusException.",
				new List<string> { "General", "Information Model" },
				null,
				TraceEventType.Error);
			logEntry.ExtendedProperties.Add("Activity", this);
			logEntry.ExtendedProperties.Add("Exception", ex);
			_logger.Log(logEntry);
		}
		catch (Exception ex)
		{
			status = new Status(StatusCodes.InformationModelStatus.Good, default(StatusType), false);
			var logEntry = new LogEntry("Unhandled exception occurred while executing EnterEditModCallback() for enter edit activity.",
				new List<string> { "General", "Information Model" },
				null,
				TraceEventType.Error);
			logEntry.ExtendedProperties.Add("Activity", this);
			logEntry.ExtendedProperties.Add("Exception", ex);
			_logger.Log(logEntry);
		}
		// The node identity is attached to the result whether or not entering edit mode succeeded.
		var node = (INode)_accessControlNode;
		Result = new EnterEditModeResult(Target, status, new Node() { NodeId = node.NodeId, BrowseName = node.BrowseName, BrowsePath = node.BrowsePath, TypeDefinition = node.TypeDefinition });
		// Completion for the asynchronous path is raised here, after Result is set.
		RaiseCompleted();
	}
}
