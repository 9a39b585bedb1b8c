/*
 * Routes data-access calls to registered workspaces and converts values between raw and scaled
 * form along the way. Workspaces are kept in a table keyed by handle, and every lookup in it locks
 * on the table itself. Most per-call operations find their workspace through the call context
 * manager from the caller's call handle. Device operations instead look up the workspace
 * registered under the Device id. Each Begin/End pair wraps the workspace's asynchronous call in
 * an outer AsyncResult and passes it, with the call context, through the async state; a private
 * completion callback then ends the inner call, scales where needed and completes the outer
 * result.
 */
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;
using System;
using System.Collections.Generic;
using System.Diagnostics;

public class ScaledWorkspaceDirector : IScaledWorkspaceDirector, IWorkspaceDirector, IDisposable
{
    /// <summary>
    /// Assigned before the null checks below, but the constructor throws when it is null, so a
    /// constructed instance always has a logger.
    /// </summary>
    private readonly ILogger _logger;
    /// <summary>
    /// The constructor stores whatever it receives here, including null, and LockCommunication,
    /// UnlockCommunication and BeginScanDevice read View.SystemId.
    /// </summary>
    private IView _view;

    public IView View
    {
        get { return _view; }
        private set { _view = value; }
    }

    /// <summary>
    /// Null after construction. AddWorkspaces and RemoveWorkspace call it directly, so it has to be
    /// assigned before either of them is used.
    /// </summary>
    public ISubscriptionManager SubscriptionManager { get; set; }

    /// <summary>
    /// Converts between raw workspace data and scaled values: ToScaledValue on reads and send
    /// replies, ToUnscaledValue on scaled writes.
    /// </summary>
    private IScalingValueResolver ValueResolver { get; set; }

    /// <summary>
    /// Maps a call handle to an ICallContext whose Workspace is the target of most per-call
    /// operations and of every asynchronous completion except the device scan.
    /// </summary>
    public ICallContextManager CallContextManager { get; private set; }

    /// <summary>
    /// Used only by CommitChanges to check the commit activity in and out; the constructor accepts
    /// null for it.
    /// </summary>
    public IConfigActivityManager ConfigActivityManager { get; }

    /// <summary>
    /// Maps each registered workspace handle to the pair of its workspace id and the workspace. The
    /// dictionary object itself serves as the lock, and GetWorkspaceHandle scans it linearly to go
    /// from an id to a handle.
    /// </summary>
    private Dictionary<WorkspaceIdentifier.WorkspaceHandle, Tuple<WorkspaceIdentifier.WorkspaceId, IWorkspace>> ActiveWorkspaces { get; set; }

    public ScaledWorkspaceDirector(
        IView view,
        IScalingValueResolver scalingValueResolver,
        ICallContextManager callContextManager,
        IConfigActivityManager configActivityManager,
        ILogger logger)
    {
        _logger = logger;

        // Only these three arguments are checked; a null view or configActivityManager is accepted
        // and fails only when a method that uses it runs.
        if (callContextManager == null)
        {
            throw new ArgumentNullException("callContextManager");                
        }

        if (scalingValueResolver == null)
        {
            throw new ArgumentNullException("scalingValueResolver");
        }

        if (logger == null)
        {
            throw new ArgumentNullException("logger");
        }

        View = view;
        ValueResolver = scalingValueResolver;
        CallContextManager = callContextManager;
        // Stays null until a caller sets it through the public setter.
        SubscriptionManager = null;

        ConfigActivityManager = configActivityManager;

        this.ActiveWorkspaces = new Dictionary<WorkspaceIdentifier.WorkspaceHandle, Tuple<WorkspaceIdentifier.WorkspaceId, IWorkspace>>();
    }

    public WorkspaceIdentifier.WorkspaceHandle AddWorkspaces( Tuple<WorkspaceIdentifier.WorkspaceId, IWorkspace> workspaceIdAndWorkspaceTuple )
    {
        // The key is the handle the workspace reports about itself, so the handle returned is
        // always the one stored in the table.
        var handle = workspaceIdAndWorkspaceTuple.Item2.WorkspaceHandle;

        lock( this.ActiveWorkspaces )
        {
            // Dictionary.Add throws ArgumentException for a handle already present, in which case
            // the subscription manager below is not called.
            this.ActiveWorkspaces.Add( handle, workspaceIdAndWorkspaceTuple );
        }            

        // Called outside the lock, after the workspace is already visible to lookups.
        this.SubscriptionManager.AddWorkspace( workspaceIdAndWorkspaceTuple.Item2.WorkspaceHandle );

        return handle;
    }

