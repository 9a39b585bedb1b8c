/*
 * Runs a pause-polling request against one node of the address space as an asynchronous activity.
 * Invoke resolves the node from the specifier's relative path and requires it to be the concrete
 * DeviceOnlineViewNode type, not just an interface. It then starts BeginPausePolling with
 * PausePollingCallback and the activity itself as state. The node is kept in a field for the
 * callback, which ends the call, takes the Status of what EndPausePolling returns and builds a
 * PausePollingResult describing that node. Failures before the call starts set a result with no
 * node data and raise completion in Invoke; exceptions are logged, not rethrown.
 */
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;
using System;
using System.Collections.Generic;
using Data = Velledex.CCS.InformationModel.Data;

/// <summary>
/// The pause polling async activity implementation.
/// </summary>
public class PausePollingActivity : NodeActivityBase
{
    /// <summary>
    /// The device online view node under process
    /// </summary>
    private DeviceOnlineViewNode _deviceOnlineViewNode;

    /// <summary>
    /// The address space
    /// </summary>
    private readonly IAddressSpace _addressSpace;

    /// <summary>
    /// The logger
    /// </summary>
    private readonly ILogger _logger;

    /// <summary>
    /// Gets or sets the pause polling specifier.
    /// </summary>
    /// <value>
    /// The pause polling specifier.
    /// </value>
    private PausePollingSpecifier PausePollingSpecifier
    {
        // The as cast makes this null if the base holds a specifier of another type.
        get { return Specifier as PausePollingSpecifier; }
        set { SetNodeSpecifier(value); }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PausePollingActivity"/> class.
    /// </summary>
    /// <param name="addressSpace">The address space.</param>
    /// <param name="pausePollingSpecifier">The pause polling specifier.</param>
    /// <param name="asyncResult">The asynchronous result.</param>
    /// <param name="logger">The logger.</param>
    public PausePollingActivity(IAddressSpace addressSpace, PausePollingSpecifier pausePollingSpecifier, IAsyncResult asyncResult, ILogger logger) : base(asyncResult, pausePollingSpecifier.Id, pausePollingSpecifier.CallContext)
    {
        _addressSpace = addressSpace;
        // The base constructor has already read Id and CallContext from the same specifier, so a
        // null argument fails before this line.
        PausePollingSpecifier = pausePollingSpecifier;
        _logger = logger;
    }

    /// <summary>
    /// Invokes BeginPause on the Node.
    /// </summary>
    public override void Invoke()
    {
        try
        {
            // Lookup failures surface as exceptions and are handled by the catches below.
            var node = _addressSpace.GetNode(PausePollingSpecifier.NodeRelativePath, PausePollingSpecifier.CallContext);
            _deviceOnlineViewNode = node as DeviceOnlineViewNode;
            // A wrong node type is turned into a StatusException so the first catch reports it
            // with that specific status. A null node makes node.BrowsePath throw, which lands in
            // the general catch with status Unknown.
            if (_deviceOnlineViewNode == null)
            {
                throw new StatusException(new Status(StatusCodes.InformationModelStatus.InvalidRequestedIdServerAccess), String.Format("Node is not a DeviceOnlineViewNode, node relative path : {0}", node.BrowsePath));
            }
           // After this call the result and completion come from PausePollingCallback.
           _deviceOnlineViewNode.BeginPausePolling(PausePollingSpecifier.CallContext, PausePollingCallback, this);
        }
        catch (StatusException ex)
        {
            // The result has no node data, since the call never started; completion is raised here
            // because the callback path was not reached.
            Result = new PausePollingResult(Target, ex.Status, null);

            var logEntry = new LogEntry("RunAsync() ended unsuccessfully with StatusException.", new List<string> { "General", "Information Model" }, null, System.Diagnostics.TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Activity", this);
            logEntry.ExtendedProperties.Add("Exception", ex);
            _logger.Log(logEntry);

            RaiseCompleted();
        }
        catch (Exception ex)
        {
            // Unexpected exceptions are reduced to the Unknown status code and logged with the
            // activity.
            Result = new PausePollingResult(Target, new Status(StatusCodes.InformationModelStatus.Unknown), null);

            var logEntry = new LogEntry("Unhandled exception occurred while executing RunAsync() for pause polling activity.", new List<string> { "General", "Information Model" }, null, System.Diagnostics.TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Activity", this);
            logEntry.ExtendedProperties.Add("Exception", ex);
            _logger.Log(logEntry);

            RaiseCompleted();
        }
    }

    /// <summary>
    /// Called when [PausePolling operation has been completed].
    /// </summary>
    /// <param name="asyncResult">The asynchronous result.</param>
    private void PausePollingCallback(IAsyncResult asyncResult)
    {
        Status status;
        try
        {
            // Only the Status of the end result is kept; the rest of the returned object is not
            // used.
            status = _deviceOnlineViewNode.EndPausePolling(asyncResult).Status;
        }
        catch (StatusException ex)
        {
            status = ex.Status;

            var logEntry = new LogEntry("PausePollingCallback() ended unsuccessfully with statusException.", new List<string> { "General", "Information Model" }, null, System.Diagnostics.TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Activity", this);
            logEntry.ExtendedProperties.Add("Exception", ex);
            _logger.Log(logEntry);
        }
        catch (Exception ex)
        {
            // Non-status exceptions map to Unknown so the callback still produces a result.
            status = new Status(StatusCodes.InformationModelStatus.Unknown);

            var logEntry = new LogEntry("Unhandled exception occurred while executing PausePollingCallback() for pause polling activity.", new List<string> { "General", "Information Model" }, null, System.Diagnostics.TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Activity", this);
            logEntry.ExtendedProperties.Add("Exception", ex);
            _logger.Log(logEntry);
        }

        // Node data can be read even after a failure, because the field was set in Invoke before
        // BeginPausePolling was called.
        Result = new PausePollingResult(Target, status, new Data.Node()
        {
            NodeId = _deviceOnlineViewNode.NodeId,
            BrowseName = _deviceOnlineViewNode.BrowseName,
            BrowsePath = _deviceOnlineViewNode.BrowsePath,
            TypeDefinition = _deviceOnlineViewNode.TypeDefinition
        });

        // Raised on success and failure alike, after Result is assigned.
        RaiseCompleted();
    }
}
