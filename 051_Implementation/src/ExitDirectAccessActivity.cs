/*
 * Takes a device node out of direct access mode and reports the result through the activity's
 * completion. Invoke is a thin wrapper: it runs the public static ExecuteExitDirectAccess, turns
 * any exception into a failed DirectAccessResult, and then completes the activity. The static
 * method works through a fixed sequence on the device node: release its locks, scan, optionally
 * invalidate the online view's parameter cache, resume polling, stop the session, and notify
 * clients. Only the node lookup and the exceptions it raises can fail the whole operation.
 * Failures in the later steps are only logged as warnings.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.LockingManager.Interfaces;
using Velledex.CCS.InformationModel.Framework.Core;
using Velledex.CCS.InformationModel.Interfaces.Results;
using Velledex.CCS.InformationModel.Interfaces.Specifiers;
using System;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.Results;
using System.Diagnostics;
using System.Collections.Generic;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Data;
using Node = Velledex.CCS.InformationModel.Data.Node;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using InvalidateParameterCacheSpecifier = Velledex.CCS.Configuration.Interfaces.Specifiers.InvalidateParameterCacheSpecifier;
using ResumePollingSpecifier = Velledex.CCS.Configuration.Interfaces.Specifiers.ResumePollingSpecifier;
using ResumePollingResult = Velledex.CCS.Configuration.Interfaces.Results.ResumePollingResult;

/// <summary>
/// This Activity allows a client to exit Direct Access mode for the node.
/// </summary>
public class ExitDirectAccessActivity : NodeActivityBase
{
    #region Private Fields

    /// <summary>
    /// Injected collaborators kept only so Invoke can pass them to the static method, which holds
    /// no state of its own.
    /// </summary>
    private readonly IAddressSpace addressSpace;
    private readonly ILogger Logger;
    private readonly ICommunicationLockingManager communicationLockingManager;
    private readonly IActionManagerResolver actionManagerResolver;
    private readonly INotificationService notificationService;
    #endregion

    #region Properties
    /// <summary>
    /// Hides the base Specifier with a typed view; the getter yields null if the stored specifier
    /// is not an ExitDirectAccessSpecifier.
    /// </summary>
    private new ExitDirectAccessSpecifier Specifier
    {
        get
        {
            return base.Specifier as ExitDirectAccessSpecifier;
        }
        set
        {
            base.SetNodeSpecifier(value);
        }
    }
    #endregion

    #region Constructors
    /// <summary>
    /// This constructor initializes an new instance of ExitDirectAccessActivity class.
    /// </summary>
    /// <param name="addressSpace">addressSpace instance for navigating to nodes in the information model.</param>
    /// <param name="specifier">ExitDirectAccessSpecifier instance to get relevant data.</param>
    /// <param name="asyncResult">IAsyncResult instance of the asynchronous operation.</param>
    /// <param name="Logger">ILogger instance to log events.</param>
    /// <param name="communicationLockingManager">CommunicationLockingManager to release the remote lock of the device</param>
    /// <param name="actionManagerResolver">instance to resolve the action manager of a node</param>
    /// <param name="notificationService">Service to report notification to clients when device exits direct access mode.</param>
    public ExitDirectAccessActivity(IAddressSpace addressSpace, ExitDirectAccessSpecifier specifier, IAsyncResult asyncResult,
        ILogger Logger, ICommunicationLockingManager communicationLockingManager, IActionManagerResolver actionManagerResolver, INotificationService notificationService)
       : base(asyncResult, specifier.Id, specifier.CallContext)
    {
        this.addressSpace = addressSpace;
        this.Specifier = specifier;
        this.Logger = Logger;
        this.communicationLockingManager = communicationLockingManager;
        this.actionManagerResolver = actionManagerResolver;
        this.notificationService = notificationService;
    }
    #endregion

    #region Public Methods

    /// <summary>
    /// The following logic is implemented in this override of the Invoke() method:
    /// 1) Get the device node for the given path and unlock it for the caller.
    /// 2) UnLock the device for remote locking
    /// 3) Resume the actions of the device through its action manager
    /// 4) Get the online view node
    /// 5) Invalidate the parameter cache if requested
    /// 6) Resume polling
    /// 7) Resume the activities of the device session
    /// 8) Report the exit direct access notification
    /// </summary>
    public override void Invoke()
    {
        // A StatusException keeps its own status in the result, while any other exception is
        // reported as UnExpectedFailure. In both cases the result carries no node.
        try
        {
            this.Result = ExecuteExitDirectAccess(this.Specifier, addressSpace, this.Logger, communicationLockingManager, actionManagerResolver, notificationService);
        }
        catch (StatusException ex)
        {
            this.Result = new DirectAccessResult(Target, ex.Status, null);
            LogEntry logEntry = new LogEntry("Exit Direct Access Activity RunAsync() ended unsuccessfully with StatusException.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Activity", this);
            logEntry.ExtendedProperties.Add("Exception", ex);
            Logger.Log(logEntry);
        }
        catch (Exception ex)
        {
            this.Result = new DirectAccessResult(Target, new Status(StatusCodes.InformationModelStatus.UnExpectedFailure), null);
            LogEntry logEntry = new LogEntry("Unhandled exception occurred while executing RunAsync() for exit DirectAccess Mode activity.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error);

            logEntry.ExtendedProperties.Add("Activity", this);
            logEntry.ExtendedProperties.Add("Exception", ex);
            Logger.Log(logEntry);
        }

        // Reached on success and on both failure paths, so the activity completes exactly once per
        // Invoke.
        base.RaiseCompleted();
    }
    #endregion

    #region Static Methods

    /// <summary>
    /// Public and static, so callers can run the same sequence synchronously without an activity
    /// instance. It returns success whenever no exception escapes, even if unlocking, scanning,
    /// polling or stopping the session reported a failed status.
    /// </summary>
    public static DirectAccessResult ExecuteExitDirectAccess(ExitDirectAccessSpecifier specifier, IAddressSpace addressSpace, ILogger Logger, ICommunicationLockingManager communicationLockingManager, IActionManagerResolver actionManagerResolver, INotificationService notificationService)
    {
        //1.
        INode node = addressSpace.GetNode(specifier.NodeRelativePath, specifier.CallContext);
        IDeviceNode deviceNode;
        Status result;

        // A node that exists but is not a device node is rejected with NodeNotADeviceNode, before
        // any lock is touched.
        deviceNode = node as IDeviceNode;
        if (deviceNode == null)
        {
            throw new StatusException(new Status(StatusCodes.InformationModelStatus.NodeNotADeviceNode), string.Format("Node is not a Device Node, node relative path : {0}", node.BrowsePath));
        }

        // The node-level lock is released for the calling user first, then the communication lock
        // held under the device's SystemId. A failed communication unlock is logged, and the
        // remaining steps still run.
        deviceNode.Unlock(specifier.CallContext.UserContext);
        var unLockResult = communicationLockingManager.UnLock(new LockingManagerSpecifier(deviceNode.SystemId, specifier.CallContext));
        if (!unLockResult.Status.IsSuccessful)
        {
            LogEntry logEntry = new LogEntry("Exit Direct Access error unlocking communication", new List<string> { "General", "Information Model" }, null, TraceEventType.Warning);
            logEntry.ExtendedProperties.Add("Status", unLockResult.Status);
            Logger.Log(logEntry);
        }

        // Each Begin call in this method is immediately followed by its End call, which supplies
        // the status. The empty callback is only there to satisfy the signature.
        var actionManager = actionManagerResolver.ResolveForNode(deviceNode);
        var scanDeviceAsyncResult = actionManager.BeginScanDevice(specifier.Id, specifier.CallContext, asyncResult => { }, null);
        result = actionManager.EndScanDevice(scanDeviceAsyncResult);

        // `result` is reused for the scan status here and again for the session stop below, and is
        // never returned.
        if (!result.IsSuccessful)
        {
            LogEntry logEntry = new LogEntry("Exit Direct Access error resuming Actions", new List<string> { "General", "Information Model" }, null, TraceEventType.Warning);
            logEntry.ExtendedProperties.Add("Status", result);
            Logger.Log(logEntry);
        }

        //4.
        Reference onlineReference = node.GetReference("Online", specifier.CallContext);
        // The target of the node's "Online" reference must be an IViewNode. Otherwise the cast
        // throws, and Invoke reports UnExpectedFailure after locks are already released and the
        // scan has run.
        var onlineViewNode = (IViewNode)addressSpace.GetNode(onlineReference.Target.NodeId);

        // Cache invalidation runs only on request and before polling is resumed. Its End result is
        // not inspected, so only an exception from it stops the sequence.
        if (specifier.InvalidateCache)
        {
            var invalidateParameterCacheSpecifier = new InvalidateParameterCacheSpecifier(specifier.CallContext);
            var invalidateParameterCacheAsyncResult = onlineViewNode.ConfigurationManager.BeginInvalidateParameterCache(invalidateParameterCacheSpecifier, asyncResult => { }, null);
            onlineViewNode.ConfigurationManager.EndInvalidateParameterCache(invalidateParameterCacheAsyncResult);
        }

        // Polling is resumed on the online view's configuration manager. Only a failed status is
        // logged; it does not change the returned result.
        var exitDirectAccessSpecifier = new ResumePollingSpecifier(specifier.CallContext);

        var startRequestAsyncResult = onlineViewNode.ConfigurationManager.BeginResumePolling(exitDirectAccessSpecifier, asyncResult => { }, null);
        ResumePollingResult exitDirectAccessResult = onlineViewNode.ConfigurationManager.EndResumePolling(startRequestAsyncResult);
        if (!exitDirectAccessResult.Status.IsSuccessful)
        {
            LogEntry logEntry = new LogEntry("Exit Direct Access error resuming Polling", new List<string>() { "General", "Information Model" }, null, TraceEventType.Warning);
            logEntry.ExtendedProperties.Add("Status", exitDirectAccessResult.Status);
            Logger.Log(logEntry);
        }

        // The session is stopped after polling resumes. A failed stop status is logged as a
        // warning.
        var resumeActivitiesAsyncResult = deviceNode.Session.BeginStop(asyncResult => { }, null);
        result = deviceNode.Session.EndStop(resumeActivitiesAsyncResult);

        if (!result.IsSuccessful)
        {
            LogEntry logEntry = new LogEntry("Exit Direct Access error resuming Activities", new List<string>() { "General", "Information Model" }, null, TraceEventType.Warning);
            logEntry.ExtendedProperties.Add("Status", result);
            Logger.Log(logEntry);
        }

        // Clients are notified with the device SystemId and whether the cache was invalidated.
        // This happens regardless of warnings logged by earlier steps.
        notificationService.ReportNotification(new ExitDirectAccessEvent(deviceNode.SystemId, specifier.InvalidateCache, specifier.CallContext));
        // The success result is keyed by specifier.Id and carries a detached Node copy of the
        // identifying fields, rather than the live address-space node.
        return new DirectAccessResult(specifier.Id, new Status() { IsSuccessful = true }, new Node { NodeId = node.NodeId, BrowseName = node.BrowseName, BrowsePath = node.BrowsePath, TypeDefinition = node.TypeDefinition });
    }
    #endregion
}