    public void RemoveWorkspace( WorkspaceIdentifier.WorkspaceHandle workspaceHandle )
    {
        // Unsubscribes before the table is checked, so an unknown handle still reaches the
        // subscription manager before GetWorkspace throws KeyNotFoundException.
        this.SubscriptionManager.RemoveWorkspace( workspaceHandle );
        lock( this.ActiveWorkspaces )
        {
            // GetWorkspace takes the same lock again; Monitor locks are reentrant, so this does
            // not block.
            var workspace = this.GetWorkspace( workspaceHandle );

            this.ActiveWorkspaces.Remove( workspaceHandle );
            // Disposed while the lock is still held and after its entry is gone, so no concurrent
            // lookup can return it.
            workspace.Dispose();
        }
    }

    public WorkspaceIdentifier.WorkspaceHandle GetWorkspaceHandle( WorkspaceIdentifier.WorkspaceId workspaceId )
    {
        // Stays null when no entry carries the requested id. Callers that pass it straight to
        // GetWorkspace then hand a null key to Dictionary.TryGetValue, which throws
        // ArgumentNullException.
        WorkspaceIdentifier.WorkspaceHandle handle = null;

        lock( this.ActiveWorkspaces )
        {
            // Returns the first matching handle in dictionary enumeration order; when two
            // workspaces share an id, this code does not fix which one is found.
            foreach( var value in this.ActiveWorkspaces )
            {
                if( value.Value.Item1 == workspaceId )
                {
                    handle = value.Key;
                    break;
                }
            }
        }

        return handle;
    }

    public IWorkspace GetWorkspace( WorkspaceIdentifier.WorkspaceHandle workspaceHandle )
    {
        lock( this.ActiveWorkspaces )
        {
            Tuple<WorkspaceIdentifier.WorkspaceId, IWorkspace> workspaceTuple;
            // An unknown handle throws KeyNotFoundException instead of returning null, so every
            // caller gets either a workspace or an exception.
            if( !this.ActiveWorkspaces.TryGetValue( workspaceHandle, out workspaceTuple ) )
            {
                throw new KeyNotFoundException( string.Format( "WorkspaceHandle {0} not found", workspaceHandle ) );
            }

            return workspaceTuple.Item2;
        }
    }

    /// <summary>
    /// Completion callback for BeginSendRequest. Here ar is the workspace's own async result, and
    /// its state is the tuple built in BeginSendRequest.
    /// </summary>
    private void SendRequestCompleted( IAsyncResult ar)
    {
        Tuple<CallHandleContext, IAsyncResult> tupleParams = (Tuple<CallHandleContext, IAsyncResult>)ar.AsyncState;
        CallHandleContext context = tupleParams.Item1;

        AsyncResult<SendCommRequestResult> asyncResult = (AsyncResult<SendCommRequestResult>)tupleParams.Item2;

        try
        {
            // The call context is looked up again by handle because only the CallHandleContext
            // travels through the async state.
            ICallContext callContext = this.CallContextManager.GetCallContext( context.CallHandle );

            SendCommRequestResult result = callContext.Workspace.EndSendRequest( ar );

            // Without reply values, the workspace result is passed on unchanged.
            if( result.ReplyParameterValues != null )
            {
                var commRequestReults = new List<CommRequestResult>();

                foreach( var commRequestResult in result.ReplyParameterValues )
                {
                    var value = commRequestResult.Value;
                    // Entries whose Data is null keep their original Value; the others get a new
                    // Value that holds both the raw value and its scaled form. For example, a
                    // reply with three entries, one of them with null Data, yields three results,
                    // two of which carry scaled values.
                    if( commRequestResult.Value.Data != null )
                    {
                        // The scaling specifier is built from the reply's reference identifier and
                        // the call context's workspace handle and context, not from the request
                        // payload.
                        var scalingSpec = new GetValueSpecifier( commRequestResult.ReferenceIdentifier, callContext.Workspace.WorkspaceHandle, callContext.Context.Context );
                        var scaledValue = ValueResolver.ToScaledValue( scalingSpec, callContext.Context, commRequestResult.Value.Data );
                        value = new Value( commRequestResult.Value, scaledValue );
                    }
                    commRequestReults.Add( new CommRequestResult( commRequestResult.ReferenceIdentifier, value ) );
                }

                // The new list replaces the reply values, and the workspace's status is kept.
                result = new SendCommRequestResult( result.Status, commRequestReults );
            }

            asyncResult.SetAsCompleted( result, null, false );

        }
        catch( Exception exception )
        {
            // Any failure from the context lookup, EndSendRequest or scaling is stored in the
            // outer result rather than thrown on the callback thread.
            asyncResult.SetAsCompleted( null, exception, false );
        }
    }
    
