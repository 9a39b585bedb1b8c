/*
 * Coordinates the work one device can do: node actions, scans, exit edit before a config transfer,
 * direct access sessions and transfer configs are gated by a few state flags read and written
 * under the syncRoot lock. Actions form a single chain from rootAction through
 * Execution.SubAction. Each action runs one request and queues the rest in PendingRequests, and
 * actions invoked from a user input step attach to a placeholder sub-action found by workspace
 * handle. When the root goes idle, or a scan, exit edit or transfer config finishes,
 * ProcessExitEditTransition resumes waiting work in a fixed order: entering direct access, then a
 * waiting exit edit, then waiting scans, then the queued actions. Node callbacks for configure
 * results, state updates and user input requests arrive through IActionConfigureCallback and move
 * the chain forward, while aborts and user responses walk the same chain to reach sub-actions.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Threading.Implementation;
using Velledex.CCS.Common.Threading.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Implementation.Actions;
using TransferConfigParameterErrorResult = Velledex.CCS.InformationModel.Interfaces.Results.TransferConfigParameterErrorResult;
using TransferConfigResult = Velledex.CCS.InformationModel.Interfaces.Results.TransferConfigResult;
using TransferConfigSpecifier = Velledex.CCS.InformationModel.Interfaces.Specifiers.TransferConfigSpecifier;
#pragma warning disable 1634, 1691

/// <summary>
/// This is the implementation of the DeviceActionManager.
/// This class manages the running actions of a device, queues
/// the invoked actions and serializes scans, transfer configs,
/// exit edit mode requests and direct access sessions.
/// It also handles the configure requests and configure responses
/// exchanged with the remote client library.
/// </summary>
public class DeviceActionManager : ActionRequestHandlerBase, IActionManager, IActionResponseHandler, IActionConfigureCallback
{
    /// <summary>
    /// This holds the instance of the PrivateThreadPool.
    /// </summary>
    private readonly IPrivateThreadPool2 privateThreadPool;

    /// <summary>
    /// This holds the instance of the ILogger.
    /// </summary>
    private readonly ILogger logger;

    /// <summary>
    /// This holds the factory of the response callbacks.
    /// </summary>
    private readonly IResponseCallbackFactory responseCallbackFactory;

    /// <summary>
    /// This holds the reference store.
    /// </summary>
    private readonly IReferenceStore referenceStore;

    /// <summary>
    /// The root action of the device.
    /// </summary>
    private readonly DefaultAction rootAction;

    /// <summary>
    /// Defines the state of the DirectAccess.
    /// </summary>
    private DirectAccessState directAccessState;

    /// <summary>
    /// This holds the AsyncResult for DirectAccess process.
    /// </summary>
    private AsyncResult<Status> directAccessResult;

    /// <summary>
    /// Defines the state of the exit edit mode.
    /// </summary>
    private ResultKind exitEditState;

    /// <summary>
    /// Holds the waiting exit edit request.
    /// </summary>
    private AccessControlRequest exitEditRequest;

    /// <summary>
    /// This defines the state of the Scan process.
    /// </summary>
    private bool scanInProgress;

    /// <summary>
    /// This holds the list of waiting scan requests.
    /// </summary>
    private readonly List<ScanDeviceRequest> scanRequests;

    /// <summary>
    /// This defines the state of the Transfer Config process.
    /// </summary>
    private bool transferConfigInProgress;

    /// <summary>
    /// The parameter browse path builder.
    /// </summary>
    private readonly IParameterBrowsePathBuilder parameterBrowsePathBuilder;

    /// <summary>
    /// The node registry that tracks running action nodes and removes obsolete ones.
    /// </summary>
    private readonly INodeRegistry nodeRegistry;

    /// <summary>
    /// Lock object for thread safety.
    /// </summary>
    private readonly object syncRoot = new object();

    /// <summary>
    /// Initializes a new instance of the DeviceActionManager class.
    /// </summary>
    /// <param name="logger">Defines ILogger instance.</param>
    /// <param name="privateThreadPool">Defines PrivateThreadPool2 instance.</param>
    /// <param name="responseCallbackFactory">Defines the response callback factory.</param>
    /// <param name="referenceStore">Defines the reference store.</param>
    /// <param name="notificationService">Defines the notification service.</param>
    /// <param name="parameterBrowsePathBuilder">Defines the parameter browse path builder.</param>
    /// <param name="nodeRegistry">Defines the node registry that tracks running action nodes.</param>
    public DeviceActionManager(
        ILogger logger,
        IPrivateThreadPool2 privateThreadPool,
        IResponseCallbackFactory responseCallbackFactory,
        IReferenceStore referenceStore,
        INotificationService notificationService,
        IParameterBrowsePathBuilder parameterBrowsePathBuilder,
        INodeRegistry nodeRegistry)
        : base(logger, privateThreadPool, responseCallbackFactory, referenceStore, notificationService)
    {
        this.logger = logger;
        this.privateThreadPool = privateThreadPool;
        this.responseCallbackFactory = responseCallbackFactory;
        this.referenceStore = referenceStore;
        // The root action is the top of the action chain and owns every action whose workspace
        // matches no sub-action. It starts with a Completed execution and an empty queue, so the
        // first invoke runs at once and HasRunningActions reports false until something is invoked
        // or queued.
        this.rootAction = new DefaultAction();
        this.rootAction.Execution = new ActionExecution(null, RunningActionState.Completed, new List<AsyncResult<ActionStatusHolder>>());
        // directAccessState moves from None to EnteringDirectAccess when BeginStartManager has to
        // wait, then to DirectAccessInProgress, and back to None only in BeginScanDevice.
        this.directAccessState = DirectAccessState.None;
        // ResultKind is used here as a three-way gate. Success means no exit edit exists. Failure
        // means one request waits in exitEditRequest until the device is idle. Pending means
        // BeginExitEditMode is running. Any value other than Success holds back scans and new
        // actions and refuses further exit edit and transfer config requests.
        this.exitEditState = ResultKind.Success;
        this.scanInProgress = false;
        this.transferConfigInProgress = false;
        // Holds every scan caller still waiting for a result: those stored while the device was
        // busy and those arriving while a scan runs. One finished scan completes all of them.
        this.scanRequests = new List<ScanDeviceRequest>();
        this.exitEditRequest = null;
        this.parameterBrowsePathBuilder = parameterBrowsePathBuilder;
        this.nodeRegistry = nodeRegistry;
    }

    /// <summary>
    /// Processes the next waiting operation once the action becomes idle.
    /// </summary>
    /// <param name="action">Defines the action whose state has changed.</param>
    /// <param name="clientSystemId">Defines the system Id.</param>
    /// <param name="callContext">Defines the CallContext.</param>
    private void ProcessExitEditTransition(ActionBase action, SystemId clientSystemId, CallContext callContext)
    {
        // done carries the waiting BeginStartManager result out of the lock, so its completion and
        // the caller's callback run after syncRoot is released.
        bool handled = false;
        AsyncResult<Status> done = null;

        lock (this.syncRoot)
        {
            // Device-wide waiting operations are only resumed when the root action itself has gone
            // idle and no scan, transfer config or exit edit still runs (its callback resumes them);
            // sub-actions only resume their own queue.
            bool busy = this.scanInProgress || this.exitEditState == ResultKind.Pending;
            if (action == this.rootAction && this.rootAction.Execution.RunningState == RunningActionState.Completed && !busy && !this.transferConfigInProgress)
            {
                // When the root is idle, the order is: a waiting direct access entry, then a
                // waiting exit edit, then the waiting scans. At most one of the three starts per
                // call, and handled then keeps the root's own queue from starting in the same
                // call.
                if (this.directAccessState == DirectAccessState.EnteringDirectAccess)
                {
                    // Direct access begins here without any device call. The state moves to in
                    // progress, and the stored BeginStartManager result is completed with success
                    // after the lock.
                    this.directAccessState = DirectAccessState.DirectAccessInProgress;
                    done = this.directAccessResult;
                    this.directAccessResult = null;
                    handled = true;
                }
                else if (this.exitEditState == ResultKind.Failure)
                {
                    // Failure marks an exit edit stored by BeginTransferConfig while the device
                    // was busy. Switching to Pending before the call makes every other gate see
                    // the exit edit as running. The node, description and context come from the
                    // stored request, but the callback state carries the system id and context of
                    // whichever call triggered this transition.
                    this.exitEditState = ResultKind.Pending;
                    var exitEditState = new Tuple<SystemId, CallContext>(clientSystemId, callContext);
                    this.exitEditRequest.Node.BeginExitEditMode(this.exitEditRequest.Description, this.exitEditRequest.CallContext, this.ExitEditModeCallback, exitEditState);
                    handled = true;
                }
                else if (this.scanRequests.Any())
                {
                    // The scan uses the first waiting request's dispatcher and specifier, but the
                    // system id and context of this transition. The request stays in scanRequests,
                    // and ScanDeviceCallback completes it together with every other waiting
                    // request from this one scan.
                    ScanDeviceRequest request = this.scanRequests.First();
                    var scanState = new Tuple<ActionDispatcher, SystemId, CallContext>(request.Dispatcher, clientSystemId, callContext);
                    request.Dispatcher.BeginScanDevice(request.Specifier, this.ScanDeviceCallback, scanState);
                    this.scanInProgress = true;
                    handled = true;
                }
            }

            // A queued action may run after the owner has completed or while it waits for user
            // feedback, because a user input step can itself invoke nested actions; the root's
            // queue not while a scan or exit edit, which holds actions back, still runs (its
            // callback resumes the root).
            if (!handled && !(busy && action == this.rootAction) && action.PendingRequests.Any() &&
                (action.Execution.RunningState == RunningActionState.Completed ||
                 action.Execution.RunningState == RunningActionState.WaitingForUserFeedback))
            {
                // ProcessQueue runs on the private thread pool and takes only one request off the
                // queue. The next one starts when that request completes and this method is called
                // again for the same action.
                var workItem = new WorkItemContext(clientSystemId, callContext, this.ProcessQueue, action, "ScheduleAction");
                this.privateThreadPool.QueueUserWorkItem(workItem);
            }
        }

        if (done != null)
        {
            // Completes the parked BeginStartManager call with success. completedSynchronously is
            // false because the caller received its IAsyncResult earlier.
            done.SetAsCompleted(new Status(null, default(StatusType), true), null, false);
        }
    }

    /// <summary>
    /// IActionManager.BeginScan method implementation.
    /// </summary>
    /// <param name="dispatcher">Defines the dispatcher performing the scan.</param>
    /// <param name="specifier">Defines the ScanDeviceSpecifier instance.</param>
    /// <param name="callback">Defines the AsyncCallback instance.</param>
    /// <param name="state">Defines the object instance.</param>
    /// <returns>Returns the IAsyncResult instance.</returns>
    public IAsyncResult BeginScan(
        ActionDispatcher dispatcher,
        ScanDeviceSpecifier specifier,
        AsyncCallback callback,
        object state)
    {
        // Callers never get a scan of their own. Each request joins scanRequests and is completed
        // by whichever scan finishes next, so requests arriving close together share one device
        // scan.
        AsyncResult<ScanDeviceResult> asyncResult = new AsyncResult<ScanDeviceResult>(callback, state);
        ScanDeviceResult scanResult = null;

        lock (this.syncRoot)
        {
            // Either direct access state refuses the scan, with DeviceBusy rather than
            // DirectAccessInProgress, and the result completes synchronously below.
            if (this.directAccessState != DirectAccessState.None)
            {
                scanResult = new ScanDeviceResult(new Status(StatusCodes.InformationModelStatus.DeviceBusy, default(StatusType), false));
            }
            else if (this.exitEditState != ResultKind.Success || this.HasRunningActions() || this.transferConfigInProgress)
            {
                var logEntry = new LogEntry(
                    string.Format("[DeviceActionManager {0}] Scan is added in the collection.", this.GetHashCode()),
                    new List<string>() { "General", "Information Model", "TransferConfig" },
                    null,
                    TraceEventType.Error);
                this.logger.Log(logEntry);
                // The device is busy with a waiting or running exit edit, an action running or
                // queued on the root, or a transfer config. The request is only stored.
                // ProcessExitEditTransition starts the scan after the root is idle and any waiting
                // direct access or exit edit has gone first.
                this.scanRequests.Add(new ScanDeviceRequest(specifier, dispatcher, asyncResult));
            }
            else
            {
                var logEntry = new LogEntry(
                    string.Format("[DeviceActionManager {0}] Scan is added in the collection.", this.GetHashCode()),
                    new List<string>() { "General", "Information Model", "TransferConfig" },
                    null,
                    TraceEventType.Error);
                this.logger.Log(logEntry);
                // The request is stored even when this call starts the scan itself, because
                // ScanDeviceCallback completes callers only through scanRequests.
                this.scanRequests.Add(new ScanDeviceRequest(specifier, dispatcher, asyncResult));

                // A scan that is already running will complete this request too, so no second scan
                // is started.
                if (this.scanInProgress)
                {
                    logEntry = new LogEntry(
                        string.Format("[DeviceActionManager {0}] Scan will start later because Scan is already in Progress.", this.GetHashCode()),
                        new List<string>() { "General", "Information Model", "TransferConfig" },
                        null,
                        TraceEventType.Error);
                    this.logger.Log(logEntry);
                }
                else
                {
                    this.logger.Log(new LogEntry(
                        string.Format("[DeviceActionManager {0}] Starting the Scan...", this.GetHashCode()),
                        new List<string> { "General", "Information Model", "TransferConfig" },
                        null,
                        TraceEventType.Information));
                    // The flag is set before BeginScanDevice, so callers arriving meanwhile join
                    // this scan instead of starting another. The callback state carries the
                    // dispatcher for EndScanDevice, and this specifier's system id and context for
                    // resuming waiting work afterwards.
                    this.scanInProgress = true;
                    dispatcher.BeginScanDevice(specifier, this.ScanDeviceCallback, new Tuple<ActionDispatcher, SystemId, CallContext>(dispatcher, specifier.SystemId, specifier.Context));
                }
            }
        }

        if (scanResult != null)
        {
            // Only the direct access refusal completes here, and it completes synchronously.
            asyncResult.SetAsCompleted(scanResult, null, true);
        }

        return asyncResult;
    }

    /// <summary>
    /// ScanDeviceCallback.
    /// </summary>
    /// <param name="result">Defines the IAsyncResult.</param>
    private void ScanDeviceCallback(IAsyncResult result)
    {
        // The scan may end with a result or with an exception. In both cases the finally block
        // clears scanInProgress and completes every waiting request, so no caller is left waiting.
        Exception exp = null;
        ScanDeviceResult scanResult = null;
        var clientState = (Tuple<ActionDispatcher, SystemId, CallContext>)result.AsyncState;
        try
        {
            // If this throws, scanResult stays null, and each waiting request receives a null
            // result with the exception attached.
            scanResult = clientState.Item1.EndScanDevice(result);
        }
        catch (Exception ex)
        {
            exp = ex;
            var logEntry = new LogEntry(
                "Unhandled exception occurred while executing ScanDeviceCallback",
                new List<string>() { "General", "Information Model" },
                null,
                TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", exp);

            this.logger.Log(logEntry);
        }
        finally
        {
            List<ScanDeviceRequest> requestToComplete;

            lock (this.syncRoot)
            {
                // The list is copied and cleared under the lock and completed outside it. A scan
                // request arriving after the clear sees no scan in progress and starts or queues a
                // fresh one.
                requestToComplete = this.scanRequests.ToList();
                this.scanRequests.Clear();
                this.scanInProgress = false;
            }

            foreach (ScanDeviceRequest request in requestToComplete)
            {
                request.Result.SetAsCompleted(scanResult, exp, false);
            }

            // With the scan flag cleared, the root can take a waiting direct access or exit edit,
            // or its queued actions.
            this.ProcessExitEditTransition(this.rootAction, clientState.Item2, clientState.Item3);
        }
    }

    /// <summary>
    /// IActionManager.EndScan method implementation.
    /// </summary>
    /// <param name="result">Defines IAsyncResult instance.</param>
    /// <returns>Returns the ScanDeviceResult instance.</returns>
    public ScanDeviceResult EndScan(IAsyncResult result)
    {
        AsyncResult<ScanDeviceResult> scanResult = result as AsyncResult<ScanDeviceResult>;
        // An IAsyncResult that did not come from BeginScan is rejected with a StatusException
        // carrying the default status code. Otherwise EndInvoke returns the shared scan result.
        if (!(result is AsyncResult<ScanDeviceResult>))
        {
            throw new StatusException(new Status(default(StatusCodes.InformationModelStatus), default(StatusType), false));
        }

        return scanResult.EndInvoke();
    }

    /// <summary>
    /// IActionManager.BeginTransferConfig method implementation.
    /// Requests the exit of the edit mode of the node.
    /// </summary>
    /// <param name="accessControlNode">Defines the IAccessControlNode instance.</param>
    /// <param name="description">Defines the description passed to the exit edit mode.</param>
    /// <param name="callContext">Defines the CallContext instance.</param>
    /// <param name="callback">Defines the AsyncCallback instance.</param>
    /// <param name="state">Defines the object instance.</param>
    /// <returns>Returns the IAsyncResult instance.</returns>
    public IAsyncResult BeginTransferConfig(
        IAccessControlNode accessControlNode,
        string description,
        CallContext callContext,
        AsyncCallback callback,
        object state)
    {
        // Runs the node's exit edit mode and reports a CommitViewState. Only one exit edit can be
        // waiting or running at a time, and exitEditRequest holds it.
        AsyncResult<CommitViewState> asyncResult = new AsyncResult<CommitViewState>(callback, state);
        Status operationStatus = null;
        Exception e = null;

        lock (this.syncRoot)
        {
            if (this.exitEditState != ResultKind.Success)
            {
                // A second request is refused with DeviceBusy while the first waits (Failure) or
                // runs (Pending).
                operationStatus = new Status(StatusCodes.InformationModelStatus.DeviceBusy, default(StatusType), false);
            }
            else if (this.directAccessState != DirectAccessState.None)
            {
                operationStatus = new Status(StatusCodes.InformationModelStatus.DirectAccessInProgress, default(StatusType), false);
            }
            else if (this.transferConfigInProgress || this.scanInProgress || this.HasRunningActions())
            {
                // The device is busy, so the request is stored and the gate set to Failure.
                // ProcessExitEditTransition reads Failure as "start this once the root is idle",
                // and scans and new actions arriving meanwhile wait behind it.
                this.exitEditRequest = new AccessControlRequest(accessControlNode, description, callContext, asyncResult);
                this.exitEditState = ResultKind.Failure;
            }
            else
            {
                try
                {
                    // Gate and request are set before the call because ExitEditModeCallback ends
                    // the call through exitEditRequest.Node and clears both.
                    this.exitEditState = ResultKind.Pending;
                    this.exitEditRequest = new AccessControlRequest(accessControlNode, description, callContext, asyncResult);
                    var exitEditState = new Tuple<SystemId, CallContext>(accessControlNode.SystemId, callContext);
                    accessControlNode.BeginExitEditMode(description, callContext, this.ExitEditModeCallback, exitEditState);
                }
                catch (Exception error)
                {
                    // On a throw, exitEditState stays Pending and the request stays stored.
                    // EndTransferConfig reopens the gate when this same result is ended.
                    e = error;
                    operationStatus = new Status(default(StatusCodes.InformationModelStatus), default(StatusType), false);
                }
            }
        }

        if (operationStatus != null)
        {
            // Refusals and start failures complete synchronously with a CommitViewState that
            // carries only the status.
            CommitViewState accessControlResult = new CommitViewState();
            accessControlResult.Status = operationStatus;
            asyncResult.SetAsCompleted(accessControlResult, e, true);
        }

        return asyncResult;
    }

    /// <summary>
    /// ExitEditModeCallback.
    /// </summary>
    /// <param name="result">Defines the IAsyncResult.</param>
    private void ExitEditModeCallback(IAsyncResult result)
    {
        // Ends the exit edit on the node held in exitEditRequest. An exception becomes a failed
        // CommitViewState with the default status code, and the exception is attached to the
        // caller's result.
        CommitViewState exitEditResult = null;
        var clientState = (Tuple<SystemId, CallContext>)result.AsyncState;
        Exception exp = null;

        try
        {
            exitEditResult = this.exitEditRequest.Node.EndExitEditMode(result);
        }
        catch (Exception ex)
        {
            Status status = new Status(default(StatusCodes.InformationModelStatus), default(StatusType), false);
            exitEditResult = new CommitViewState();
            exitEditResult.Status = status;
            exp = ex;
            var logEntry = new LogEntry(
                "Unhandled exception occurred while executing ExitEditModeCallback",
                new List<string>() { "General", "Information Model" },
                null,
                TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", ex);
            this.logger.Log(logEntry);
        }
        finally
        {
            AccessControlRequest request;

            lock (this.syncRoot)
            {
                // The gate reopens and the request is taken under the lock. The transition then
                // runs before the caller's result is completed, so a waiting direct access, scan
                // or queued action can already be started when the caller continues.
                this.exitEditState = ResultKind.Success;
                request = this.exitEditRequest;
                this.exitEditRequest = null;
            }

            this.ProcessExitEditTransition(this.rootAction, clientState.Item1, clientState.Item2);
            request.Result.SetAsCompleted(exitEditResult, exp, false);
        }
    }

    /// <summary>
    /// IActionManager.EndTransferConfig method implementation.
    /// </summary>
    /// <param name="result">Defines IAsyncResult instance.</param>
    /// <returns>Returns the CommitViewState instance.</returns>
    public CommitViewState EndTransferConfig(IAsyncResult result)
    {
        lock (this.syncRoot)
        {
            // Clears a Pending state left by this request's own failed start; a request refused as
            // busy leaves the gate to the exit edit that holds it.
            if (this.exitEditRequest != null && this.exitEditRequest.Result == result)
            {
                this.exitEditState = ResultKind.Success;
            }
        }

        // A result that did not come from BeginTransferConfig fails the cast with
        // InvalidCastException.
        return ((AsyncResult<CommitViewState>)result).EndInvoke();
    }

    /// <summary>
    /// IActionManager.BeginStartManager method implementation.
    /// Enters the direct access.
    /// </summary>
    /// <param name="callback">Defines the AsyncCallback instance.</param>
    /// <param name="state">Defines the object instance.</param>
    /// <returns>Returns the IAsyncResult instance.</returns>
    public IAsyncResult BeginStartManager(AsyncCallback callback, object state)
    {
        // Enters direct access. Only one session can exist: a request made while entering or
        // already in progress is refused with DirectAccessInProgress.
        AsyncResult<Status> asyncResult = new AsyncResult<Status>(callback, state);
        Status operationStatus = null;

        lock (this.syncRoot)
        {
            if (this.directAccessState != DirectAccessState.None)
            {
                operationStatus = new Status(StatusCodes.InformationModelStatus.DirectAccessInProgress, default(StatusType), false);
            }
            else if (this.scanInProgress || this.exitEditState != ResultKind.Success || this.HasRunningActions() || this.transferConfigInProgress)
            {
                // The device is busy, so the result is parked and completed by
                // ProcessExitEditTransition once the root is idle. EnteringDirectAccess already
                // refuses new scans, actions and transfer configs, so only work started before it
                // can keep the device busy.
                this.directAccessResult = asyncResult;
                this.directAccessState = DirectAccessState.EnteringDirectAccess;
            }
            else
            {
                // The device is idle, so the session begins immediately and the call completes
                // synchronously with success.
                this.directAccessState = DirectAccessState.DirectAccessInProgress;
                operationStatus = new Status(null, default(StatusType), true);
            }
        }

        if (operationStatus != null)
        {
            asyncResult.SetAsCompleted(operationStatus, null, true);
        }

        return asyncResult;
    }

    /// <summary>
    /// IActionManager.EndStartManager method implementation.
    /// </summary>
    /// <param name="result">Defines IAsyncResult instance.</param>
    /// <returns>Returns the status class instance.</returns>
    public Status EndStartManager(IAsyncResult result)
    {
        return ((AsyncResult<Status>)result).EndInvoke();
    }

    /// <summary>
    /// IActionManager.BeginScanDevice method implementation.
    /// Exits the direct access.
    /// </summary>
    /// <param name="deviceId">Defines the system Id of the device.</param>
    /// <param name="callContext">Defines the CallContext instance.</param>
    /// <param name="callback">Defines the AsyncCallback instance.</param>
    /// <param name="state">Defines the object instance.</param>
    /// <returns>Returns the IAsyncResult instance.</returns>
    public IAsyncResult BeginScanDevice(
        SystemId deviceId,
        CallContext callContext,
        AsyncCallback callback,
        object state)
    {
        // Leaves direct access. This is valid only in DirectAccessInProgress. From None or
        // EnteringDirectAccess the call logs, leaves the state unchanged and returns a failed
        // default status. Either way it completes synchronously.
        AsyncResult<Status> asyncResult = new AsyncResult<Status>(callback, state);
        Status operationStatus = default;

        lock (this.syncRoot)
        {
            if (this.directAccessState != DirectAccessState.DirectAccessInProgress)
            {
                operationStatus = new Status(default(StatusCodes.InformationModelStatus), default(StatusType), false);
                var logEntry = new LogEntry(
                    string.Format("Exit Direct Access for DAM in incorrect state {0}", this.directAccessState),
                    new List<string>() { "General", "Information Model" },
                    null,
                    TraceEventType.Error);

                this.logger.Log(logEntry);
            }
            else
            {
                // Back to None, so the normal gates for scans, actions and transfers apply again.
                this.directAccessState = DirectAccessState.None;
                operationStatus = new Status(null, default(StatusType), true);
            }
        }

        // Runs even when the exit was refused. It resumes work that was waiting before the session
        // began, such as a stored exit edit, stored scans or the root's queued actions.
        ProcessExitEditTransition(this.rootAction, deviceId, callContext);
        asyncResult.SetAsCompleted(operationStatus, null, true);

        return asyncResult;
    }

    /// <summary>
    /// IActionManager.EndScanDevice method implementation.
    /// </summary>
    /// <param name="result">Defines IAsyncResult instance.</param>
    /// <returns>Returns the status class instance.</returns>
    public Status EndScanDevice(IAsyncResult result)
    {
        return ((AsyncResult<Status>)result).EndInvoke();
    }

    /// <summary>
    /// IActionManager.BeginTransferConfigSpecified method implementation.
    /// </summary>
    /// <param name="transferNode">Defines the node to transfer the config of.</param>
    /// <param name="specifier">Defines the TransferConfigSpecifier instance.</param>
    /// <param name="callback">Defines the AsyncCallback instance.</param>
    /// <param name="state">Defines the object instance.</param>
    /// <returns>Returns the IAsyncResult instance.</returns>
    public IAsyncResult BeginTransferConfigSpecified(
        IConfigTransfer transferNode,
        TransferConfigSpecifier specifier,
        AsyncCallback callback,
        object state)
    {
        // A transfer config is never queued. Each check below fails the request at once with its
        // own status code, in this order: unusable node, node not locked, lock held by another
        // user context, direct access, exit edit waiting or running, actions on the root, scan
        // running, transfer config running.
        LockStatus lockStatus = default;
        AsyncResult<TransferConfigResult> result = new AsyncResult<TransferConfigResult>(callback, state);
        Status transferConfigStatus = null;
        Exception operationException = null;
        LogEntry logEntry;

        lock (this.syncRoot)
        {
            IViewNode viewNode = transferNode as IViewNode;

            // The lock checks need the node to be an IViewNode with an access control node.
            // Anything else fails with the default status code.
            if (viewNode == null || viewNode.AccessControlNode == null)
            {
                logEntry = new LogEntry(
                    string.Format("[{0}] Failed to perform the TransferConfig operation due to an error with getting the AccessControlNode.", this.GetHashCode()),
                    new List<string>() { "General", "Information Model", "TransferConfig" },
                    null,
                    TraceEventType.Error);
                this.logger.Log(logEntry);

                transferConfigStatus = new Status(default(StatusCodes.InformationModelStatus), default(StatusType), false);
            }
            else
            {
                // The lock status is read once, under syncRoot. Both the locked check and the
                // owner check below use this snapshot.
                lockStatus = viewNode.AccessControlNode.GetLockStatus();

                if (!lockStatus.IsLocked)
                {
                    logEntry = new LogEntry(
                        string.Format("[{0}] The node is not Locked, returning a Failed status for TransferConfig.", this.GetHashCode()),
                        new List<string>() { "General", "Information Model", "TransferConfig" },
                        null,
                        TraceEventType.Error);
                    this.logger.Log(logEntry);

                    transferConfigStatus = new Status(StatusCodes.InformationModelStatus.NodeNotLocked, default(StatusType), false);
                }
                else if (!lockStatus.UserContext.IsEqual(specifier.CallContext.UserContext))
                {
                    logEntry = new LogEntry(
                        string.Format("[{0}] UserContext does not match with the UserContext that has the Lock, returning a Failed status for TransferConfig.", this.GetHashCode()),
                        new List<string>() { "General", "Information Model", "TransferConfig" },
                        null,
                        TraceEventType.Error);
                    this.logger.Log(logEntry);

                    transferConfigStatus = new Status(StatusCodes.InformationModelStatus.LockVerificationFailed, default(StatusType), false);
                }
                else if (this.directAccessState != DirectAccessState.None)
                {
                    logEntry = new LogEntry(
                        string.Format("[{0}] Device is in DirectAccess, returning a Failed status for TransferConfig.", this.GetHashCode()),
                        new List<string>() { "General", "Information Model", "TransferConfig" },
                        null,
                        TraceEventType.Error);
                    this.logger.Log(logEntry);

                    transferConfigStatus = new Status(StatusCodes.InformationModelStatus.DirectAccessInProgress, default(StatusType), false);
                }
                else if (this.exitEditState != ResultKind.Success)
                {
                    logEntry = new LogEntry(
                        string.Format("[{0}] ExitEditMode is in progress, returning a Failed status for TransferConfig.", this.GetHashCode()),
                        new List<string>() { "General", "Information Model", "TransferConfig" },
                        null,
                        TraceEventType.Error);
                    this.logger.Log(logEntry);

                    transferConfigStatus = new Status(StatusCodes.InformationModelStatus.DeviceBusy, default(StatusType), false);
                }
                else if (this.HasRunningActions())
                {
                    // As in HasRunningActions, only the root's current execution and its queue
                    // count here.
                    logEntry = new LogEntry(
                        string.Format("[{0}] Action is in Progress, returning a Failed status for TransferConfig.", this.GetHashCode()),
                        new List<string>() { "General", "Information Model", "TransferConfig" },
                        null,
                        TraceEventType.Error);
                    this.logger.Log(logEntry);

                    transferConfigStatus = new Status(StatusCodes.InformationModelStatus.ActionInProgress, default(StatusType), false);
                }
                else if (this.scanInProgress)
                {
                    logEntry = new LogEntry(
                        string.Format("[{0}] Scan is in Progress, returning a Failed status for TransferConfig.", this.GetHashCode()),
                        new List<string>() { "General", "Information Model", "TransferConfig" },
                        null,
                        TraceEventType.Error);
                    this.logger.Log(logEntry);

                    transferConfigStatus = new Status(StatusCodes.InformationModelStatus.ScanInProgress, default(StatusType), false);
                }
                else if (this.transferConfigInProgress)
                {
                    logEntry = new LogEntry(
                        string.Format("[{0}] TransferConfig is already in progress. Failing this TransferConfig request.", this.GetHashCode()),
                        new List<string>() { "General", "Information Model", "TransferConfig" },
                        null,
                        TraceEventType.Error);
                    this.logger.Log(logEntry);

                    transferConfigStatus = new Status(StatusCodes.InformationModelStatus.TransferConfigsAlreadyInProgress, default(StatusType), false);
                }
                else
                {
                    try
                    {
                        logEntry = new LogEntry(
                            string.Format("[{0}] TransferConfig is starting.", this.GetHashCode()),
                            new List<string>() { "General", "Information Model", "TransferConfig" },
                            null,
                            TraceEventType.Information);
                        this.logger.Log(logEntry);
                        // The flag is set before the transfer starts, so any request arriving
                        // meanwhile fails with TransferConfigsAlreadyInProgress. It is reset if
                        // starting throws.
                        this.transferConfigInProgress = true;
                        // The incoming specifier is copied field by field into the
                        // configuration-layer specifier the node accepts. The original specifier
                        // travels in TransferConfigOperation so the callback can reach its source
                        // and call context.
                        var transferConfigSpecifier = new Velledex.CCS.Configuration.Interfaces.Specifiers.TransferConfigSpecifier(specifier.Source, specifier.Destination, specifier.CallContext, specifier.IgnorePreChecks);
                        var asyncState = new TransferConfigOperation(specifier, transferNode, result);
                        transferNode.BeginTransferConfig(transferConfigSpecifier, this.TransferConfigCallback, asyncState);
                    }
                    catch (Exception ex)
                    {
                        operationException = ex;
                        this.transferConfigInProgress = false;
                        transferConfigStatus = new Status(default(StatusCodes.InformationModelStatus), default(StatusType), false);
                    }
                }
            }
        }

        if (transferConfigStatus != null)
        {
            // Immediate failures report specifier.Id, while TransferConfigCallback reports the
            // source system id.
            TransferConfigResult statusResult = new TransferConfigResult(specifier.Id, transferConfigStatus, null);
            result.SetAsCompleted(statusResult, operationException, true);
        }

        return result;
    }

    /// <summary>
    /// TransferConfigCallback.
    /// </summary>
    /// <param name="result">Defines the IAsyncResult.</param>
    private void TransferConfigCallback(IAsyncResult result)
    {
        // Whatever happens, the finally block clears the flag, completes the caller and then
        // resumes waiting device work, in that order.
        var clientState = (TransferConfigOperation)result.AsyncState;
        Exception exp = null;
        TransferConfigResult statusResult = null;
        List<TransferConfigParameterErrorResult> parameterErrorResultList = null;

        try
        {
            IConfigTransfer transferNode = clientState.TransferContext;
            var responseResult = transferNode.EndTransferConfig(result);

            // Each parameter error is reported with the edit browse path of its reference. This
            // needs the node to be both a ConfigureNodeBase and an IViewNode, and the builder to
            // return exactly one path per reference, because Single throws otherwise.
            if (responseResult.ParameterErrorResultList != null)
            {
                ConfigureNodeBase configureNode = (ConfigureNodeBase)transferNode;
                parameterErrorResultList = new List<TransferConfigParameterErrorResult>();

                foreach (var errorResult in responseResult.ParameterErrorResultList)
                {
                    // GetEditBrowsePaths is called once per error with a one-element list. Two
                    // errors produce two calls and two entries, in the order the node returned
                    // them.
                    TransferConfigParameterErrorResult parameterErrorResult = new TransferConfigParameterErrorResult(
                        this.parameterBrowsePathBuilder.GetEditBrowsePaths(
                            (IViewNode)configureNode,
                            ((IViewNode)configureNode).ConfigurationManager,
                            clientState.Specifier.CallContext,
                            new List<DdItemReferenceIdentifier>() { errorResult.ReferenceId }).Single(),
                        errorResult.Status);

                    parameterErrorResultList.Add(parameterErrorResult);
                }
            }

            statusResult = new TransferConfigResult(clientState.Specifier.Source.SystemId, responseResult.Status, parameterErrorResultList);
        }
        catch (Exception ex)
        {
            exp = ex;
            LogEntry logEntry = new LogEntry(
                string.Format("[{0}] Unhandled exception occurred while executing TransferConfigCallback", this.GetHashCode()),
                new List<string>() { "General", "Information Model", "TransferConfig" },
                null,
                TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", exp);
            this.logger.Log(logEntry);

            // Any throw, including a failed cast or a Single with zero or several paths, becomes
            // TransferConfigFailed. Errors mapped before the throw are still reported in the list.
            statusResult = new TransferConfigResult(
                clientState.Specifier.Source.SystemId,
                new Status(StatusCodes.InformationModelStatus.TransferConfigFailed, default(StatusType), false),
                parameterErrorResultList);
        }
        finally
        {
            lock (this.syncRoot)
            {
                this.transferConfigInProgress = false;
            }

            // Unlike ExitEditModeCallback, the caller is completed before the transition resumes
            // waiting work.
            clientState.AsyncResult.SetAsCompleted(statusResult, exp, false);

            TransferConfigSpecifier specifier = clientState.Specifier;
            this.ProcessExitEditTransition(this.rootAction, specifier.Source.SystemId, specifier.CallContext);
        }
    }

    /// <summary>
    /// IActionManager.EndTransferConfigSpecified method implementation.
    /// </summary>
    /// <param name="result">Defines IAsyncResult instance.</param>
    /// <returns>Returns the TransferConfigResult class instance.</returns>
    public TransferConfigResult EndTransferConfigSpecified(IAsyncResult result)
    {
        return ((AsyncResult<TransferConfigResult>)result).EndInvoke();
    }

    /// <summary>
    /// IActionManager.IsActionRunning method implementation.
    /// </summary>
    /// <param name="actionId">Defines the action Id.</param>
    /// <returns>Returns whether the action is running or queued.</returns>
    public bool IsActionRunning(ActionId actionId)
    {
        // Returns true when the id is the current execution of the action that owns it, or still
        // waits in that action's queue. A completed execution that still holds the id also counts.
        bool returnValue = false;

        lock (this.syncRoot)
        {
            // FindActionOwner throws a StatusException with WorkspaceNotFound when no action in
            // the chain knows the id, and this method does not catch it.
            ActionBase action = FindActionOwner(this.rootAction, actionId);

            if (action != null)
            {
                returnValue = action.PendingRequests.Any(request => Equals(request.GetPending().Action, actionId)) ||
                    action.Execution.Context.Action == actionId;
            }
        }

        return returnValue;
    }

    /// <summary>
    /// IActionManager.HasRunningActions method implementation.
    /// </summary>
    /// <returns>Returns whether any action is running or queued.</returns>
    public bool HasRunningActions()
    {
        bool returnValue;

        lock (this.syncRoot)
        {
            // Only the root's execution state and queue are read. Queues of sub-actions are not
            // counted. A lock on syncRoot can be re-entered by the same thread, so callers that
            // already hold it can call this.
            returnValue = this.rootAction.Execution.RunningState != RunningActionState.Completed ||
                this.rootAction.PendingRequests.Count != 0;
        }

        return returnValue;
    }

    /// <summary>
    /// Finds the action owning the specified workspace. This method must be called in a lock.
    /// </summary>
    /// <param name="action">Action to start with.</param>
    /// <param name="workspaceHandle">Workspace handle to search for.</param>
    /// <param name="foundAction">The action owning the workspace.</param>
    /// <returns>Returns whether the action is found.</returns>
    private bool FindActionByWorkspace(ActionBase action, WorkspaceHandle workspaceHandle, out ActionBase foundAction)
    {
        // Walks the single chain root, SubAction, SubAction's SubAction and so on, and returns the
        // first action whose handle equals the one given. For example, with root on handle A and
        // its sub-action on B, searching B finds the sub-action, while searching C returns false
        // with foundAction null.
        bool found = false;
        foundAction = null;

        if (action.WorkspaceHandle == workspaceHandle)
        {
            found = true;
            foundAction = action;
        }
        else if (action.Execution.SubAction != null)
        {
            found = this.FindActionByWorkspace(action.Execution.SubAction, workspaceHandle, out foundAction);
        }

        return found;
    }

    /// <summary>
    /// Finds the execution of the specified action. This method must be called in a lock.
    /// </summary>
    /// <param name="action">Action to start with.</param>
    /// <param name="actionId">Action id to search for.</param>
    /// <returns>The execution running or queuing the action.</returns>
    private static ActionExecution FindExecution(ActionBase action, ActionId actionId)
    {
        // Returns the execution of the first action in the chain that runs the id or has it
        // queued. For a queued id this is the execution currently running at that level, not the
        // queued request. Reaching the end of the chain throws ActionNotFound.
        if (action.Execution.Context.Action == actionId ||
            action.PendingRequests.Any(request => request.GetPending().Action == actionId))
        {
            return action.Execution;
        }

        if (action.Execution.SubAction == null)
        {
            throw new StatusException(
                new Status(StatusCodes.InformationModelStatus.ActionNotFound, default(StatusType), false),
                string.Format("Current running action not found for ImsAction id {0}.", actionId));
        }

        return FindExecution(action.Execution.SubAction, actionId);
    }

    /// <summary>
    /// Finds the action running or queuing the specified action id. This method must be called in a lock.
    /// </summary>
    /// <param name="action">Action to start with.</param>
    /// <param name="actionId">Action id to search for.</param>
    /// <returns>The action running or queuing the action id.</returns>
    private static ActionBase FindActionOwner(ActionBase action, ActionId actionId)
    {
        // The null check covers executions created without a request, such as the root's initial
        // one.
        if (action.Execution.Context != null && action.Execution.Context.Action == actionId)
        {
            return action;
        }

        if (action.PendingRequests.Any(request => request.GetPending().Action == actionId))
        {
            return action;
        }

        if (action.Execution.SubAction == null)
        {
            // The end of the chain throws WorkspaceNotFound. BeginInvokeAction turns this into a
            // failed status, while other callers let it reach their catch blocks.
            throw new StatusException(
                new Status(StatusCodes.InformationModelStatus.WorkspaceNotFound, default(StatusType), false),
                string.Format("Workspace not found for ImsActionId {0}.", actionId));
        }

        return FindActionOwner(action.Execution.SubAction, actionId);
    }

    /// <summary>
    /// IActionManager.BeginInvokeNodeAction method implementation.
    /// </summary>
    /// <param name="node">Defines the action node.</param>
    /// <param name="request">Defines the action request.</param>
    /// <param name="callback">Defines the AsyncCallback instance.</param>
    /// <param name="state">Defines the object instance.</param>
    /// <returns>Returns the IAsyncResult instance.</returns>
    public IAsyncResult BeginInvokeNodeAction(INode node, ActionRequest4 request, AsyncCallback callback, object state)
    {
        ActionBase owner;
        AsyncResult<ActionStatusSnapshot> asyncResult = new AsyncResult<ActionStatusSnapshot>(callback, state);
        // Every invoke gets a fresh ActionId. The caller receives it when the request is queued or
        // configured, and later uses it to find, abort or answer the action.
        ActionId actionId = new ActionId();
        ActionNode actionNode = (ActionNode)node;
        ActionRequestContext requestContext = new ActionRequestContext(
            request.GetSystemId(),
            actionNode,
            request.GetCallContext(),
            request.GetRequestCallback(),
            request.GetPayload(),
            actionId,
            ((IConfigurationReferenceNode)node).ConfigurationReference);
        ActionCompletion2 completion = new ActionCompletion2();
        // The completion pairs the request with the caller's result. Its completed flag records
        // whether the caller has already been answered, and ConfigureActionCallback checks it
        // before reporting success.
        completion.SetPending(requestContext);
        completion.SetResult(asyncResult);
        completion.SetCompleted(false);
        bool started = false;
        WorkspaceHandle workspaceHandle = actionNode.WorkspaceHandle;
        ActionStatusSnapshot outcome = null;

        lock (this.syncRoot)
        {
            // Any direct access state, including entering, refuses new actions.
            if (this.directAccessState != DirectAccessState.None)
            {
                outcome = new ActionStatusSnapshot();
                outcome.SetStatus(new Status(StatusCodes.InformationModelStatus.DirectAccessInProgress, default(StatusType), false));
                outcome.SetActionId(null);
            }
            else
            {
                // An action invoked from a user input step lands on the placeholder sub-action
                // registered for its workspace. Any other action belongs to the root.
                if (!this.FindActionByWorkspace(this.rootAction, workspaceHandle, out owner))
                {
                    owner = this.rootAction;
                }

                // A workspace whose actions are being aborted (IsAborting), or whose user response
                // has already been accepted (IsCancelled), takes no new requests.
                if (owner.IsAborting || owner.IsCancelled)
                {
                    Status status = owner.IsAborting
                        ? new Status(StatusCodes.InformationModelStatus.ActionAborting, default(StatusType), false)
                        : new Status(StatusCodes.InformationModelStatus.ActionCancelled, default(StatusType), false);
                    outcome = new ActionStatusSnapshot();
                    outcome.SetStatus(status);
                    outcome.SetActionId(null);
                }
                else if (owner.Execution.RunningState != RunningActionState.Completed || this.scanInProgress || this.exitEditState != ResultKind.Success)
                {
                    // The request is queued when the owner already runs a request, a scan runs, or
                    // an exit edit waits or runs. The caller is answered at once with success and
                    // the new id, and a Queued state update is published. ProcessQueue performs
                    // the real start later.
                    owner.PendingRequests.Enqueue(completion);
                    this.QueueStateUpdate(
                        request.GetSystemId(),
                        request.GetCallContext(),
                        ActionTypeEnum.DeviceAction,
                        requestContext,
                        ActionStateEnum.Queued,
                        completion.GetPending().TargetReference,
                        workspaceHandle,
                        0u,
                        0u);
                    outcome = new ActionStatusSnapshot();
                    outcome.SetStatus(new Status(null, default(StatusType), true));
                    outcome.SetActionId(actionId);
                }
                else
                {
                    // The owner is idle, so its execution is replaced under the lock and
                    // concurrent invokes queue behind this one. The configure request is sent
                    // after the lock.
                    owner.Execution = new ActionExecution(completion.GetPending(), RunningActionState.PendingInvoked, new List<AsyncResult<ActionStatusHolder>>());
                    started = true;
                }
            }
        }

        if (outcome != null)
        {
            // Refusals and queued requests complete synchronously here. A directly started action
            // is answered from ConfigureActionCallback.
            completion.SetCompleted(true);
            completion.GetResult().SetAsCompleted(outcome, null, true);
        }

        if (started)
        {
            this.StartAction(completion);
        }

        return asyncResult;
    }

    /// <summary>
    /// Sends the configure request of the action to its node.
    /// </summary>
    /// <param name="completion">Defines the action request to start.</param>
    private void StartAction(ActionCompletion2 completion)
    {
        // ClientState carries the request context back in every node callback, such as UpdateState
        // and the user input requests, and Callback routes those callbacks to this manager. The
        // node is marked running in the registry before the configure request goes out.
        ActionConfigureRequest configureRequest = new ActionConfigureRequest
        {
            ClientState = completion.GetPending(),
            Callback = this,
            Context = completion.GetPending().Context
        };
        ActionNode actionNode = completion.GetPending().Owner;
        this.nodeRegistry.SetRunningState(actionNode.NodeId, true);
        actionNode.BeginConfigureAction(configureRequest, this.ConfigureActionCallback, completion);
    }

    /// <summary>
    /// Callback of the configure request of an action.
    /// </summary>
    /// <param name="result">Defines the IAsyncResult.</param>
    private void ConfigureActionCallback(IAsyncResult result)
    {
        // Handles the node's answer to a configure request. Any exception is logged and not
        // rethrown.
        try
        {
            ActionCompletion2 completion = (ActionCompletion2)result.AsyncState;
            ActionRequestContext pending = completion.GetPending();
            ConfigureResult configureResult = pending.Owner.EndConfigureAction(result);
            ActionStatusSnapshot outcome;

            if (configureResult.Status.IsSuccessful)
            {
                lock (this.syncRoot)
                {
                    ActionExecution execution = FindExecution(this.rootAction, pending.Action);
                    // The node's reported state is kept only when it is Completed. Anything else
                    // becomes Invoked; for example, PendingInvoked reported by the node ends as
                    // Invoked, which lets BeginInvokeAction abort the action on the node instead
                    // of parking the abort.
                    execution.RunningState = configureResult.RunningState;
                    // SetId stores the node-side action id that BeginAbortAction needs later.
                    execution.SetId(pending.Owner.GetActionId());

                    if (execution.RunningState != RunningActionState.Completed)
                    {
                        execution.RunningState = RunningActionState.Invoked;
                    }

                    // Abort requests that arrived while the execution was PendingInvoked were
                    // parked in Results. Now that the node id is known, they are sent together on
                    // the thread pool and the list is emptied so they are not sent twice.
                    if (execution.Results.Any())
                    {
                        ActivityContext activityContext = new ActivityContext(
                            pending.Context,
                            execution.Results.ToList(),
                            execution.Context.Owner,
                            execution.Context.Action,
                            execution.Id);
                        execution.Results.Clear();
                        var workItem = new WorkItemContext(pending.SystemId, pending.Context, this.AbortWorkItem, activityContext, "InvokeActionCallback");
                        this.privateThreadPool.QueueUserWorkItem(workItem);
                    }
                }

                outcome = new ActionStatusSnapshot();
                outcome.SetStatus(configureResult.Status);
                outcome.SetActionId(pending.Action);

                // Queued requests were already answered when they were enqueued, so only a request
                // started directly is completed here.
                if (!completion.IsCompleted())
                {
                    completion.GetResult().SetAsCompleted(outcome, null, false);
                }
            }
            else
            {
                ActionId actionId;

                lock (this.syncRoot)
                {
                    ActionExecution execution = FindExecution(this.rootAction, pending.Action);
                    // A refused configure ends the execution at once. The node is no longer
                    // running, the caller gets the failed status with no action id, and a
                    // CancelledNotInvoked update is published.
                    execution.RunningState = RunningActionState.Completed;
                    actionId = execution.Context.Action;
                }

                this.nodeRegistry.SetRunningState(pending.Owner.NodeId, false);
                outcome = new ActionStatusSnapshot();
                outcome.SetStatus(configureResult.Status);
                outcome.SetActionId(null);
                completion.GetResult().SetAsCompleted(outcome, null, false);
                this.QueueStateUpdate(
                    pending.SystemId,
                    pending.Context,
                    ActionTypeEnum.DeviceAction,
                    pending,
                    ActionStateEnum.CancelledNotInvoked,
                    pending.TargetReference,
                    pending.Owner.WorkspaceHandle,
                    0u,
                    0u);
                // The owner is found by the same id and is now Completed, so
                // ProcessExitEditTransition can start its next queued request or, for the root,
                // waiting device work.
                ActionBase owner = FindActionOwner(this.rootAction, actionId);
                this.ProcessExitEditTransition(owner, pending.SystemId, pending.Context);
            }
        }
        catch (Exception exp)
        {
            var logEntry = new LogEntry(
                "Unhandled exception occurred while executing invoke action call back",
                new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", exp);
            this.logger.Log(logEntry);
        }
    }

    /// <summary>
    /// IActionManager.EndInvokeNodeAction method implementation.
    /// </summary>
    /// <param name="result">Defines IAsyncResult instance.</param>
    /// <returns>Returns the ActionStatusSnapshot instance.</returns>
    public ActionStatusSnapshot EndInvokeNodeAction(IAsyncResult result)
    {
        return ((AsyncResult<ActionStatusSnapshot>)result).EndInvoke();
    }

    /// <summary>
    /// Sends the abort request of an action on the thread pool.
    /// </summary>
    /// <param name="state">Defines the ActivityContext.</param>
    private void AbortWorkItem(object state)
    {
        try
        {
            ActivityContext activityContext = (ActivityContext)state;
            // Uses SecondaryActionId, the node-side id stored by SetId, and passes the context on
            // so AbortActionCallback can complete every abort result collected in it.
            activityContext.Owner.BeginAbortAction(activityContext.SecondaryActionId, activityContext.CallContext, this.AbortActionCallback, activityContext);
        }
        catch (Exception exp)
        {
            var logEntry = new LogEntry(
                "Unhandled exception occurred while aborting pending actions to abort",
                new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", exp);
            this.logger.Log(logEntry);
        }
    }

    /// <summary>
    /// IActionManager.BeginInvokeAction method implementation.
    /// Aborts the specified action.
    /// </summary>
    /// <param name="actionId">Defines the action Id.</param>
    /// <param name="callContext">Defines the CallContext instance.</param>
    /// <param name="callback">Defines the AsyncCallback instance.</param>
    /// <param name="state">Defines the object instance.</param>
    /// <returns>Returns the IAsyncResult instance.</returns>
    public IAsyncResult BeginInvokeAction(ActionId actionId, CallContext callContext, AsyncCallback callback, object state)
    {
        // Aborts a running or queued action. completion stays null when the abort is parked or
        // sent to the node asynchronously, and asyncResult is then completed from
        // AbortActionCallback.
        AsyncResult<ActionStatusHolder> asyncResult = new AsyncResult<ActionStatusHolder>(callback, state);
        ActionStatusHolder completion = null;

        try
        {
            lock (this.syncRoot)
            {
                // Only an active session refuses; entering direct access does not. The
                // StatusException is caught below and returned as the call's status.
                if (this.directAccessState == DirectAccessState.DirectAccessInProgress)
                {
                    throw new StatusException(new Status(StatusCodes.InformationModelStatus.DirectAccessInProgress, default(StatusType), false));
                }

                ActionBase owner = FindActionOwner(this.rootAction, actionId);

                // The id is the owner's current execution and it has not finished.
                if (owner.Execution.Context.Action == actionId && owner.Execution.RunningState != RunningActionState.Completed)
                {
                    if (owner.Execution.RunningState == RunningActionState.PendingInvoked)
                    {
                        // The node has not answered the configure request yet, so there is no node
                        // id to abort. ConfigureActionCallback sends the abort with this result
                        // once the answer arrives.
                        owner.Execution.Results.Add(asyncResult);
                    }
                    else if (owner.Execution.RunningState == RunningActionState.Invoked ||
                        owner.Execution.RunningState == RunningActionState.WaitingForUserFeedback)
                    {
                        // Nested sub-actions are handled first. Their queued requests are answered
                        // ActionAborted, each one is flagged aborting so it starts nothing more,
                        // and any that is invoked or waiting for feedback is aborted on its node.
                        this.RejectSubActionQueues(owner, out List<ActionBase> subActions);

                        foreach (ActionExecution subExecution in this.MarkAborting(subActions))
                        {
                            try
                            {
                                ActionNode subNode = subExecution.Context.Owner;
                                // EndAbortAction follows BeginAbortAction directly, so each
                                // sub-action abort finishes before the next one starts, all while
                                // syncRoot is held. A failure is only logged, and the owner's
                                // abort is still sent.
                                IAsyncResult abortResult = subNode.BeginAbortAction(subExecution.Id, callContext, abortDone => { }, null);

                                if (!subExecution.Context.Owner.EndAbortAction(abortResult).Status.IsSuccessful)
                                {
                                    var logEntry = new LogEntry(
                                        string.Format("Aborting failed to sub-actions for action node {0}", subExecution.Context.Owner.BrowseName),
                                        new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
                                    this.logger.Log(logEntry);
                                }
                            }
                            catch (Exception exp)
                            {
                                var logEntry = new LogEntry(
                                    string.Format("Status exception occurred while executing abort action for action node {0}", subExecution.Context.Owner.BrowseName),
                                    new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
                                logEntry.ExtendedProperties.Add("Exception", exp);
                                this.logger.Log(logEntry);
                            }
                        }

                        // The owner itself is aborted on the thread pool with its node-side id,
                        // and the caller's result is completed from AbortActionCallback.
                        ActivityContext activityContext = new ActivityContext(
                            callContext,
                            new List<AsyncResult<ActionStatusHolder>>() { asyncResult },
                            owner.Execution.Context.Owner,
                            owner.Execution.Context.Action,
                            owner.Execution.Id);
                        var workItem = new WorkItemContext(owner.Execution.Context.SystemId, owner.Execution.Context.Context, this.AbortWorkItem, activityContext, "BeginAbortAction");
                        this.privateThreadPool.QueueUserWorkItem(workItem);
                    }
                    else
                    {
                        // This is reached in running states other than PendingInvoked, Invoked and
                        // WaitingForUserFeedback, and fails with the default status code.
                        completion = new ActionStatusHolder();
                        completion.SetStatus(new Status(default(StatusCodes.InformationModelStatus), default(StatusType), false));
                        completion.SetActionId(null);
                    }
                }
                else if (owner.PendingRequests.Any(request => request.GetPending().Action == actionId))
                {
                    // A queued request is removed without contacting the node.
                    completion = this.RemovePendingRequest(actionId, owner);
                }
                else
                {
                    // The owner was found because its execution holds the id, but that execution
                    // has already Completed, so nothing is left to abort and ActionNotFound is
                    // returned.
                    completion = new ActionStatusHolder();
                    completion.SetStatus(new Status(StatusCodes.InformationModelStatus.ActionNotFound, default(StatusType), false));
                    completion.SetActionId(null);
                }
            }
        }
        catch (StatusException exp)
        {
            // Direct access refusals and unknown ids arrive here as StatusException and keep their
            // own status code. Any other exception reports the default code.
            completion = new ActionStatusHolder();
            completion.SetStatus(exp.Status);
            completion.SetActionId(null);
            var logEntry = new LogEntry(
                "Status exception occurred while executing abort action",
                new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", exp);
            this.logger.Log(logEntry);
        }
        catch (Exception exp)
        {
            completion = new ActionStatusHolder();
            completion.SetStatus(new Status(default(StatusCodes.InformationModelStatus), default(StatusType), false));
            completion.SetActionId(null);
            var logEntry = new LogEntry(
                "Unhandled exception occurred while executing abort action",
                new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", exp);
            this.logger.Log(logEntry);
        }

        if (completion != null)
        {
            // Every path except the parked and asynchronous aborts completes synchronously here.
            asyncResult.SetAsCompleted(completion, null, true);
        }

        return asyncResult;
    }

    /// <summary>
    /// Marks the actions as aborting and returns the executions to abort.
    /// </summary>
    /// <param name="actions">Defines the actions to abort.</param>
    /// <returns>The executions that are invoked or waiting for user feedback.</returns>
    private IEnumerable<ActionExecution> MarkAborting(IEnumerable<ActionBase> actions)
    {
        // Every given action is flagged, whatever its state. Only executions Invoked or
        // WaitingForUserFeedback have work running on a node, and only those are returned. For
        // example, sub-actions in Invoked, Completed and PendingInvoked are all flagged, but only
        // one execution comes back.
        List<ActionExecution> executions = new List<ActionExecution>();

        foreach (ActionBase action in actions)
        {
            action.IsAborting = true;

            if (action.Execution.RunningState == RunningActionState.Invoked ||
                action.Execution.RunningState == RunningActionState.WaitingForUserFeedback)
            {
                executions.Add(action.Execution);
            }
        }

        return executions;
    }

    /// <summary>
    /// Collects the sub-actions of the action and aborts their queued requests.
    /// </summary>
    /// <param name="action">Defines the parent action.</param>
    /// <param name="subActions">The collected sub-actions.</param>
    private void RejectSubActionQueues(ActionBase action, out List<ActionBase> subActions)
    {
        // Collects the whole chain below the action. For each level it publishes
        // CancelledNotInvoked and answers ActionAborted with each request's own id, then empties
        // the queue. Called under syncRoot, so these completions fire while the lock is held.
        subActions = new List<ActionBase>();

        if (this.CollectSubActions(action, ref subActions))
        {
            foreach (ActionBase subAction in subActions)
            {
                foreach (ActionCompletion2 request in subAction.PendingRequests)
                {
                    ActionRequestContext pending = request.GetPending();
                    this.QueueStateUpdate(
                        pending.SystemId,
                        pending.Context,
                        ActionTypeEnum.DeviceAction,
                        pending,
                        ActionStateEnum.CancelledNotInvoked,
                        pending.TargetReference,
                        pending.Owner.WorkspaceHandle,
                        0u,
                        0u);
                    ActionStatusSnapshot outcome = new ActionStatusSnapshot();
                    outcome.SetActionId(pending.Action);
                    outcome.SetStatus(new Status(StatusCodes.InformationModelStatus.ActionAborted, default(StatusType), false));
                    request.GetResult().SetAsCompleted(outcome, null, false);
                }

                subAction.PendingRequests.Clear();
            }
        }
    }

    /// <summary>
    /// Removes the queued request of the action id and aborts it.
    /// </summary>
    /// <param name="actionId">Defines the action Id.</param>
    /// <param name="action">Defines the action queuing the request.</param>
    /// <returns>Returns the completion of the abort.</returns>
    private ActionStatusHolder RemovePendingRequest(ActionId actionId, ActionBase action)
    {
        // The queue is drained into a new one that keeps the order of the others; for example,
        // queue [A, B, C] with B aborted leaves [A, C]. BeginInvokeAction calls this only when a
        // request with the id is queued, so the placeholder completion is always replaced.
        ActionCompletion2 removedRequest = new ActionCompletion2();
        Queue<ActionCompletion2> remainingRequests = new Queue<ActionCompletion2>();

        while (action.PendingRequests.Count > 0)
        {
            if (action.PendingRequests.Peek().GetPending().Action != actionId)
            {
                remainingRequests.Enqueue(action.PendingRequests.Peek());
            }
            else
            {
                removedRequest = action.PendingRequests.Peek();
            }

            action.PendingRequests.Dequeue();
        }

        // The rebuilt queue replaces the action's queue object rather than being copied into it.
        action.PendingRequests = remainingRequests;
        ActionRequestContext pending = removedRequest.GetPending();
        this.QueueStateUpdate(
            pending.SystemId,
            pending.Context,
            ActionTypeEnum.DeviceAction,
            pending,
            ActionStateEnum.CancelledNotInvoked,
            pending.TargetReference,
            pending.Owner.WorkspaceHandle,
            0u,
            0u);
        // Two results are produced: the abort caller gets success with the id, and the aborted
        // invoke's own result gets ActionAborted.
        ActionStatusHolder completion = new ActionStatusHolder();
        completion.SetStatus(new Status(null, default(StatusType), true));
        completion.SetActionId(actionId);
        ActionStatusSnapshot outcome = new ActionStatusSnapshot();
        outcome.SetActionId(actionId);
        outcome.SetStatus(new Status(StatusCodes.InformationModelStatus.ActionAborted, default(StatusType), false));
        removedRequest.GetResult().SetAsCompleted(outcome, null, false);
        return completion;
    }

    /// <summary>
    /// Collects all nested sub-actions of the action.
    /// </summary>
    /// <param name="action">Defines the parent action.</param>
    /// <param name="subActions">The list to add the sub-actions to.</param>
    /// <returns>Returns whether the action has a sub-action.</returns>
    private bool CollectSubActions(ActionBase action, ref List<ActionBase> subActions)
    {
        // Appends the chain below the action depth first and returns whether it has at least one
        // level. For example, root with X with Y adds X then Y and returns true, while an action
        // without a sub-action adds nothing and returns false.
        bool found = false;

        if (action.Execution.SubAction != null)
        {
            subActions.Add(action.Execution.SubAction);
            found = true;
            this.CollectSubActions(action.Execution.SubAction, ref subActions);
        }

        return found;
    }

    /// <summary>
    /// Callback of the abort request of an action.
    /// </summary>
    /// <param name="result">Defines the IAsyncResult.</param>
    private void AbortActionCallback(IAsyncResult result)
    {
        try
        {
            // On success every collected caller gets the node's status and the primary action id;
            // on failure, the same status with no id. Each completion has its own try, so one
            // throwing callback does not stop the rest.
            ActivityContext activityContext = (ActivityContext)result.AsyncState;
            ActionCallResult abortResult = activityContext.Owner.EndAbortAction(result);
            ActionStatusHolder completion;

            if (abortResult.Status.IsSuccessful)
            {
                completion = new ActionStatusHolder();
                completion.SetStatus(abortResult.Status);
                completion.SetActionId(activityContext.PrimaryActionId);
            }
            else
            {
                completion = new ActionStatusHolder();
                completion.SetStatus(abortResult.Status);
                completion.SetActionId(null);
            }

            foreach (AsyncResult<ActionStatusHolder> asyncResult in activityContext.AsyncResults)
            {
                try
                {
                    asyncResult.SetAsCompleted(completion, null, false);
                }
                catch (Exception exp)
                {
                    var logEntry = new LogEntry(
                        "Unhandled exception occurred while executing SetAsCompleted in abort action call back",
                        new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
                    logEntry.ExtendedProperties.Add("Exception", exp);
                    this.logger.Log(logEntry);
                }
            }
        }
        catch (Exception exp)
        {
            var logEntry = new LogEntry(
                "Unhandled exception occurred while executing abort action call back",
                new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", exp);
            this.logger.Log(logEntry);
        }
    }

    /// <summary>
    /// IActionManager.EndInvokeAction method implementation.
    /// </summary>
    /// <param name="result">Defines IAsyncResult instance.</param>
    /// <returns>Returns the ActionStatusHolder instance.</returns>
    public ActionStatusHolder EndInvokeAction(IAsyncResult result)
    {
        return ((AsyncResult<ActionStatusHolder>)result).EndInvoke();
    }

    /// <summary>
    /// IActionConfigureCallback.UpdateState method implementation.
    /// </summary>
    /// <param name="specifier">Defines the UpdateStateConfigureSpecifer.</param>
    public void UpdateState(UpdateStateConfigureSpecifer specifier)
    {
        try
        {
            // ClientState is the request context StartAction attached. The update is forwarded to
            // ProcessUpdateState before any terminal handling here.
            ActionRequestContext requestContext = (ActionRequestContext)specifier.ClientState;
            this.ProcessUpdateState(specifier, requestContext);

            // Aborted and Completed are the terminal states. Other updates only pass through.
            if (specifier.ActionState == ActionStateEnum.Aborted || specifier.ActionState == ActionStateEnum.Completed)
            {
                ActionId actionId;

                lock (this.syncRoot)
                {
                    ActionExecution execution = FindExecution(this.rootAction, requestContext.Action);
                    // The execution becomes Completed and drops its sub-action. SubAction is set
                    // only by the UID and parameter input handlers, so this removes the user input
                    // placeholder and the workspace lookup no longer finds it.
                    execution.RunningState = RunningActionState.Completed;
                    execution.SubAction = null;
                    actionId = execution.Context.Action;
                }

                // The owner is looked up after the lock is released. ProcessExitEditTransition
                // then starts its next queued request or, for the root, waiting device work.
                ActionBase owner = FindActionOwner(this.rootAction, actionId);
                this.ProcessExitEditTransition(owner, specifier.Id, specifier.Context);
                NodeId nodeId = requestContext.Owner.NodeId;

                // The registry is told the node stopped running, and the node is offered for
                // removal when obsolete.
                if (this.nodeRegistry != null)
                {
                    this.nodeRegistry.SetRunningState(nodeId, false);
                    this.nodeRegistry.RemoveObsoleteNode(nodeId);
                }

                Stack<ActionBase> responseActions = new Stack<ActionBase>();
                // Finds the nearest action above the finished one that holds a parked user
                // response, and sends that response.
                CollectResponseActions(this.rootAction, requestContext.Action, ref responseActions);
                this.RespondPendingUserInput(responseActions);
            }
        }
        catch (Exception exp)
        {
            var logEntry = new LogEntry(
                "Unhandled exception occurred Updating the action state.",
                new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", exp);
            this.logger.Log(logEntry);
        }
    }

    /// <summary>
    /// Starts the next queued request of the action.
    /// </summary>
    /// <param name="state">Defines the action.</param>
    private void ProcessQueue(object state)
    {
        try
        {
            // Starts at most one queued request. An aborting action keeps its queue untouched, and
            // a queue emptied meanwhile does nothing. StartAction runs here while the lock is
            // held.
            ActionBase action = (ActionBase)state;

            lock (this.syncRoot)
            {
                if (!action.IsAborting && action.PendingRequests.Count > 0)
                {
                    ActionCompletion2 request = action.PendingRequests.Dequeue();
                    action.Execution = new ActionExecution(request.GetPending(), RunningActionState.PendingInvoked, new List<AsyncResult<ActionStatusHolder>>());
                    this.StartAction(request);
                }
            }
        }
        catch (Exception exp)
        {
            var logEntry = new LogEntry(
                "Unhandled exception occurred Processing the Queue.",
                new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", exp);
            this.logger.Log(logEntry);
        }
    }

    /// <summary>
    /// IActionConfigureCallback.AcknowledgementRequest method implementation.
    /// </summary>
    /// <param name="specifier">Defines the AcknowledgementRequestConfigureSpecifier.</param>
    public void AcknowledgementRequest(AcknowledgementRequestConfigureSpecifier specifier)
    {
        // ClientState is the request context StartAction attached. The request goes straight to
        // its handler, without the placeholder sub-action or waiting state that UidRequest sets
        // up.
        ActionRequestContext requestContext = (ActionRequestContext)specifier.ClientState;
        this.ProcessAcknowledgementRequest(specifier, requestContext);
    }

    /// <summary>
    /// IActionConfigureCallback.InfoRequest method implementation.
    /// </summary>
    /// <param name="specifier">Defines the InfoRequestConfigureSpecifier.</param>
    public void InfoRequest(InfoRequestConfigureSpecifier specifier)
    {
        // Same forwarding as AcknowledgementRequest. A ClientState that is not a request context
        // throws to the caller here, since there is no catch.
        ActionRequestContext requestContext = (ActionRequestContext)specifier.ClientState;
        this.ProcessInfoRequest(specifier, requestContext);
    }

    /// <summary>
    /// IActionConfigureCallback.SelectionRequest method implementation.
    /// </summary>
    /// <param name="specifier">Defines the SelectionRequestConfigureSpecifier.</param>
    public void SelectionRequest(SelectionRequestConfigureSpecifier specifier)
    {
        ActionRequestContext requestContext = (ActionRequestContext)specifier.ClientState;
        this.ProcessSelectionRequest(specifier, requestContext);
    }

    /// <summary>
    /// IActionConfigureCallback.InputRequest method implementation.
    /// </summary>
    /// <param name="specifier">Defines the InputRequestConfigureSpecifier.</param>
    public void InputRequest(InputRequestConfigureSpecifier specifier)
    {
        ActionRequestContext requestContext = (ActionRequestContext)specifier.ClientState;
        this.ProcessInputRequest(specifier, requestContext);
    }

    /// <summary>
    /// IActionConfigureCallback.DelayMessageRequest method implementation.
    /// </summary>
    /// <param name="specifier">Defines the DelayMessageRequestConfigureSpecifier.</param>
    public void DelayMessageRequest(DelayMessageRequestConfigureSpecifier specifier)
    {
        ActionRequestContext requestContext = (ActionRequestContext)specifier.ClientState;
        this.ProcessDelayMessageRequest(specifier, requestContext);
    }

    /// <summary>
    /// Interacts with remote client library for Uid request.
    /// </summary>
    /// <param name="specifier">Defines the UidRequestConfigureSpecifier.</param>
    public void UidRequest(UidRequestConfigureSpecifier specifier)
    {
        try
        {
            // The outer try catches a ClientState that is not a request context. The inner try
            // logs failures with the action id.
            ActionRequestContext requestContext = (ActionRequestContext)specifier.ClientState;

            try
            {
                ActionBase userInputAction = new ActionBase();
                userInputAction.WorkspaceHandle = specifier.WorkspaceHandle;
                // A placeholder sub-action is registered for the workspace the user input step
                // uses. It starts Completed, so an action invoked in that workspace runs on it at
                // once instead of queuing.
                userInputAction.Execution = new ActionExecution(null, RunningActionState.Completed, new List<AsyncResult<ActionStatusHolder>>());
                bool isAborting;

                lock (this.syncRoot)
                {
                    ActionBase owner = FindActionOwner(this.rootAction, requestContext.Action);
                    owner.Execution.SubAction = userInputAction;
                    // WaitingForUserFeedback lets the owner's own queue keep running through
                    // ProcessExitEditTransition, and lets TryAttachResponse accept the user's
                    // answer.
                    owner.Execution.RunningState = RunningActionState.WaitingForUserFeedback;
                    isAborting = owner.IsAborting;
                }

                // When an abort has flagged the owner, the request is answered here with an Abort
                // selection at index 0, and the call waits for that reply instead of asking the
                // client.
                if (isAborting)
                {
                    string uid = ((IDdAttributeAccessIdentifier)specifier.UidReference.Identifier).GetAttributeAccessKeyAsString();
                    ISelectionResponseCallback responseCallback = this.responseCallbackFactory.CreateSelectionCallbackForAction(
                        specifier.ResponseCallback,
                        this,
                        requestContext.Owner,
                        uid,
                        requestContext.Action);
                    SelectionResponse response = new SelectionResponse(AbortTypeEnum.Abort, 0u);
                    IAsyncResult uidResult = responseCallback.BeginRespondAction(response, respondDone => { }, null);
                    responseCallback.EndRespondAction(uidResult);
                }
                else
                {
                    this.ProcessUidRequest(specifier, requestContext, this);
                }
            }
            catch (Exception exp)
            {
                LogEntry logEntry = new LogEntry(
                    string.Format("Unhandled exception occurred while executing UidRequest request for actionId {0}", requestContext.Action),
                    new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", exp);
                this.logger.Log(logEntry);
            }
        }
        catch (Exception exp)
        {
            LogEntry logEntry = new LogEntry(
                "Unhandled exception occurred while executing UidRequest request",
                new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", exp);
            this.logger.Log(logEntry);
        }
    }

    /// <summary>
    /// Interacts with remote client library for parameter input request.
    /// </summary>
    /// <param name="specifier">Defines the ParameterInputRequestConfigureSpecifier.</param>
    public void ParameterInputRequest(ParameterInputRequestConfigureSpecifier specifier)
    {
        try
        {
            ActionRequestContext requestContext = (ActionRequestContext)specifier.ClientState;

            try
            {
                // Sets up the same placeholder sub-action and waiting state as UidRequest, for a
                // parameter input step.
                ActionBase userInputAction = new ActionBase();
                userInputAction.WorkspaceHandle = specifier.WorkspaceHandle;
                userInputAction.Execution = new ActionExecution(null, RunningActionState.Completed, new List<AsyncResult<ActionStatusHolder>>());
                bool isAborting;

                lock (this.syncRoot)
                {
                    ActionBase owner = FindActionOwner(this.rootAction, requestContext.Action);
                    owner.Execution.SubAction = userInputAction;
                    owner.Execution.RunningState = RunningActionState.WaitingForUserFeedback;
                    isAborting = owner.IsAborting;
                }

                // When an abort has flagged the owner, the request is answered here with
                // ParameterInputActionResponseCode.Abort, and the call waits for the reply instead
                // of asking the client.
                if (isAborting)
                {
                    string inputQualifier = ((IDdAttributeAccessIdentifier)specifier.ParameterReference.Identifier).GetAttributeAccessKeyAsString();
                    IParameterInputActionResponseCallback responseCallback = this.responseCallbackFactory.CreateParameterInputCallback(
                        specifier.ResponseCallback,
                        this,
                        requestContext.Owner,
                        inputQualifier,
                        requestContext.Action);
                    ParameterInputActionResponse response = new ParameterInputActionResponse(ParameterInputActionResponseCode.Abort);
                    IAsyncResult asyncResult = responseCallback.BeginRespondAction(response, respondDone => { }, null);
                    responseCallback.EndRespondAction(asyncResult);
                }
                else
                {
                    this.ProcessParameterInputRequest(specifier, requestContext, this);
                }
            }
            catch (Exception exp)
            {
                LogEntry logEntry = new LogEntry(
                    string.Format("Unhandled exception occurred while executing parameter input request for actionId {0}", requestContext.Action),
                    new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", exp);
                this.logger.Log(logEntry);
            }
        }
        catch (Exception exp)
        {
            LogEntry logEntry = new LogEntry(
                "Unhandled exception occurred while executing parameter input request",
                new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", exp);
            this.logger.Log(logEntry);
        }
    }

    /// <summary>
    /// BeginSelectionResponse method implementation.
    /// </summary>
    /// <param name="response">Defines the SelectionResponse instance.</param>
    /// <param name="configureCallback">Defines ISelectionResponseConfigureCallback.</param>
    /// <param name="node">Defines the AccessControl node instance.</param>
    /// <param name="actionName">Defines the name passed to the response context.</param>
    /// <param name="actionId">Defines the Action Id.</param>
    /// <param name="callback">Defines the AsyncCallback instance.</param>
    /// <param name="state">Defines the object instance.</param>
    /// <returns>Returns the AsyncResult instance.</returns>
    public IAsyncResult BeginSelectionResponse(SelectionResponse response, ISelectionResponseConfigureCallback configureCallback, INode node, string actionName, ActionId actionId, AsyncCallback callback, object state)
    {
        AsyncResult<Status> asyncResult = new AsyncResult<Status>(callback, state);
        SelectionActionContext selectionContext = new SelectionActionContext(asyncResult, actionId, response, configureCallback, node, actionName);

        // When the response can go out now, the returned result is the one from
        // RespondSelectionConfiguration. Otherwise the local result is returned: either already
        // failed, or carried in the parked context until the nested action completes.
        if (this.TryAttachResponse(actionId, selectionContext, asyncResult))
        {
            asyncResult = this.RespondSelectionConfiguration(selectionContext);
        }

        return asyncResult;
    }

    /// <summary>
    /// BeginParameterInputResponse method implementation.
    /// </summary>
    /// <param name="response">Defines the ParameterInputActionResponse instance.</param>
    /// <param name="configureCallback">Defines IParameterInputActionResponseConfigureCallback.</param>
    /// <param name="node">Defines the AccessControl node instance.</param>
    /// <param name="actionName">Defines the name passed to the response context.</param>
    /// <param name="actionId">Defines the Action Id.</param>
    /// <param name="callback">Defines the AsyncCallback instance.</param>
    /// <param name="state">Defines the object instance.</param>
    /// <returns>Returns the AsyncResult instance.</returns>
    public IAsyncResult BeginParameterInputResponse(ParameterInputActionResponse response, IParameterInputActionResponseConfigureCallback configureCallback, INode node, string actionName, ActionId actionId, AsyncCallback callback, object state)
    {
        AsyncResult<Status> asyncResult = new AsyncResult<Status>(callback, state);
        ParameterInputActionContext parameterInputContext = new ParameterInputActionContext(asyncResult, actionId, response, configureCallback, node, actionName);

        // Same decision as BeginSelectionResponse: respond now, fail synchronously, or park the
        // context on the owner's execution.
        if (this.TryAttachResponse(actionId, parameterInputContext, asyncResult))
        {
            asyncResult = this.RespondParameterInputConfiguration(parameterInputContext);
        }

        return asyncResult;
    }

    /// <summary>
    /// Checks whether the response can be sent now or must wait for the sub-action.
    /// </summary>
    /// <param name="actionId">Defines the action Id.</param>
    /// <param name="responseContext">Defines the response context.</param>
    /// <param name="asyncResult">Defines the AsyncResult instance.</param>
    /// <returns>Returns whether the response must be sent now.</returns>
    private bool TryAttachResponse(ActionId actionId, ActionContextBase responseContext, AsyncResult<Status> asyncResult)
    {
        bool returnValue = false;

        lock (this.logger)
        {
            // Three outcomes. If the owner is not waiting for feedback, the result fails
            // synchronously and false is returned. If there is no sub-action, the response is sent
            // now. If a sub-action exists, its queued requests are rejected, and the response is
            // sent now when the placeholder is idle or parked in Sink while a nested action still
            // runs on it.
            ActionBase owner = FindActionOwner(this.rootAction, actionId);

            if (owner.Execution.RunningState != RunningActionState.WaitingForUserFeedback)
            {
                var statusResult = new Status(default(StatusCodes.InformationModelStatus), default(StatusType), false);
                asyncResult.SetAsCompleted(statusResult, null, true);
                LogEntry logEntry = new LogEntry(
                    string.Format("Unexpected action state {0} is received in DeviceActionManager during respond to the UID request", owner.Execution.RunningState),
                    new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
                this.logger.Log(logEntry);
            }
            else if (owner.Execution.SubAction == null)
            {
                returnValue = true;
            }
            else
            {
                // Marks every sub-action cancelled and answers its queued requests, so no further
                // nested action starts in that workspace after the user has answered.
                this.RejectSubActionRequests(actionId, owner);

                if (owner.Execution.SubAction.Execution.RunningState == RunningActionState.Completed)
                {
                    returnValue = true;
                }
                else
                {
                    // The response is parked here. When the nested action completes, UpdateState
                    // finds this owner through CollectResponseActions and sends it.
                    owner.Execution.Sink = responseContext;
                }
            }
        }

        return returnValue;
    }

    /// <summary>
    /// Rejects the queued requests of all sub-actions of the action.
    /// </summary>
    /// <param name="actionId">Defines the responding action Id.</param>
    /// <param name="action">Defines the parent action.</param>
    private void RejectSubActionRequests(ActionId actionId, ActionBase action)
    {
        // Like RejectSubActionQueues, but each sub-action is flagged IsCancelled rather than
        // aborting. Queued requests are answered ActionRejected with the responding action's id
        // rather than their own.
        List<ActionBase> subActions = new List<ActionBase>();

        if (this.CollectSubActions(action, ref subActions))
        {
            foreach (ActionBase subAction in subActions)
            {
                if (subAction == null)
                {
                    continue;
                }

                subAction.IsCancelled = true;

                foreach (ActionCompletion2 request in subAction.PendingRequests)
                {
                    ActionRequestContext pending = request.GetPending();
                    this.QueueStateUpdate(
                        pending.SystemId,
                        pending.Context,
                        ActionTypeEnum.DeviceAction,
                        pending,
                        ActionStateEnum.CancelledNotInvoked,
                        pending.TargetReference,
                        pending.Owner.WorkspaceHandle,
                        0u,
                        0u);
                    ActionStatusSnapshot outcome = new ActionStatusSnapshot();
                    outcome.SetActionId(actionId);
                    outcome.SetStatus(new Status(StatusCodes.InformationModelStatus.ActionRejected, default(StatusType), false));
                    request.GetResult().SetAsCompleted(outcome, null, false);
                }

                subAction.PendingRequests.Clear();
            }
        }
    }

    /// <summary>
    /// Collects the actions holding a waiting user response below the completed action.
    /// </summary>
    /// <param name="action">Action to start with.</param>
    /// <param name="actionId">Defines the completed action Id.</param>
    /// <param name="responseActions">The stack of actions holding a response.</param>
    private static void CollectResponseActions(ActionBase action, ActionId actionId, ref Stack<ActionBase> responseActions)
    {
        // Walks down from the given action and stops at the completed action or at an execution
        // with no request. The first action with a parked Sink is pushed and the walk ends, so the
        // stack holds at most one action. For example, root runs A with Sink set and nested B
        // completes: the root is pushed and A's response is sent.
        if (action.Execution.Context == null || action.Execution.Context.Action == actionId)
        {
            return;
        }

        if (action.Execution.Sink != null)
        {
            responseActions.Push(action);
            return;
        }

        if (action.Execution.SubAction != null)
        {
            CollectResponseActions(action.Execution.SubAction, actionId, ref responseActions);
        }
    }

    /// <summary>
    /// Sends the waiting user response of the next action.
    /// </summary>
    /// <param name="responseActions">Defines the actions holding a response.</param>
    private void RespondPendingUserInput(Stack<ActionBase> responseActions)
    {
        // Sends at most one parked response per call. The response's named reference is removed
        // from the reference store and from the node before the reply goes out. The completion
        // handler receives the context, which carries the caller's result.
        if (responseActions.Count <= 0)
        {
            return;
        }

        ActionBase action = responseActions.Pop();

        if (action.Execution.Sink is SelectionActionContext)
        {
            SelectionActionContext selectionContext = (SelectionActionContext)action.Execution.Sink;
            this.referenceStore.RemoveReferenceByName(selectionContext.Node.NodeId, selectionContext.ActionName);
            selectionContext.Node.RemoveReference(selectionContext.ActionName);
            selectionContext.ConfigureCallback.BeginRespondAction(
                new SelectionConfigureResponse(selectionContext.Response.Abort, selectionContext.Response.Index),
                this.OnSelectionConfigurationCompleted,
                selectionContext);
        }
        else if (action.Execution.Sink is ParameterInputActionContext)
        {
            ParameterInputActionContext parameterInputContext = (ParameterInputActionContext)action.Execution.Sink;
            this.referenceStore.RemoveReferenceByName(parameterInputContext.Node.NodeId, parameterInputContext.ActionName);
            parameterInputContext.Node.RemoveReference(parameterInputContext.ActionName);
            parameterInputContext.ConfigureCallback.BeginRespondAction(
                new ParameterInputActionConfigureResponse(parameterInputContext.Response.ReponseCode),
                this.OnParameterInputConfigurationCompleted,
                parameterInputContext);
        }
        else
        {
            // Any other Sink type throws a StatusException, which UpdateState catches and logs.
            throw new StatusException(
                new Status(default(StatusCodes.InformationModelStatus), default(StatusType), false),
                "Unexpected response is received from client");
        }
    }
}
