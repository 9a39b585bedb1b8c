using System;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Implementation;

public partial class ConfigurationManager
{
    /// <summary>
    /// Callback for the halves of a split attribute read; each half is ended right after it is
    /// begun (EndGetAttributes), so nothing is left to do when it completes.
    /// </summary>
    private void GenericAsyncEndCallback(IAsyncResult asyncResult)
    {
    }

    /// <summary>
    /// Sets an attribute as part of a configuration transfer: the write runs through the same
    /// resolver path as a plain set, in the transfer operator's workspace of the specifier's
    /// workspace id. The operator is disposed afterwards.
    /// </summary>
    private SetAttributeResult GenericCallHandleTransferConfig(SetAttributeSpecifier specifier, ITransferConfigOperator transferConfigOperator)
    {
        using (transferConfigOperator)
        {
            var workspace = transferConfigOperator.GetWorkspace(specifier.WorkspaceHandle.WorkspaceId);
            var context = callContextManager.CreateCallContext(workspace, specifier.Context, "SetAttribute");
            try
            {
                return new SetAttributeCaller { Owner = this, Specifier = specifier }.SetAttribute(specifier, context);
            }
            finally
            {
                callContextManager.DestroyCallContext(context.CallHandle, "SetAttribute completed");
            }
        }
    }
}

/// <summary>
/// A two-phase operation queued by BeginExecuteInWorkspace: DoOnExecute begins the work, DoOnCallback
/// ends it, DoOnException builds the result from a failure status.
/// </summary>
internal sealed class ExecutionState<TIn, TOut>
{
    public ExecutionState(TIn specifier, Func<Status, TOut> doOnException,
                          Func<TIn, CallHandleContext, AsyncCallback, object, IAsyncResult> doOnExecute,
                          Func<IAsyncResult, TOut> doOnCallback, CallHandleContext callHandle, string name, string call)
    {
        Specifier = specifier;
        DoOnException = doOnException;
        DoOnExecute = doOnExecute;
        DoOnCallback = doOnCallback;
        CallHandle = callHandle;
        Name = name;
        Call = call;
    }

    public TIn Specifier { get; }
    public Func<Status, TOut> DoOnException { get; }
    public Func<TIn, CallHandleContext, AsyncCallback, object, IAsyncResult> DoOnExecute { get; }
    public Func<IAsyncResult, TOut> DoOnCallback { get; }
    public CallHandleContext CallHandle { get; }
    public string Name { get; }
    public string Call { get; }
}

/// <summary>
/// A one-step operation queued by BeginExecuteWithHandle: DoOnExecute returns the result on the pool
/// thread, DoOnException builds it from a failure status.
/// </summary>
internal sealed class AsyncExecutionState<TIn, TOut>
{
    public AsyncExecutionState(TIn specifier, Func<Status, TOut> doOnException,
                               Func<TIn, CallHandleContext, TOut> doOnExecute,
                               CallHandleContext callHandle, string name, string call)
    {
        Specifier = specifier;
        DoOnException = doOnException;
        DoOnExecute = doOnExecute;
        CallHandle = callHandle;
        Name = name;
        Call = call;
    }

    public TIn Specifier { get; }
    public Func<Status, TOut> DoOnException { get; }
    public Func<TIn, CallHandleContext, TOut> DoOnExecute { get; }
    public CallHandleContext CallHandle { get; }
    public string Name { get; }
    public string Call { get; }
}