    /// <summary>
    /// Neither context nor state is checked; a null context throws when CallHandle is read, before
    /// anything is sent.
    /// </summary>
    public IAsyncResult BeginSendRequest( SendRequestPayload requestPayload, CallHandleContext context, AsyncCallback callback, object state )
    {
        if( requestPayload == null )
        {
            throw new ArgumentNullException( "requestPayload" );
        }
        if( callback == null )
        {
            throw new ArgumentNullException( "callback" );
        }

        ICallContext callContext = this.CallContextManager.GetCallContext( context.CallHandle );

        // The caller holds this outer result, which is tied to its callback and state. The
        // workspace instead gets SendRequestCompleted plus the tuple, so the callback can find
        // both the call context and this outer result.
        var asyncResult = new AsyncResult<SendCommRequestResult>( callback, state );
        var tupleParams = new Tuple<CallHandleContext, IAsyncResult>( context, asyncResult );

        callContext.Workspace.BeginSendRequest( requestPayload, context, SendRequestCompleted, tupleParams );

        return asyncResult;
    }

    public SendCommRequestResult EndSendRequest( IAsyncResult ar )
    {
        // A result not created by BeginSendRequest fails the cast and yields null instead of
        // throwing.
        AsyncResult<SendCommRequestResult> asyncResult = ar as AsyncResult<SendCommRequestResult>;
        if( asyncResult != null )
        {
            return asyncResult.EndInvoke();
        }
        return null;
    }

    /// <summary>
    /// Same structure as BeginSendRequest, but its completion passes the workspace result through
    /// without any scaling.
    /// </summary>
    public IAsyncResult BeginSendRawRequest( RequestBase request, CallHandleContext context, AsyncCallback callback, object state )
    {
        if( request == null )
        {
            throw new ArgumentNullException( "request" );
        }
        if( callback == null )
        {
            throw new ArgumentNullException( "callback" );
        }

        // The workspace comes from the caller's call context, not from the handle table.
        IWorkspace workspace = this.CallContextManager.GetCallContext( context.CallHandle ).Workspace;

        var asyncResult = new AsyncResult<SendRequestResult>( callback, state );
        var tupleParams = new Tuple<CallHandleContext, IAsyncResult>( context, asyncResult );

        workspace.BeginSendRawRequest( request, context, this.SendRawRequestCompleted, tupleParams );

        return asyncResult;
    }

    public SendRequestResult EndSendRawRequest( IAsyncResult ar )
    {
        AsyncResult<SendRequestResult> asyncResult = ar as AsyncResult<SendRequestResult>;
        if( asyncResult != null )
        {
            return asyncResult.EndInvoke();
        }
        return null;
    }

    /// <summary>
    /// Ends the inner raw request and copies either its result or its exception to the outer
    /// result.
    /// </summary>
    private void SendRawRequestCompleted( IAsyncResult ar )
    {
        Tuple<CallHandleContext, IAsyncResult> tupleParams = (Tuple<CallHandleContext, IAsyncResult>)ar.AsyncState;
        CallHandleContext context = tupleParams.Item1;

        AsyncResult<SendRequestResult> asyncResult = (AsyncResult<SendRequestResult>)tupleParams.Item2;

        try
        {
            ICallContext callContext = this.CallContextManager.GetCallContext( context.CallHandle );

            SendRequestResult result = callContext.Workspace.EndSendRawRequest( ar );

            asyncResult.SetAsCompleted( result, null, false );

        }
        catch( Exception exception )
        {
            asyncResult.SetAsCompleted( null, exception, false );
        }
    }

    /// <summary>
    /// Reads through the call context's workspace and scales the result in GetValueCompleted. The
    /// whole specifier is carried in the state because scaling needs it, not just its identifier.
    /// </summary>
    public IAsyncResult BeginGetScaledValue( GetValueSpecifier getValueSpecifier, CallHandleContext context, AsyncCallback callback, object state )
    {
        if( getValueSpecifier == null )
        {
            throw new ArgumentNullException( "getValueSpecifier" );
        }
        if( callback == null )
        {
            throw new ArgumentNullException( "callback" );
        }

        IWorkspace workspace = this.CallContextManager.GetCallContext( context.CallHandle ).Workspace;
        // Only value items can be read and scaled here; any other identifier type is rejected
        // before the workspace is asked, so no read is started.
        IdedValueItemReferenceIdentifier ddItemReferenceIdentifier = getValueSpecifier.DdItemReferenceIdentifier as IdedValueItemReferenceIdentifier;

        if( ddItemReferenceIdentifier == null )
        {
            throw new ArgumentException( "referenceIdentifier in getValueSpecifier is not a IdedValueItemReferenceIdentifier" );
        }

        var asyncResult = new AsyncResult<Value>( callback, state );
        // A three-element tuple, unlike the two-element tuples of the send paths, so
        // GetValueCompleted casts the state to this shape.
        var tupleParams = new Tuple<GetValueSpecifier, CallHandleContext, IAsyncResult>( getValueSpecifier, context, asyncResult );

        workspace.BeginGetValue( ddItemReferenceIdentifier, context, this.GetValueCompleted, tupleParams );

        return asyncResult;
    }
    
