using System;
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;

/// <summary> Provides a stub TransferConfigOperator that reports every transfer as unsupported </summary>
public class StubTransferConfigOperator : ITransferConfigOperator, IDisposable
{
    /// <summary>
    /// Performs cleanup of managed resources.
    /// </summary>
    public void Dispose()
    {
    }

    /// <summary>
    /// Starts an asynchronous call to TransferConfig implementation
    /// </summary>
    public IAsyncResult BeginTransferConfig(TransferConfigSpecifier spec, CallHandleContext context, AsyncCallback callback, object state)
    {
        AsyncResult<TransferConfigResult> result = new AsyncResult<TransferConfigResult>(callback, state);
        // The null second argument means no transfer data accompanies the error status.
        TransferConfigResult transferConfigResult = new TransferConfigResult(new Status(ConfigurationStatusCode.UnsupportedMethod, StatusType.Error, false), null);

        // The third argument reports the operation as completed synchronously, so callers checking
        // CompletedSynchronously can call EndTransferConfigResult at once; the callback, if given,
        // runs on this thread before Begin returns.
        result.SetAsCompleted(transferConfigResult, null, true);
        return result;
    }

    /// <summary>
    /// Ends an asynchronous operation started by BeginTransferConfig and returns the results of the operation.
    /// </summary>
    public TransferConfigResult EndTransferConfigResult(IAsyncResult ar)
    {
        // The cast throws InvalidCastException for any IAsyncResult not created by
        // BeginTransferConfig of this class.
        return ((AsyncResult<TransferConfigResult>)ar).EndInvoke();
    }

    /// <summary>
    /// Gets the IWorkspace instance for given WorkspaceId. The given WorkspaceId could be for an offline or online workspace
    /// </summary>
    public IWorkspace GetWorkspace(WorkspaceId workspaceId)
    {
        // Every workspace id, offline or online, throws here; there is no workspace to hand out.
        throw new System.Exception("Operation is not supported");
    }
}
