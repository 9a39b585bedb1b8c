/*
 * Breaks the lock held on an access control node as an asynchronous activity. Invoke looks up the
 * node by the specifier's Id and requires it to be an IAccessControlNode. If the node is also a
 * device node in DirectAccess state, Invoke first runs
 * ExitDirectAccessActivity.ExecuteExitDirectAccess synchronously and aborts when that result is
 * unsuccessful. It then starts BeginBreakLock. The callback ends the call, maps any exception to a
 * status, builds the result with the node's identity and raises completion. Failures in Invoke
 * produce a result without node data, are logged and complete the activity at once. The node field
 * carries state from Invoke to the callback.
 */
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.LockingManager.Interfaces;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;
using System;
using System.Diagnostics;

/// <summary>
/// BreakLockAccessControl activity class.
/// </summary>
public class BreakLockAccessControlActivity : ActivityBase
{
    /// <summary>
    /// Set by Invoke before BeginBreakLock is started, then read by the callback to end the call
    /// and fill the result.
    /// </summary>
    private Velledex.CCS.InformationModel.Fdi.Interfaces.IAccessControlNode node;

    private readonly IAddressSpace addressSpace;

    /// <summary>
    /// This dependency and the next two are used here only to pass to the direct-access exit step.
    /// </summary>
    private readonly ICommunicationLockingManager communicationLockManager;

    private readonly IActionManagerResolver actionManagerResolver;

    private readonly INotificationService notificationService;

    private readonly ILogger logger;