    private void GetValueCompleted( IAsyncResult ar )
    {
        var tupleParams = (Tuple<GetValueSpecifier, CallHandleContext, IAsyncResult>)ar.AsyncState;
        var asyncResult = (AsyncResult<Value>)tupleParams.Item3;
        var getValueSpecifier = tupleParams.Item1;
        var callHandleContext = tupleParams.Item2;

        if( getValueSpecifier == null )
        {
            // check the get value specifier captured earlier is not NULL
            var exception = new StatusException( new ConfigurationStatus( StatusCodes.ConfigurationStatusCode.InvalidArgument ) );
            // Reported as an InvalidArgument status inside the outer result rather than thrown.
            asyncResult.SetAsCompleted( null, exception, false );
            return;
        } 

        try
        {
            var callContext = this.CallContextManager.GetCallContext( callHandleContext.CallHandle );
            var unscaledValue = callContext.Workspace.EndGetValue( ar );

            if( unscaledValue == null )
            {
                // check the unscaled value retrieved is not NULL
                var exception = new StatusException( new ConfigurationStatus( StatusCodes.ConfigurationStatusCode.FatalException ) );
                // A missing value is reported as FatalException status, distinct from the
                // InvalidArgument used for a missing specifier.
                asyncResult.SetAsCompleted( null, exception, false );
                return;
            }

            object scaledValue;
            // Null Data leaves nothing to scale, but a Value is still built with a null scaled
            // part, so a successful read always delivers a Value.
            if( unscaledValue.Data != null )
            {
                // tupleParams.Item2 is the same CallHandleContext held in callHandleContext.
                scaledValue = ValueResolver.ToScaledValue( getValueSpecifier, tupleParams.Item2, unscaledValue.Data );
            }
            else
            {
                scaledValue = null;
            }
            
            Value value = new Value( unscaledValue, scaledValue );
            // Only this success path forwards the inner call's CompletedSynchronously flag; the
            // failure paths pass false.
            asyncResult.SetAsCompleted( value, null, ar.CompletedSynchronously);
        }
        catch (Exception exception)
        {
            asyncResult.SetAsCompleted(null, exception, false);
        }
    }

    public Value EndGetScaledValue( IAsyncResult asyncResult )
    {
        // A foreign IAsyncResult gives null rather than an exception, as in the other End methods
        // of the send paths.
        var asyncResultGetValue = asyncResult as AsyncResult<Value>;

        if (asyncResultGetValue != null)
        {
            return asyncResultGetValue.EndInvoke();
        }

        return null;
    }
    
