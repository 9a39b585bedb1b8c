using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.Common.Data.View;
using Configuration = Velledex.CCS.Configuration;

/// <summary>
/// The object which establishes and maintains a sense of "presentation and value context" across DeviceClientInstances. It is expected that there will 
/// be more long lived objects representing 'other' ... things ... but these may or may not be presentation components specific. These objects correspond to the user
/// context object of the FDI COM FieldClientContext object.
/// </summary>
public partial class WorkspaceDirector : ITransferConfigWorkspaceDirector
{
    private readonly ILogger logger;
    private readonly IView view;
    private ISubscriptionManager subscriptionManager;
    private readonly ICallContextManager callContextManager;
    private readonly IConfigActivityManager configActivityManager;
    /// <summary>
    /// The dictionary is keyed by the handle the workspace reports about itself. The same instance
    /// is the lock object for every access made under a lock, so replacing it would break that
    /// locking.
    /// </summary>
    private readonly Dictionary<Configuration.Interfaces.WorkspaceIdentifier.WorkspaceHandle, Tuple<Configuration.Interfaces.WorkspaceIdentifier.WorkspaceId, IWorkspace>> workspaceTupleDictionary;

    /// <summary>
    /// Gets the context which stores library objects to be views by presentation components.
    /// </summary>
    public IView View
    {
        get
        {
            return this.view;
        }
    }

    /// <summary>
    /// Gets or sets the subscription manager.
    /// </summary>
    /// <value>
    /// The subscription manager.
    /// </value>
    public ISubscriptionManager SubscriptionManager {
        get 
        {
            return this.subscriptionManager;
        }

        set 
        {
            this.subscriptionManager = value;
        }
    }

    /// <summary>
    /// Gets the call context manager.
    /// </summary>
    /// <value>
    /// The call context manager.
    /// </value>
    public ICallContextManager CallContextManager 
    {
        get { return this.callContextManager; }
    }

    /// <summary>
    /// Gets the configuration transaction manager
    /// </summary>
    /// <value>
    /// The configuration transaction manager.
    /// </value>
    public IConfigActivityManager ConfigActivityManager
    {
        get { return this.configActivityManager; }
    }