    /// <summary>
    /// Gets or sets the specifier of the activity that got initialized, of type <see cref="BreakLockAccessControlSpecifier"/>.
    /// </summary>
    private BreakLockAccessControlSpecifier Specifier { get; set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="BreakLockAccessControlActivity"/> class.
    /// </summary>
    /// <param name="specifier">breakLockAccessControlSpecifier parameter of activity type <see cref="BreakLockAccessControlSpecifier"/></param>
    /// <param name="addressSpace">addressSpace parameter of activity type <see cref="IAddressSpace"/></param>
    /// <param name="communicationLockManager">communicationLockManager parameter of class ICommunicationLockingManager</param>
    /// <param name="actionManagerResolver">actionManagerResolver parameter</param>
    /// <param name="notificationService">notificationService parameter</param>
    /// <param name="logger">logger parameter</param>
    /// <param name="asyncResult">asyncResult parameter</param>
    public BreakLockAccessControlActivity(BreakLockAccessControlSpecifier specifier, IAddressSpace addressSpace, ICommunicationLockingManager communicationLockManager, IActionManagerResolver actionManagerResolver, INotificationService notificationService, ILogger logger, IAsyncResult asyncResult)
        : base(asyncResult, specifier.Id, specifier.CallContext)
    {
        // The base initializer reads specifier.Id before this body runs, so the specifier must not
        // be null.
        this.addressSpace = addressSpace;
        this.communicationLockManager = communicationLockManager;
        this.actionManagerResolver = actionManagerResolver;
        this.notificationService = notificationService;
        this.Specifier = specifier;
        this.logger = logger;
    }

    /// <summary>
    /// This is the entry point for the activity, This method performs the break lock operation.
    /// </summary>
    public override void Invoke()
    {
        try
        {
            // The node is looked up by the specifier's Id alone. If GetNode returns null, reading
            // BrowsePath below throws, and the general catch reports that case.
            var currentNode = this.addressSpace.GetNode(this.Specifier.Id);

            this.node = currentNode as Velledex.CCS.InformationModel.Fdi.Interfaces.IAccessControlNode;
            if (this.node == null)
            {
                throw new StatusException(new Status(StatusCodes.InformationModelStatus.NotAccessControlNode), string.Format("Node is not a AccessControlNode, node relative path : {0}", currentNode.BrowsePath));
            }

            // Not every access control node is a device node. A null here skips the direct-access
            // exit and goes straight to breaking the lock.
            var device = this.node as IDeviceNode;

            // Only a device in DirectAccess state has to leave that state before its lock is
            // broken. Every other state proceeds directly.
            if (device != null && device.NodeState() == Velledex.CCS.InformationModel.Implementation.DeviceNodeState.DirectAccess)
            {
                // The exit runs synchronously on the calling thread. Its specifier targets the
                // device's NodeId with path "/", this activity's call context and Id, and a false
                // flag, and it reuses this activity's services.
                DirectAccessResult exitDirectAccessResult = ExitDirectAccessActivity.ExecuteExitDirectAccess(new ExitDirectAccessSpecifier(((Velledex.CCS.InformationModel.Framework.Common.INode)device).NodeId, "/", this.Specifier.CallContext, false, this.Specifier.Id), this.addressSpace, this.logger, this.communicationLockManager, this.actionManagerResolver, this.notificationService);

                // An unsuccessful exit stops the activity before BeginBreakLock. The exit's own
                // status becomes the result status through the StatusException catch.
                if (!exitDirectAccessResult.Status.IsSuccessful)
                {
                    throw new StatusException(exitDirectAccessResult.Status, "During BreakLock...  Error exiting Direct Access.");
                }
            }

            // Invoke BreakLock method
            this.node.BeginBreakLock(this.Specifier.CallContext, this.BreakLockAccessControlCallback, this);
        }
        catch (StatusException ex)
        {
            // The result has no node data, because the failure happened before the lock operation
            // started.
            this.Result = new BreakLockAccessControlResult(this.Target, ex.Status, null);

            var logEntry = new LogEntry("RunAsync() ended unsuccessfully with StatusException.", TraceEventType.Error);
            logEntry.Categories.Add("General");
            logEntry.Categories.Add("Information Model");
            logEntry.ExtendedProperties.Add("Activity", this);
            logEntry.ExtendedProperties.Add("Exception", ex);
            this.logger.Log(logEntry);

            // BeginBreakLock was never reached, so no callback will raise completion. It has to be
            // raised here.
            base.RaiseCompleted();
        }
        catch (Exception ex)
        {
            // Failures other than a StatusException are reported with a default Status. Details
            // such as a cast or null-reference exception are kept only in the log.
            this.Result = new BreakLockAccessControlResult(this.Target, new Status(), null);

            var logEntry = new LogEntry("Unhandled exception occurred while executing RunAsync() for break lock access control activity.", TraceEventType.Error);
            logEntry.Categories.Add("General");
            logEntry.Categories.Add("Information Model");
            logEntry.ExtendedProperties.Add("Activity", this);
            logEntry.ExtendedProperties.Add("Exception", ex);
            this.logger.Log(logEntry);

            base.RaiseCompleted();
        }
    }

    /// <summary>
    /// This method is called from BeginBreakLock once the IAR object is generated and completed
    /// </summary>
    /// <param name="ar">ar parameter of type <see cref="IAsyncResult"/></param>
    private void BreakLockAccessControlCallback(IAsyncResult ar)
    {
        Status status;

        try
        {
            // EndBreakLock supplies the operation's status. An exception it throws is turned into
            // a status below, so completion is still raised.
            status = this.node.EndBreakLock(ar);
        }
        catch (StatusException ex)
        {
            status = ex.Status;

            var logEntry = new LogEntry("BreakLockAccessControlCallback() ended unsuccessfully with statusException.", TraceEventType.Error);
            logEntry.Categories.Add("General");
            logEntry.Categories.Add("Information Model");
            logEntry.ExtendedProperties.Add("Activity", this);
            logEntry.ExtendedProperties.Add("Exception", ex);
            this.logger.Log(logEntry);
        }
        catch (Exception ex)
        {
            // A default Status stands for any failure that is not a StatusException.
            status = new Status();

            var logEntry = new LogEntry("Unhandled exception occurred while executing BreakLockAccessControlCallback() for break lock access control activity.", TraceEventType.Error);
            logEntry.Categories.Add("General");
            logEntry.Categories.Add("Information Model");
            logEntry.ExtendedProperties.Add("Activity", this);
            logEntry.ExtendedProperties.Add("Exception", ex);
            this.logger.Log(logEntry);
        }
        
        // The node here is the one validated in Invoke. Only its NodeId, BrowseName, BrowsePath
        // and TypeDefinition are copied into the result's Node.
        var breakLockAccessControlResult = new BreakLockAccessControlResult(this.Target, status, new Node() { NodeId = this.node.NodeId, BrowseName = this.node.BrowseName, BrowsePath = this.node.BrowsePath, TypeDefinition = this.node.TypeDefinition });

        this.Result = breakLockAccessControlResult;
        // Completion is raised after Result is set, so observers always find the final status and
        // node data.
        base.RaiseCompleted();
    }
}