    /// <summary>
    /// Unlike the scaled read, nothing is validated up front. Any exception after the outer result
    /// is created, such as from a null specifier or an unknown call handle, is caught, logged and
    /// stored in the returned result instead of being thrown.
    /// </summary>
    public IAsyncResult BeginGetUnscaledValue( GetValueSpecifier getValueSpecifier, CallHandleContext context, AsyncCallback callback, object state )
    {
        AsyncResult<Value> asyncResult = new AsyncResult<Value>( callback, state );
        try
        {
            IWorkspace workspace = this.CallContextManager.GetCallContext( context.CallHandle ).Workspace;
            
            // Value items are read without pending quality, arrays and lists take a separate
            // workspace call, and every other item type is refused.
            if( getValueSpecifier.DdItemReferenceIdentifier is IdedValueItemReferenceIdentifier )
            {
                IdedValueItemReferenceIdentifier idedValueItemReferenceIdentifier =
                    (IdedValueItemReferenceIdentifier)getValueSpecifier.DdItemReferenceIdentifier;
                Tuple<CallHandleContext, IAsyncResult> tupleParams = new Tuple<CallHandleContext, IAsyncResult>( context, asyncResult );

                workspace.BeginGetValueWithoutPendingQuality(
                    idedValueItemReferenceIdentifier,
                    context, this.GetUnscaledValueCompleted,
                    tupleParams );
            }
            else if( getValueSpecifier.DdItemReferenceIdentifier.ResolvedItemType == ItemTypeEnum.Array ||
                     getValueSpecifier.DdItemReferenceIdentifier.ResolvedItemType == ItemTypeEnum.List )
            {
                // Array and list identifiers are cast to IdedNonValueItemReferenceIdentifier; an
                // identifier of another class throws InvalidCastException here, which the catch
                // below turns into a failed result.
                Tuple<CallHandleContext, IAsyncResult> tupleParams = new Tuple<CallHandleContext, IAsyncResult>( context, asyncResult );

                IdedNonValueItemReferenceIdentifier valueItemReferenceIdentifier =
                    (IdedNonValueItemReferenceIdentifier)getValueSpecifier.DdItemReferenceIdentifier;

                workspace.BeginGetArrayOrListValue(
                    valueItemReferenceIdentifier,
                    context, this.GetUnscaledValueCompleted,
                    tupleParams );
            }
            else
            {
                // Completed at once with the flag set to true, because no workspace call was
                // started.
                asyncResult.SetAsCompleted(
                    null,
                    new InvalidOperationException(
                        "attempting to retrieve unscaled value from a non value identifier" ), true );
            }
        }
        catch( Exception exception )
        {
            // Logged under the General and WorkspaceStorage categories with the exception
            // attached, and only when the logger accepts the entry.
            LogEntry logEntry = new LogEntry( "Exception occurred in BeginGetUnscaledValue().", new List<string>() { "General", "WorkspaceStorage" }, null, TraceEventType.Error );
            logEntry.ExtendedProperties.Add( "Exception", exception );
            if( this._logger.ShouldLog( logEntry ) )
            {
                this._logger.Log( logEntry );
            }
            // The same outer result is returned whether the read was started or has already
            // failed, so callers always finish with EndGetUnscaledValue.
            asyncResult.SetAsCompleted( null, exception, true );
        }
        return asyncResult;
    }

    /// <summary>
    /// Shared completion for both read branches; both are ended through the workspace's
    /// EndGetValue, the array/list branch included.
    /// </summary>
    private void GetUnscaledValueCompleted( IAsyncResult ar )
    {
        var tupleParams = (Tuple<CallHandleContext, IAsyncResult>)ar.AsyncState;
        var asyncResult = (AsyncResult<Value>)tupleParams.Item2;
        var callHandleContext = tupleParams.Item1;

        Value unscaledValue = null;
        Exception exception = null;

        try
        {
            var callContext = this.CallContextManager.GetCallContext( callHandleContext.CallHandle );
            unscaledValue = callContext.Workspace.EndGetValue( ar );
        }
        catch (Exception ex)
        {
            exception = ex;
        }
        finally
        {
            // The finally block completes the outer result exactly once, with either the value or
            // the exception set and the other left null.
            asyncResult.SetAsCompleted(unscaledValue, exception, false);
        }
    }

    public Value EndGetUnscaledValue( IAsyncResult asyncResult )
    {
        // A direct cast, so a result from another Begin method throws InvalidCastException, unlike
        // EndGetScaledValue, which returns null.
        return ((AsyncResult<Value>)asyncResult).EndInvoke();
    }
    