    private Dictionary<Configuration.Interfaces.WorkspaceIdentifier.WorkspaceHandle, Tuple<Configuration.Interfaces.WorkspaceIdentifier.WorkspaceId, IWorkspace>> WorkspaceTupleDictionary
    {
        get { return this.workspaceTupleDictionary; }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="WorkspaceDirector" /> class.
    /// </summary>
    /// <param name="view">Context containing libraries.</param>
    /// <param name="callContextManager">The call context manager.</param>
    /// <param name="configActivityManager">The configuration transaction manager.</param>
    /// <param name="logger">The logger.</param>
    public WorkspaceDirector(IView view, ICallContextManager callContextManager, IConfigActivityManager configActivityManager, ILogger logger)
    {
        this.view = view;
        this.callContextManager = callContextManager;
        this.configActivityManager = configActivityManager;
        this.logger = logger;
        this.workspaceTupleDictionary = new Dictionary<Configuration.Interfaces.WorkspaceIdentifier.WorkspaceHandle, Tuple<Configuration.Interfaces.WorkspaceIdentifier.WorkspaceId, IWorkspace>>();
    }

    #region Workspace Management Functions
    /// <summary>
    /// Adds the workspaces.
    /// </summary>
    /// <param name="workspaceIdAndWorkspaceTuple">The workspace identifier and workspace tuple.</param>
    /// <returns>
    /// WorkspaceHandle of the workspace that was added.
    /// </returns>
    public Configuration.Interfaces.WorkspaceIdentifier.WorkspaceHandle AddWorkspaces(Tuple<Configuration.Interfaces.WorkspaceIdentifier.WorkspaceId, IWorkspace> workspaceIdAndWorkspaceTuple)
    {
        // The key is read from the workspace itself (Item2), not passed in separately, so the
        // handle and the workspace always agree.
        Configuration.Interfaces.WorkspaceIdentifier.WorkspaceHandle workspaceHandle = workspaceIdAndWorkspaceTuple.Item2.WorkspaceHandle;
        lock (this.WorkspaceTupleDictionary)
        {
            // Dictionary.Add throws ArgumentException if a workspace with the same handle is
            // already registered. Remove the old entry first when re-registering.
            this.WorkspaceTupleDictionary.Add(
                workspaceHandle,
                workspaceIdAndWorkspaceTuple);
        }

        return workspaceHandle;
    }

    /// <summary>
    /// Removes the workspace.
    /// </summary>
    /// <param name="workspaceHandle">The workspace handle.</param>
    public void RemoveWorkspace(Configuration.Interfaces.WorkspaceIdentifier.WorkspaceHandle workspaceHandle)
    {
        // GetWorkspace throws KeyNotFoundException for an unknown handle. Removing an unregistered
        // handle therefore throws before anything is disposed or removed.
        IWorkspace workspace = this.GetWorkspace(workspaceHandle);
        // Only ParameterCacheSource workspaces are disposed here. Other workspace types are just
        // unregistered, and their disposal is left to whoever holds them.
        if (workspace is ParameterCacheSource)
        {
            ((IDisposable)workspace).Dispose();
        }

        lock (this.WorkspaceTupleDictionary)
        {
            // Disposal happens before the entry is removed and outside the lock, so a concurrent
            // GetWorkspace can still return the workspace while it is being disposed.
            this.WorkspaceTupleDictionary.Remove(workspaceHandle);
        }
    }

    /// <summary>
    /// Retrieves the workspace.
    /// </summary>
    /// <param name="workspaceHandle">The workspace handle.</param>
    /// <returns>
    /// The workspace registered under the handle.
    /// </returns>
    /// <exception cref="KeyNotFoundException">If the specified workspace is not found.</exception>
    public IWorkspace GetWorkspace(Configuration.Interfaces.WorkspaceIdentifier.WorkspaceHandle workspaceHandle)
    {
        Tuple<Configuration.Interfaces.WorkspaceIdentifier.WorkspaceId, IWorkspace> workspace;

        lock (this.WorkspaceTupleDictionary)
        {
            // The lookup and the throw sit inside the lock, but the returned workspace is used
            // after the lock is released.
            if (!this.WorkspaceTupleDictionary.TryGetValue(workspaceHandle, out workspace))
            {
                throw new KeyNotFoundException(string.Format("WorkspaceHandle {0} not found", workspaceHandle));
            }
        }

        return workspace.Item2;
    }

    /// <summary>
    /// Retrieves the workspace handle.
    /// </summary>
    /// <param name="workspaceId">The workspace identifier.</param>
    /// <returns>A workspace handle</returns>
    public Configuration.Interfaces.WorkspaceIdentifier.WorkspaceHandle GetWorkspaceHandle(Configuration.Interfaces.WorkspaceIdentifier.WorkspaceId workspaceId)
    {
        Configuration.Interfaces.WorkspaceIdentifier.WorkspaceHandle retWorkspaceHandle = null;
        lock (this.WorkspaceTupleDictionary)
        {
            switch (workspaceId)
            {
                // Both the Device and Offline requests resolve to the first entry registered as
                // Upload or Download (the transfer workspace), not to an entry stored under Device or Offline. If several
                // such entries exist, the one returned depends on the dictionary's enumeration
                // order. If none exists, the method returns null.
                case var _ when workspaceId == Configuration.Interfaces.WorkspaceIdentifier.WorkspaceId.Device || workspaceId == Configuration.Interfaces.WorkspaceIdentifier.WorkspaceId.Device:
                    foreach (KeyValuePair<Configuration.Interfaces.WorkspaceIdentifier.WorkspaceHandle, Tuple<Configuration.Interfaces.WorkspaceIdentifier.WorkspaceId, IWorkspace>> workspaceIdAndHandle in this.WorkspaceTupleDictionary)
                    {
                        if (workspaceIdAndHandle.Value.Item1 == Configuration.Interfaces.WorkspaceIdentifier.WorkspaceId.Upload || workspaceIdAndHandle.Value.Item1 == Configuration.Interfaces.WorkspaceIdentifier.WorkspaceId.Download)
                        {
                            retWorkspaceHandle = workspaceIdAndHandle.Key;
                            break;
                        }
                    }

                    break;
                default:
                    foreach (KeyValuePair<Configuration.Interfaces.WorkspaceIdentifier.WorkspaceHandle, Tuple<Configuration.Interfaces.WorkspaceIdentifier.WorkspaceId, IWorkspace>> workspaceIdAndHandle in this.WorkspaceTupleDictionary)
                    {
                        // Any other id must match the stored WorkspaceId exactly. The first match
                        // wins, and null is returned when nothing matches.
                        if (workspaceIdAndHandle.Value.Item1 == workspaceId)
                        {
                            retWorkspaceHandle = workspaceIdAndHandle.Key;
                            break;
                        }
                    }

                    break;
            }
        }

        return retWorkspaceHandle;
    }
    #endregion

    #region Get/Set Values
    /// <summary>
    /// Begins retrieval of the unscaled value from the Device.
    /// </summary>
    /// <param name="getValueSpecifier">
    /// Specification of which value to retrieve the unscaled value for.
    /// </param>
    /// <param name="context">
    /// The client context to run the operation with.
    /// </param>
    /// <param name="callback">
    /// Callback to invoke when the value retrieval operation has completed.
    /// </param>
    /// <param name="state">
    /// State to provide when the callback is invoked (optional).
    /// </param>
    /// <returns>
    /// AsyncResult used to wait for completion of the result retrieval.
    /// </returns>
    public IAsyncResult BeginGetUnscaledValue(Configuration.Interfaces.Specifiers.GetValueSpecifier getValueSpecifier, CallHandleContext context, AsyncCallback callback, object state)
    {
        AsyncResult<Value> endInvokeReturnValues = new AsyncResult<Value>(callback, state);

        try
        {
            if (!(getValueSpecifier.DdItemReferenceIdentifier is IdedValueItemReferenceIdentifier))
            {
                // A wrong identifier type is reported through the returned result, not thrown. The
                // caller sees the InvalidOperationException when EndGetUnscaledValue calls
                // EndInvoke.
                endInvokeReturnValues.SetAsCompleted(null, new InvalidOperationException("attempting to retrieve unscaled value from a non value identifier"), true);
            }
            else
            {
                IdedValueItemReferenceIdentifier vri = (IdedValueItemReferenceIdentifier)getValueSpecifier.DdItemReferenceIdentifier;
                // The workspace is taken from the call context of the caller's call handle.
                // getValueSpecifier is only used for its reference identifier, and its workspace
                // handle is not consulted.
                IWorkspace workspace = this.CallContextManager.GetCallContext(context.CallHandle).Workspace;
                // The inner call gets this tuple as its state. The callback needs it to find both
                // the call handle, to resolve the same workspace again, and the outer result to
                // complete.
                var asyncState = new Tuple<CallHandleContext, IAsyncResult>(context, endInvokeReturnValues);
                workspace.BeginGetValueWithoutPendingQuality(vri, context, this.EndBeginGetUnScaledValue, asyncState);
            }
        }
        catch (Exception exception)
        {
            LogEntry logEntry = new LogEntry("Exception occurred in BeginGetUnscaledValue().", new List<string> { "General", "WorkspaceStorage" }, null, System.Diagnostics.TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", exception);

            if (this.logger.ShouldLog(logEntry))
            {
                this.logger.Log(logEntry);
            }

            // Any exception raised while starting the read is logged and then handed to the caller
            // through the result, so BeginGetUnscaledValue itself does not throw.
            endInvokeReturnValues.SetAsCompleted(null, exception, true);
        }

        return endInvokeReturnValues;
    }

    private void EndBeginGetUnScaledValue(IAsyncResult asyncResult)
    {
        // The state must be the tuple built in BeginGetUnscaledValue. Any other state object makes
        // these casts throw inside the callback.
        Tuple<CallHandleContext, IAsyncResult> asyncState = (Tuple<CallHandleContext, IAsyncResult>)asyncResult.AsyncState;
        AsyncResult<Value> invokeReturnValues = (AsyncResult<Value>)asyncState.Item2;
        CallHandleContext callHandleContext = asyncState.Item1;
        Value scaledValue = null;
        Exception exceptionEncountered = null;

        try
        {
            // The workspace is resolved again from the same call handle, so the call context must
            // still exist when the inner operation completes.
            scaledValue = this.CallContextManager.GetCallContext(callHandleContext.CallHandle).Workspace.EndGetValue(asyncResult);
        }
        catch (Exception exception)
        {
            exceptionEncountered = exception;
        }
        finally
        {
            // The completion call sits in the finally block, so the outer result is always
            // completed, with either the value or the caught exception. The false flag records
            // that completion happened on the callback path, not synchronously.
            invokeReturnValues.SetAsCompleted(scaledValue, exceptionEncountered, false);
        }
    }

    /// <summary>
    /// Ends the retrieval of the unscaled value from the device.
    /// </summary>
    /// <param name="asyncResult">The asynchronous result.</param>
    /// <returns>The result of the retrieval</returns>
    public Value EndGetUnscaledValue(IAsyncResult asyncResult)
    {
        // The loop body runs at most once. It returns the value, rethrows the stored exception
        // through EndInvoke, or falls through to null when the result is not an
        // AsyncResult<Value>.
        while (true)
        {
            AsyncResult<Value> result = asyncResult as AsyncResult<Value>;
            if (result != null)
            {
                return result.EndInvoke();
            }
            else
            {
                break;
            }
        }

        return null;
    }

    /// <summary>
    /// Sets the unscaled value.
    /// </summary>
    /// <param name="setValueSpecifier">The specifier which details the unscaled value to be set.</param>
    /// <param name="context">The context of the call</param>
    /// <returns>The result of the Set Value</returns>
    public Configuration.Interfaces.Results.SetValueResult SetUnscaledValue(Configuration.Interfaces.Specifiers.SetValueSpecifier setValueSpecifier, CallHandleContext context)
    {
        Velledex.CCS.Common.Status.Status setValueResult = null;
        if (setValueSpecifier == null)
        {
            throw new ArgumentNullException("setValueSpecifier");
        }

        // This is a direct cast, so a reference identifier of another type throws
        // InvalidCastException here. The null check below only catches a null identifier.
        IdedValueItemReferenceIdentifier valueIdentifier = (IdedValueItemReferenceIdentifier)setValueSpecifier.ReferenceIdentifier;
        if (valueIdentifier == null)
        {
            throw new ArgumentException("valueIdentifier in getValueSpecifier is not a IdedValueItemReferenceIdentifier");
        }

        // The as-cast turns a workspace that cannot be written into null. That case is handled by
        // the else branch and is not thrown. An unknown handle still throws KeyNotFoundException
        // from GetWorkspace.
        IWritableWorkspace workspace = GetWorkspace(setValueSpecifier.WorkspaceHandle) as IWritableWorkspace;
        // A default ConfigurationStatus is the result reported when the write completes without a
        // StatusException.
        setValueResult = new ConfigurationStatus();
        if (workspace != null)
        {
            try
            {
                // A workspace that also implements IWorkspaceCompletionNotifier is written through
                // ConfigurationWorkspace.SetScaledValue. Every other writable workspace goes
                // through the plain SetValue.
                IWorkspaceCompletionNotifier scaledWorkspace = workspace as IWorkspaceCompletionNotifier;
                if (scaledWorkspace == null)
                {
                    workspace.SetValue(valueIdentifier, context, setValueSpecifier.Value);
                }
                else
                {
                    ((ModifiableWorkspace)scaledWorkspace).SetScaledValue(valueIdentifier, context, setValueSpecifier.Value);
                }
            }
            catch (Velledex.CCS.Common.Status.StatusException createdStatusException)
            {
                LogEntry logEntry = new LogEntry("Status Exception Setting Unscaled Value", new List<string> { "General", "WorkspaceStorage" }, null, System.Diagnostics.TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", createdStatusException);
                logEntry.ExtendedProperties.Add("ReferenceIdentifier", setValueSpecifier.ReferenceIdentifier);
                logEntry.ExtendedProperties.Add("Value", setValueSpecifier.Value);
                this.logger.Log(logEntry);

                // A StatusException becomes the returned status, so the failure reaches the caller
                // as a result. Exceptions of any other type are not caught and propagate.
                setValueResult = createdStatusException.Status;
            }
        }
        else
        {
            LogEntry logEntry = new LogEntry(string.Format("SetValue not supported for Non-Modifiable workspace with Handle: {0}", setValueSpecifier.WorkspaceHandle), new List<string> { "General", "WorkspaceStorage" }, null, System.Diagnostics.TraceEventType.Error);
            logEntry.ExtendedProperties.Add("ReferenceIdentifier", setValueSpecifier.ReferenceIdentifier);
            logEntry.ExtendedProperties.Add("Value", setValueSpecifier.Value);
            this.logger.Log(logEntry);

            // Writing to a workspace that cannot be written yields
            // FAILED_TO_COMMIT_NON_MODIFIABLE_WORKSPACE_CHANGES. No exception is raised for this
            // case.
            setValueResult = new ConfigurationStatus(Velledex.CCS.Common.Status.StatusCodes.ConfigurationStatusCode.FAILED_TO_COMMIT_NON_MODIFIABLE_WORKSPACE_CHANGES);
        }

        return new Configuration.Interfaces.Results.SetValueResult(setValueResult);
    }
    #endregion

    #region Scan Device
    /// <summary>
    /// Begin a ScanDevice call.
    /// </summary>
    /// <param name="spec">The ScanDeviceSpecifier</param>
    /// <param name="context">The calling context.</param>
    /// <param name="callback">Callback method. This is executed once the call has completed.</param>
    /// <param name="state">Object to be returned in the callback to identify completion</param>
    /// <returns>Asynchronous call.</returns>
    public IAsyncResult BeginScanDevice(Configuration.Interfaces.Specifiers.ScanDeviceSpecifier spec, CallHandleContext context, AsyncCallback callback, object state)
    {
        // Create an AsyncResult to be returned with this call.
        var ar = new AsyncResult<Configuration.Interfaces.Results.ScanDeviceResult>(callback, state);

        // Scanning is not supported. Every call completes synchronously with a Failed status and
        // invokes the callback before returning.
        var endInvokeReturnValues = new Configuration.Interfaces.Results.ScanDeviceResult(new Velledex.CCS.Common.Status.Status(null, Velledex.CCS.Common.Status.StatusType.Failed));

        // Call to complete the status.
        ar.SetAsCompleted(endInvokeReturnValues, null, true);

        return ar;
    }

    /// <summary>
    /// End the ScanDevice call.
    /// </summary>
    /// <param name="asyncResult">The async result for this call.</param>
    /// <returns>A ScanDeviceResult</returns>
    public Configuration.Interfaces.Results.ScanDeviceResult EndScanDevice(IAsyncResult asyncResult)
    {
        // The loop runs at most once. The method returns null when asyncResult is not the
        // ScanDeviceResult type created by BeginScanDevice.
        while (true)
        {
            AsyncResult<Configuration.Interfaces.Results.ScanDeviceResult> result = asyncResult as AsyncResult<Configuration.Interfaces.Results.ScanDeviceResult>;
            if (result != null)
            {
                return result.EndInvoke();
            }
            else
            {
                break;
            } 
        }

        return null;
    }
    #endregion

    #region Comm Communication
    /// <summary>
    /// Sends a raw communication request asynchronously.
    /// </summary>
    /// <param name="request">The request object.</param>
    /// <param name="context">The call context.</param>
    /// <param name="callback">The async method to call on completion.</param>
    /// <param name="state">The objecte to pass to the callback.</param>
    /// <returns>The IASyncResult for the request.</returns>
    public IAsyncResult BeginSendRawRequest(RequestBase request, CallHandleContext context, AsyncCallback callback, object state)
    {
        var stub = new AsyncResult<SendRequestResult>(callback, state);
        // Raw requests are not sent anywhere. The result carries an empty-Guid SystemId and
        // EMPTY_RESULT, and it completes synchronously.
        var commRes = new SendRequestResult(new SystemId(Guid.Empty.ToString()), Velledex.CCS.Common.Status.StatusCodes.CommunicationManagerStatus.EMPTY_RESULT, null);

        stub.SetAsCompleted(commRes, null, true);
        return stub;
    }

    /// <summary>
    /// Ends the async send request call.
    /// </summary>
    /// <param name="ar">the IAsyncResult intiailly returned from the send request call.</param>
    /// <returns>The result of the send request call.</returns>
    public SendRequestResult EndSendRawRequest(IAsyncResult ar)
    {
        // The loop runs at most once. Any result that is not an AsyncResult<SendRequestResult>
        // yields null.
        while (true)
        {
            SendRequestResult returnValue;
            AsyncResult<SendRequestResult> result = ar as AsyncResult<SendRequestResult>;
            if (result != null)
            {
                returnValue = result.EndInvoke();
            }
            else
            {
                break;
            }

            return returnValue;
        }

        return null;
    }

    /// <summary>
    /// Begin the asychronous send request.
    /// </summary>
    /// <param name="requestPayload">The payload of the request we want to send.</param>
    /// <param name="context">The call context.</param>
    /// <param name="callback">The method that will be called upon completion.</param>
    /// <param name="state">The object to be returned on completion.</param>
    /// <returns>The IAsyncResult for this call.</returns>
    public IAsyncResult BeginSendRequest(SendRequestPayload requestPayload, CallHandleContext context, AsyncCallback callback, object state)
    {
        var stub = new AsyncResult<Configuration.Interfaces.Results.SendCommRequestResult>(callback, state);
        // As with raw requests, nothing is sent. The result is completed synchronously with the
        // EMPTY_RESULT status and no reply values.
        var commRes = new Configuration.Interfaces.Results.SendCommRequestResult(new SendRequestResult(new SystemId(Guid.Empty.ToString()), Velledex.CCS.Common.Status.StatusCodes.CommunicationManagerStatus.EMPTY_RESULT, null).Status, null);
        stub.SetAsCompleted(commRes, null, true);
        return stub;
    }

    /// <summary>
    /// Ends the asynchronous send request.
    /// </summary>
    /// <param name="ar">The IAsyncResult returned initially from BeginSendRequest.</param>
    /// <returns>The response from the send request call.</returns>
    public Configuration.Interfaces.Results.SendCommRequestResult EndSendRequest(IAsyncResult ar)
    {
        while (true)
        {
            // Only an AsyncResult<SendCommRequestResult> is ended through EndInvoke. For any other
            // IAsyncResult type this method returns null.
            AsyncResult<Configuration.Interfaces.Results.SendCommRequestResult> result = ar as AsyncResult<Configuration.Interfaces.Results.SendCommRequestResult>;
            if (result != null)
            {
                return result.EndInvoke();
            }
            else
            {
                break;
            }
        }

        return null;
    }
    #endregion

    #region Device Services Functions
    /// <summary>
    /// Commits the changes.
    /// </summary>
    /// <param name="context">The context.</param>
    /// <returns>A result indicating the outcome.</returns>
    public Configuration.Interfaces.Results.CommitChangesResult CommitChanges(CallHandleContext context)
    {
        // Commit is not supported. The result always has a Failed status and an empty per-variable
        // list.
        return new Configuration.Interfaces.Results.CommitChangesResult(new Velledex.CCS.Common.Status.Status(null, Velledex.CCS.Common.Status.StatusType.Failed), new List<Configuration.Interfaces.Results.CommitVariableResult>());
    }

    /// <summary>
    /// Discards the changes.
    /// </summary>
    /// <param name="context">The context.</param>
    /// <returns>A result indicating the outcome.</returns>
    public Configuration.Interfaces.Results.DiscardChangesResult DiscardChanges(CallHandleContext context)
    {
        // Discard is not supported and always reports Failed.
        return new Configuration.Interfaces.Results.DiscardChangesResult(new Velledex.CCS.Common.Status.Status(null, Velledex.CCS.Common.Status.StatusType.Failed));
    }

    /// <summary>
    /// Gets the actual list count.
    /// </summary>
    /// <param name="referenceIdentifier">The reference identifier.</param>
    /// <param name="context">The context.</param>
    /// <returns>The number of entries in the underlying list</returns>
    public uint GetActualListCount(DdItemReferenceIdentifier referenceIdentifier, CallHandleContext context)
    {
        // The Device request resolves to the first Camera or CameraSVN workspace, and that
        // workspace must implement IDeviceWorkspace or the cast throws. If no such workspace is
        // registered, the null handle is passed on to the dictionary lookup, which throws.
        return ((IDeviceWorkspace)this.GetWorkspace(this.GetWorkspaceHandle(Configuration.Interfaces.WorkspaceIdentifier.WorkspaceId.Device))).GetActualListCount(referenceIdentifier, context);
    }

    /// <summary>
    /// Gets the modified variable list.
    /// </summary>
    /// <param name="context">The context.</param>
    /// <returns>Gets a list of references to the modified variables</returns>
    public Configuration.Interfaces.Results.GetModifiedVarListResult GetModifiedVarList(CallHandleContext context)
    {
        // The modified-variable list is always empty and carries a Failed status.
        return new Configuration.Interfaces.Results.GetModifiedVarListResult(new List<Configuration.Interfaces.Items.Reference.Reference>(), new Velledex.CCS.Common.Status.Status(null, Velledex.CCS.Common.Status.StatusType.Failed));
    }

    /// <summary>
    /// Gets the scan progress of the currently executing scan device call.
    /// </summary>
    /// <param name="context">The context.</param>
    /// <returns>The scan progress</returns>
    public Configuration.Interfaces.Results.GetScanDeviceProgressResult GetScanDeviceProgress(CallHandleContext context)
    {
        // Progress is always reported as Failed with a ScanDeviceProgress of (0, 0, false).
        return new Configuration.Interfaces.Results.GetScanDeviceProgressResult(new Velledex.CCS.Common.Status.Status(null, Velledex.CCS.Common.Status.StatusType.Failed), new Velledex.CCS.Common.Data.ScanDeviceProgress.ScanDeviceProgress(0, 0, false));
    }

    /// <summary>
    /// Gets the given Attributes of a Variable.
    /// </summary>
    /// <param name="getValueAttributesSpecifier">GetValueAttributes Specifier. Contains Workspace Handle, Reference Identifier and Attributes to be retrieved</param>
    /// <param name="context">The context.</param>
    /// <returns>The Attributes of the Variable</returns>
    public Configuration.Interfaces.Results.GetValueAttributesResult GetValueAttributes(Configuration.Interfaces.Specifiers.GetValueAttributesSpecifier getValueAttributesSpecifier, CallHandleContext context)
    {
        // The loop body runs once. It either throws or returns.
        while (true)
        {
            if (getValueAttributesSpecifier == null)
            {
                // We got null for getValueAttributesSpecifier - cannot proceed
                throw new ArgumentNullException("getValueAttributesSpecifier");
            }

            // This is a direct cast, so an identifier of another type throws InvalidCastException.
            IdedValueItemReferenceIdentifier valueIdentifier = (IdedValueItemReferenceIdentifier)getValueAttributesSpecifier.DdItemReferenceIdentifier;

            IEnumerable<Configuration.Interfaces.Results.ValueAttributeResult> valueAttributesResult = this.GetWorkspace(getValueAttributesSpecifier.WorkspaceHandle).GetValueAttributes(valueIdentifier, getValueAttributesSpecifier.Attributes, context);
            // The status is always a default ConfigurationStatus. Failures from the workspace
            // surface only as exceptions or inside the individual attribute results.
            return new Configuration.Interfaces.Results.GetValueAttributesResult((Velledex.CCS.Common.Status.Status)(new ConfigurationStatus()), valueAttributesResult);
        }
    }

    /// <summary>
    /// Indicates that previously read parameters have become stale.
    /// </summary>
    /// <param name="context">The context.</param>
    public void InvalidateParameterCache(CallHandleContext context)
    {
        // The as-cast gives null when the Camera or CameraSVN workspace does not implement
        // IDeviceWorkspace. That case is then turned into the explicit exception below.
        var dataSource = (IDataSource)(this.GetWorkspace(this.GetWorkspaceHandle(Configuration.Interfaces.WorkspaceIdentifier.WorkspaceId.Device)) as IDeviceWorkspace);
        if (dataSource == null)
        {
            throw new NullReferenceException("Value 'null' was found where an instance of IDeviceWorkspace was required.");
        }

        dataSource.Invalidate(context);
    }

    /// <summary>
    /// Locks communication when in Download Mode.
    /// </summary>
    /// <param name="context">The context of the call</param>
    /// <returns>Returns a status indicating whether communication was locked</returns>
    public Velledex.CCS.Common.Status.Status LockCommunication(CallHandleContext context)
    {
        // No locking is performed. A default ConfigurationStatus is always returned.
        return new ConfigurationStatus();
    }

    /// <summary>
    /// Unlocks communication when in Download Mode.
    /// </summary>
    /// <param name="context">The context of the call</param>
    /// <returns>Returns a status indicating whether communication was unlocked</returns>
    public Velledex.CCS.Common.Status.Status UnlockCommunication(CallHandleContext context)
    {
        // No unlocking is performed. A default ConfigurationStatus is always returned.
        return new ConfigurationStatus();
    }
    #endregion

    #region IDisposable Members
    /// <summary>
    /// Cleanup any resources used.
    /// </summary>
    public void Dispose()
    {
        // Every registered workspace is disposed, and each one must implement IDisposable or the
        // cast throws. The dictionary is neither locked nor cleared here, so the entries remain
        // registered afterwards.
        foreach (KeyValuePair<Configuration.Interfaces.WorkspaceIdentifier.WorkspaceHandle, Tuple<Configuration.Interfaces.WorkspaceIdentifier.WorkspaceId, IWorkspace>> workspaceIdAndHandle in this.WorkspaceTupleDictionary)
        {
            ((IDisposable)workspaceIdAndHandle.Value.Item2).Dispose();
        }
    }
    #endregion

    /// <summary>
    /// Determines whether the specified CCC is current in the given context.
    /// </summary>
    /// <param name="context">The context.</param>
    /// <param name="cccRefId">The config change counter reference id.</param>
    /// <returns>
    ///   <c>true</c> if the the specified CCC is current; otherwise, <c>false</c>.
    /// </returns>
    public bool IsCccCurrent(CallHandleContext context, IdedValueItemReferenceIdentifier cccRefId)
    {
        // The director never treats a config change counter as current.
        return false;
    }

    /// <summary>
    /// Reads the CCC.
    /// </summary>
    /// <param name="context">The context.</param>
    /// <param name="cccRefId">The config change counter reference id.</param>
    /// <param name="paramValue">The parameter value.</param>
    /// <returns>
    /// true if CCC refId corresponds to WorkspaceDirector
    /// </returns>
    public bool ReadConfigChangeCounter(CallHandleContext context, IdedValueItemReferenceIdentifier cccRefId, out Velledex.CCS.Common.ExternalServices.Notification.Interfaces.ParameterValue paramValue)
    {
        // The out value is always null, and false signals that the counter is not handled here.
        paramValue = null;
        return false;
    }

    /// <summary>
    /// Gets the CCC reference ids.
    /// </summary>
    /// <param name="context">The context.</param>
    /// <param name="refIds">The reference ids.</param>
    /// <param name="cccRefIds">The CCC reference ids.</param>
    /// <returns>
    /// The CCC reference ids
    /// </returns>
    public bool GetConfigChangeCounterRefIds(CallHandleContext context, List<IdedValueItemReferenceIdentifier> refIds, out List<IdedValueItemReferenceIdentifier> cccRefIds)
    {
        // The out list is always null, not an empty list. Callers must check the false return
        // before using it.
        cccRefIds = null;
        return false;
    }
}
