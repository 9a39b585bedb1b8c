/*
 * Runs a configuration transfer asynchronously and gives access to the workspaces involved. It is
 * disposable, so callers release it when done.
 */
using System;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;

namespace Velledex.CCS.Fdi.Core
{
    public interface ITransferConfigOperator : IDisposable
    {
        IAsyncResult BeginTransferConfig(TransferConfigSpecifier spec, CallHandleContext context, AsyncCallback callback, object state);

        /// <summary>
        /// Pairs with BeginTransferConfig; pass it the IAsyncResult that call returned.
        /// </summary>
        TransferConfigResult EndTransferConfigResult(IAsyncResult ar);

        IWorkspace GetWorkspace(WorkspaceId workspaceId);
    }
}