    /// <summary>
    /// Converts the given engineering value back to raw form before writing; only a
    /// ICommitWorkspace accepts the write, any other workspace yields NotSupported.
    /// </summary>
    public SetValueResult SetScaledValue( SetValueSpecifier setValueSpecifier, CallHandleContext context )
    {
        if( setValueSpecifier == null )
        {
            throw new ArgumentNullException( "setValueSpecifier" );
        }

        // A direct cast, so an identifier of another type throws InvalidCastException before any
        // conversion.
        IdedValueItemReferenceIdentifier ddItemReferenceIdentifier = (IdedValueItemReferenceIdentifier)setValueSpecifier.ReferenceIdentifier;

        GetValueSpecifier valueSpecifer = new GetValueSpecifier( setValueSpecifier.ReferenceIdentifier, setValueSpecifier.WorkspaceHandle, context.Context );
        // The caller's value goes through ToUnscaledValue before the workspace is checked, so a
        // conversion failure throws even when the workspace would refuse the write;
        // inputScaledValue holds the converted value.
        object inputScaledValue = ValueResolver.ToUnscaledValue( valueSpecifer, context, setValueSpecifier.Value );

        // The default status is what a successful write reports; it is replaced only by a caught
        // StatusException's status or by NotSupported.
        Status callResult = new ConfigurationStatus();

        // The target comes from the handle in the specifier, which may differ from the call
        // context's workspace; an unknown handle throws KeyNotFoundException.
        ICommitWorkspace workspace = this.GetWorkspace( setValueSpecifier.WorkspaceHandle ) as ICommitWorkspace;

        if( workspace != null )
        {
            try
            {
                workspace.SetValue( ddItemReferenceIdentifier, context, inputScaledValue );
            }
            catch( StatusException exception )
            {
                // Only StatusException becomes a returned status; any other exception from
                // SetValue propagates to the caller.
                LogEntry logEntry = new LogEntry( "Status Exception Setting Scaled Value", new List<string>() { "General", "WorkspaceStorage" }, null, TraceEventType.Error );
                logEntry.ExtendedProperties.Add( "Exception", exception );
                logEntry.ExtendedProperties.Add( "ReferenceIdentifier", setValueSpecifier.ReferenceIdentifier );
                logEntry.ExtendedProperties.Add( "Value", setValueSpecifier.Value );
                _logger.Log( logEntry );
                callResult = exception.Status;
            }
        }
        else
        {
            // A registered workspace that does not implement ICommitWorkspace is logged and
            // answered with NotSupported, without throwing.
            LogEntry logEntry = new LogEntry( string.Format( "SetValue not supported for Non-Modifiable workspace with Handle: {0}", setValueSpecifier.WorkspaceHandle ), new List<string>() { "General", "WorkspaceStorage" }, null, TraceEventType.Error );
            logEntry.ExtendedProperties.Add( "ReferenceIdentifier", setValueSpecifier.ReferenceIdentifier );
            logEntry.ExtendedProperties.Add( "Value", setValueSpecifier.Value );
            _logger.Log( logEntry );
            callResult = new ConfigurationStatus( StatusCodes.ConfigurationStatusCode.NotSupported );
        }

        return new SetValueResult( callResult );
    }

    public SetValueResult SetUnscaledValue( SetValueSpecifier setValueSpecifier, CallHandleContext context )
    {
        if( setValueSpecifier == null )
        {
            throw new ArgumentNullException( "setValueSpecifier" );
        }

        // A direct cast, so the null check below fires only when ReferenceIdentifier is null; an
        // identifier of another type throws InvalidCastException here.
        IdedValueItemReferenceIdentifier ddItemReferenceIdentifier = (IdedValueItemReferenceIdentifier)setValueSpecifier.ReferenceIdentifier;

        if( ddItemReferenceIdentifier == null )
        {
            throw new ArgumentException( "valueIdentifier in getValueSpecifier is not a IdedValueItemReferenceIdentifier" );
        }

        // Any IWritableWorkspace qualifies, a wider set than the ICommitWorkspace that
        // SetScaledValue needs, and the value is written as given, without conversion.
        IWritableWorkspace workspace = this.GetWorkspace( setValueSpecifier.WorkspaceHandle ) as IWritableWorkspace;
        Status callResult = new ConfigurationStatus( );

        if( workspace != null )
        {
            try
            {
                // A workspace that also implements IWorkspaceCompletionNotifier must implement
                // ICommitWorkspace as well, or the cast below throws InvalidCastException, which
                // the StatusException handler does not catch.
                IWorkspaceCompletionNotifier scaledWorkspace = workspace as IWorkspaceCompletionNotifier;

                // A scaled workspace is written through its ICommitWorkspace implementation
                // rather than through the interface.
                if( scaledWorkspace != null )
                {
                    ( (ICommitWorkspace)scaledWorkspace ).SetValue( ddItemReferenceIdentifier, context, setValueSpecifier.Value );
                }
                else
                {
                    workspace.SetValue( ddItemReferenceIdentifier, context, setValueSpecifier.Value );
                }
            }
            catch( StatusException exception )
            {
                LogEntry logEntry = new LogEntry( "Status Exception Setting Unscaled Value", new List<string>() { "General", "WorkspaceStorage" }, null, TraceEventType.Error );
                logEntry.ExtendedProperties.Add( "Exception", exception );
                logEntry.ExtendedProperties.Add( "ReferenceIdentifier", setValueSpecifier.ReferenceIdentifier );
                logEntry.ExtendedProperties.Add( "Value", setValueSpecifier.Value );
                _logger.Log( logEntry );
                callResult = exception.Status;
            }
        }
        else
        {
            LogEntry logEntry = new LogEntry( string.Format( "SetValue not supported for Non-Modifiable workspace with Handle: {0}", setValueSpecifier.WorkspaceHandle ), new List<string>() { "General", "WorkspaceStorage" }, null, TraceEventType.Error );
            logEntry.ExtendedProperties.Add( "ReferenceIdentifier", setValueSpecifier.ReferenceIdentifier );
            logEntry.ExtendedProperties.Add( "Value", setValueSpecifier.Value );
            _logger.Log( logEntry );
            callResult = new ConfigurationStatus( StatusCodes.ConfigurationStatusCode.NotSupported );
        }
        
        return new SetValueResult( callResult );
    }

