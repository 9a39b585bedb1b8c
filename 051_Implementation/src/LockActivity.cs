/*
 * Runs a lock request against one node of the address space as an asynchronous activity. Invoke
 * looks the node up by the specifier's relative path, requires it to be an access control node,
 * and starts BeginLock with LockCallback as the callback and the activity itself as state. The
 * node found in Invoke is kept in a field so LockCallback can end the call and describe that node
 * in the result. Both an early failure in Invoke and the callback set Result to a LockResult and
 * then call RaiseCompleted; exceptions are logged and turned into a status rather than rethrown.
 */
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.DotNet.Interfaces;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using System;
using System.Collections.Generic;
using Data = Velledex.CCS.InformationModel.Data;

/// <summary>
/// The lock async activity implementation.
/// </summary>
public class LockActivity : NodeActivityBase
{
    /// <summary>
    /// Access control node under process
    /// </summary>
    private IAccessControlNode _accessControlNode;

    /// <summary>
    /// The address space
    /// </summary>
    private readonly IAddressSpace _addressSpace;

    /// <summary>
    /// The logger
    /// </summary>
    private readonly ILogger _logger;

    /// <summary>
    /// Gets or sets the lock specifier.
    /// </summary>
    /// <value>
    /// The lock specifier.
    /// </value>
    private LockSpecifier LockSpecifier
    {
        // Reads the specifier back from the base with an as cast, so this yields null if the
        // stored specifier is not a LockSpecifier.
        get { return Specifier as LockSpecifier; }
        set { SetNodeSpecifier(value); }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="LockActivity"/> class.
    /// </summary>
    /// <param name="addressSpace">The address space.</param>
    /// <param name="lockSpecifier">The lock specifier.</param>
    /// <param name="asyncResult">The asynchronous result.</param>
    /// <param name="logger">The logger.</param>
    public LockActivity(IAddressSpace addressSpace, LockSpecifier lockSpecifier, IAsyncResult asyncResult, ILogger logger) : base(asyncResult, lockSpecifier.Id, lockSpecifier.CallContext)
    {
        _addressSpace = addressSpace;
        // A null lockSpecifier already fails in the base constructor call, before this body runs,
        // because its Id and CallContext are read there.
        LockSpecifier = lockSpecifier;
        _logger = logger;
    }

    /// <summary>
    /// Invokes BeginLock on the Node.
    /// </summary>
    public override void Invoke()
    {
        try
        {
            // The lookup uses the specifier's call context; any exception it throws falls into the
            // catches below.
            var node = _addressSpace.GetNode(LockSpecifier.NodeRelativePath, LockSpecifier.CallContext);
            _accessControlNode = node as IAccessControlNode;
            // A node of another type is rejected by throwing a StatusException that the first
            // catch handles, so the result carries that status and no node data. If GetNode
            // returned null, reading node.BrowsePath throws instead and the general catch reports
            // Unknown.
            if(_accessControlNode == null)
            {
                throw new StatusException(new Status(StatusCodes.InformationModelStatus.InvalidRequestedUnitIdAccess), String.Format("Node is not a AccessControlNode, node relative path : {0}", node.BrowsePath));
            }

            // On success, completion moves to LockCallback; this method neither sets Result nor
            // raises completion itself.
            _accessControlNode.BeginLock(LockSpecifier.CallContext, LockCallback, this);
        }
        catch (StatusException ex)
        {
            // Failure before the lock was started: the result gets the exception's status and null
            // node data, and completion is raised here instead of in LockCallback.
            Result = new LockResult(Target, ex.Status, null);

            var logEntry = new LogEntry("RunAsync() ended unsuccessfully with StatusException.", new List<string> { "General", "Information Model" }, null, System.Diagnostics.TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Activity", this);
            logEntry.ExtendedProperties.Add("Exception", ex);
            _logger.Log(logEntry);

            RaiseCompleted();
        }
        catch (Exception ex)
        {
            // Any exception other than StatusException is reported with the Unknown status code.
            Result = new LockResult(Target, new Status(StatusCodes.InformationModelStatus.Unknown), null);

            var logEntry = new LogEntry("Unhandled exception occurred while executing RunAsync() for lock activity.", new List<string> { "General", "Information Model" }, null, System.Diagnostics.TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Activity", this);
            logEntry.ExtendedProperties.Add("Exception", ex);
            _logger.Log(logEntry);

            RaiseCompleted();
        }
    }

    /// <summary>
    /// Called when [Lock operation has completed].
    /// </summary>
    /// <param name="asyncResult">The asynchronous result.</param>
    private void LockCallback(IAsyncResult asyncResult)
    {
        Status status;
        try
        {
            // EndLock returns the lock status directly; exceptions are mapped to a status below
            // instead of escaping the callback.
            status = _accessControlNode.EndLock(asyncResult);
        }
        catch (StatusException ex)
        {
            status = ex.Status;

            var logEntry = new LogEntry("LockCallback() ended unsuccessfully with statusException.", new List<string> { "General", "Information Model" }, null, System.Diagnostics.TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Activity", this);
            logEntry.ExtendedProperties.Add("Exception", ex);
            _logger.Log(logEntry);
        }
        catch (Exception ex)
        {
            status = new Status(StatusCodes.InformationModelStatus.Unknown);

            var logEntry = new LogEntry("Unhandled exception occurred while executing LockCallback() for enter lock activity.", new List<string> { "General", "Information Model" }, null, System.Diagnostics.TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Activity", this);
            logEntry.ExtendedProperties.Add("Exception", ex);
            _logger.Log(logEntry);
        }

        // Node data is filled in even when the lock failed, because _accessControlNode was
        // assigned in Invoke before BeginLock was called.
        Result = new LockResult(Target, status, new Data.Node()
        {
            NodeId = _accessControlNode.NodeId,
            BrowseName = _accessControlNode.BrowseName,
            BrowsePath = _accessControlNode.BrowsePath,
            TypeDefinition = _accessControlNode.TypeDefinition
        });

        // Completion is raised after the result is set, whether EndLock succeeded or threw.
        RaiseCompleted();
    }
}
