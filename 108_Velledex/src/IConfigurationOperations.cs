using System;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Results;

/// <summary>
/// A view whose pending configuration changes can be committed to the device or discarded.
/// </summary>
public interface IConfigurationOperations
{
    /// <summary>
    /// Starts committing the view's pending changes.
    /// </summary>
    IAsyncResult BeginCommitChanges(CallContext context, AsyncCallback callback, object state);

    /// <summary>
    /// Ends a commit started by BeginCommitChanges.
    /// </summary>
    CommitChangesResult EndCommitChanges(IAsyncResult asyncResult);

    /// <summary>
    /// Starts discarding the view's pending changes.
    /// </summary>
    IAsyncResult BeginDiscardChanges(CallContext context, AsyncCallback callback, object state);

    /// <summary>
    /// Ends a discard started by BeginDiscardChanges.
    /// </summary>
    Status EndDiscardChanges(IAsyncResult asyncResult);
}