    public CommitChangesResult CommitChanges(CallHandleContext context)
    {
        // Checking in CommitChangesActivity is the gate: only after a successful check-in is the
        // commit run, and only then does the finally block check the activity out, even if the
        // commit throws.
        var configActivityCheckInResult = this.ConfigActivityManager.CheckInActivity(ConfigActivity.CommitChangesActivity);

        if (configActivityCheckInResult.IsSuccessful)
        {
            try
            {
                // The call context's workspace must implement ICommitWorkspace or the cast throws;
                // false is passed as the first CommitChanges argument.
                var result = ((ICommitWorkspace)this.CallContextManager.GetCallContext(context.CallHandle).Workspace)
                            .CommitChanges(false, context);

                return result;
            }
            finally
            {
                this.ConfigActivityManager.CheckOutActivity(ConfigActivity.CommitChangesActivity);
            }
        }

        // A refused check-in returns its own result as the status, with an empty variable list,
        // without touching the workspace.
        return new CommitChangesResult(configActivityCheckInResult, new List<CommitVariableResult>());
    }
    
    public DiscardChangesResult DiscardChanges(CallHandleContext context)
    {
        ((ICommitWorkspace)this.CallContextManager.GetCallContext(context.CallHandle).Workspace).DiscardChanges(context);

        // The default status is reported whenever DiscardChanges returns; failures surface as
        // exceptions from the workspace call, not as a status.
        return new DiscardChangesResult( new ConfigurationStatus() );
    }

    public GetValueAttributesResult GetValueAttributes( GetValueAttributesSpecifier getValueAttributesSpecifier, CallHandleContext context )
    {
        if( getValueAttributesSpecifier == null )
        {
            throw new ArgumentNullException( "getValueAttributesSpecifier" );
        }

        // The workspace is chosen by the handle in the specifier rather than by the call context,
        // and the identifier must be an IdedValueItemReferenceIdentifier or the cast throws.
        IdedValueItemReferenceIdentifier ddItemReferenceIdentifier = (IdedValueItemReferenceIdentifier)getValueAttributesSpecifier.DdItemReferenceIdentifier;
        IWorkspace workspace = GetWorkspace( getValueAttributesSpecifier.WorkspaceHandle );

        IEnumerable<ValueAttributeResult> valueAttributes = workspace.GetValueAttributes( ddItemReferenceIdentifier, getValueAttributesSpecifier.Attributes, context );

        // The status is always the default one; the attributes come straight from the workspace.
        return new GetValueAttributesResult(
            new ConfigurationStatus(), valueAttributes );
    }

    public uint GetActualListCount( DdItemReferenceIdentifier referenceIdentifier, CallHandleContext context )
    {
        // Resolves the Device workspace by id on every call. If none is registered, the null
        // handle fails in GetWorkspace; a Device workspace that is not an IDeviceWorkspace fails
        // the cast.
        var workspace = (IDeviceWorkspace)GetWorkspace( GetWorkspaceHandle( WorkspaceIdentifier.WorkspaceId.Device ) );
        return workspace.GetActualListCount( referenceIdentifier, context );
    }

    public Status LockCommunication(CallHandleContext context)
    {
        // Locks communication on the Device workspace's data source, identified by the View's
        // SystemId; the call context's workspace is not consulted.
        var handle = this.GetWorkspaceHandle( WorkspaceIdentifier.WorkspaceId.Device );
        var dataSource = this.GetWorkspace( handle ).DataSource;

        return dataSource.LockCommunication(
            this.View.SystemId, context );
    }

    public Status UnlockCommunication(CallHandleContext context)
    {
        // Uses the same Device workspace data source and View.SystemId as LockCommunication.
        var handle = this.GetWorkspaceHandle( WorkspaceIdentifier.WorkspaceId.Device );
        var dataSource = this.GetWorkspace( handle ).DataSource;

        return dataSource.UnlockCommunication(
            View.SystemId, context );
    }

    public GetModifiedVarListResult GetModifiedVarList( CallHandleContext context )
    {
        // Reads modified variables from the call context's workspace, which must implement
        // ICommitWorkspace.
        return ( (ICommitWorkspace)this.CallContextManager.GetCallContext( context.CallHandle ).Workspace ).GetModifiedVariables( context );
    }

