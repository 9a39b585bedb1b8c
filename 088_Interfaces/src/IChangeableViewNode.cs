using System;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;

/// <summary>
/// This interface defines a view node whose pending changes can be committed or cancelled
/// and whose label can be changed.
/// </summary>
public interface IChangeableViewNode : IViewNode, INode
{
    /// <summary>
    /// Begins committing the pending changes.
    /// </summary>
    /// <param name="callContext">The call context for this method call.</param>
    /// <param name="callback">A call back to invoke when the request is complete.</param>
    /// <param name="state">A state object - a marker for this context of asynchronous calls.</param>
    /// <returns>the iasyncresult to be used by the end method.</returns>
    IAsyncResult BeginCommitChanges(CallContext callContext, AsyncCallback callback, Object state);

    /// <summary>
    /// Ends committing the pending changes.
    /// </summary>
    /// <param name="ar">The result of the begin method this call is the end method of.</param>
    /// <returns>the result of the commit.</returns>
    CommitChangesResult EndCommitChanges(IAsyncResult ar);

    /// <summary>
    /// Begins cancelling the pending changes.
    /// </summary>
    /// <param name="callContext">The call context for this method call.</param>
    /// <param name="callback">A call back to invoke when the request is complete.</param>
    /// <param name="state">A state object - a marker for this context of asynchronous calls.</param>
    /// <returns>the iasyncresult to be used by the end method.</returns>
    IAsyncResult BeginCancelChanges(CallContext callContext, AsyncCallback callback, Object state);

    /// <summary>
    /// Ends cancelling the pending changes.
    /// </summary>
    /// <param name="ar">The result of the begin method this call is the end method of.</param>
    /// <returns>a status indicating the success of the call.</returns>
    Status EndCancelChanges(IAsyncResult ar);

    /// <summary>
    /// Begins setting the label of the node.
    /// </summary>
    /// <param name="label">The new label.</param>
    /// <param name="callContext">The call context for this method call.</param>
    /// <param name="callback">A call back to invoke when the request is complete.</param>
    /// <param name="state">A state object - a marker for this context of asynchronous calls.</param>
    /// <returns>the iasyncresult to be used by the end method.</returns>
    IAsyncResult BeginSetLabel(String label, CallContext callContext, AsyncCallback callback, Object state);

    /// <summary>
    /// Ends setting the label of the node.
    /// </summary>
    /// <param name="ar">The result of the begin method this call is the end method of.</param>
    /// <returns>a status indicating the success of the call.</returns>
    Status EndSetLabel(IAsyncResult ar);
}