    public GetScanDeviceProgressResult GetScanDeviceProgress(CallHandleContext context)
    {
        // Unlike the other device operations, this one uses the call context's workspace, which
        // must be an IDeviceWorkspace.
        var workspace = (IDeviceWorkspace)this.CallContextManager.GetCallContext( context.CallHandle ).Workspace;
        return workspace.GetScanDeviceProgress();
    }

    public void InvalidateParameterCache(CallHandleContext context)
    {
        // The Device workspace is resolved by id, as in GetActualListCount.
        var ws = this.GetWorkspace( GetWorkspaceHandle( WorkspaceIdentifier.WorkspaceId.Device ) );
        var ds = ws as IDeviceWorkspace;

        // A non-device workspace is reported with an explicit NullReferenceException carrying a
        // message, instead of the InvalidCastException a direct cast would give.
        if( ds == null )
        {
            throw new NullReferenceException(
                "Value 'null' was found where an instance of IDeviceWorkspace was required." );
        }

        ds.Invalidate( context );
    }

    /// <summary>
    /// Completion callback for BeginScanDevice; the outer result travels directly as the async
    /// state, with no call context.
    /// </summary>
    private void ScanDeviceCompleted( IAsyncResult ar )
    {
        AsyncResult<ScanDeviceResult> asyncResult = (AsyncResult<ScanDeviceResult>)ar.AsyncState;

        Exception exception = null;
        ScanDeviceResult result = null;

        try
        {
            // The scan is ended on the workspace registered under the Device id, whereas
            // BeginScanDevice started it on the call context's workspace.
            var workspace = (IDeviceWorkspace)this.GetWorkspace( GetWorkspaceHandle( WorkspaceIdentifier.WorkspaceId.Device) );

            result = workspace.EndScanDevice( ar );
        }
        catch( Exception ex )
        {
            exception = ex;
        }
        finally
        {
            // Completed in finally, so the outer result is signalled whether the lookup, the cast
            // or EndScanDevice fails.
            asyncResult.SetAsCompleted( result, exception, false );
        }
    }

    public IAsyncResult BeginScanDevice(ScanDeviceSpecifier spec, CallHandleContext context, AsyncCallback callback, object state)
    {
        var asyncResult = new AsyncResult<ScanDeviceResult>( callback, state );
        var workspace = (IDeviceWorkspace)this.CallContextManager.GetCallContext( context.CallHandle ).Workspace;

        // The View's SystemId is passed along with the caller's specifier and context.
        workspace.BeginScanDevice( spec, context, this.View.SystemId, this.ScanDeviceCompleted, asyncResult );

        return asyncResult;
    }

    public ScanDeviceResult EndScanDevice(IAsyncResult asyncResult)
    {
        // A direct cast, as in EndGetUnscaledValue, so a foreign result throws
        // InvalidCastException.
        return ((AsyncResult<ScanDeviceResult>)asyncResult).EndInvoke();
    }

    public bool IsCccCurrent( CallHandleContext context, IdedValueItemReferenceIdentifier cccRefId )
    {
        // The three change-counter methods forward to the Device workspace resolved by id,
        // whichever workspace the call context points at.
        var ws = (IDeviceWorkspace)this.GetWorkspace( GetWorkspaceHandle( WorkspaceIdentifier.WorkspaceId.Device ) );
        return ws.IsCccCurrent( context, cccRefId );
    }

    public bool ReadConfigChangeCounter( CallHandleContext context, IdedValueItemReferenceIdentifier cccRefId, out ParameterValue paramValue )
    {
        var ws = (IDeviceWorkspace)this.GetWorkspace( GetWorkspaceHandle( WorkspaceIdentifier.WorkspaceId.Device ) );
        // The returned flag and the out value come unchanged from the workspace.
        return ws.ReadConfigChangeCounter( context, cccRefId, out paramValue );
    }

    public bool GetConfigChangeCounterRefIds( CallHandleContext context, List<IdedValueItemReferenceIdentifier> refIds, out List<IdedValueItemReferenceIdentifier> cccRefIds )
    {
        var ws = (IDeviceWorkspace)this.GetWorkspace( GetWorkspaceHandle( WorkspaceIdentifier.WorkspaceId.Device ) );
        return ws.GetConfigChangeCounterRefIds( context, refIds, out cccRefIds );
    }

    /// <summary>
    /// Disposes each registered workspace; the entries themselves stay in the table.
    /// </summary>
    public void Dispose()
    {
        foreach( var keyValue in this.ActiveWorkspaces )
        {
            keyValue.Value.Item2.Dispose();
        }
    }
}
