using System;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.InformationModel.Framework.Common;

/// <summary>
/// This interface defines a node that represents a single configuration item.  It allows the
/// item to be loaded and actions to be invoked on it.
/// </summary>
public interface IConfigurationItemNode : IActionSource, INode
{
    /// <summary>
    /// Gets the configuration reference of the item this node represents.
    /// </summary>
    /// <returns>The configuration reference.</returns>
    Reference GetConfigurationReference();

    /// <summary>
    /// Gets the handle of the workspace this node belongs to.
    /// </summary>
    /// <returns>The workspace handle.</returns>
    WorkspaceHandle GetWorkspaceHandle();

    /// <summary>
    /// Begins loading the item.
    /// </summary>
    /// <param name="request">The load request.</param>
    /// <param name="callback">A call back to invoke when the request is complete.</param>
    /// <param name="state">A state object - a marker for this context of asynchronous calls.</param>
    /// <returns>the iasyncresult to be used by the end method.</returns>
    IAsyncResult BeginLoad(LoadRequest request, AsyncCallback callback, Object state);

    /// <summary>
    /// Ends loading the item.
    /// </summary>
    /// <param name="ar">The result of the begin method this call is the end method of.</param>
    /// <returns>the result of the load.</returns>
    LoadResult EndLoad(IAsyncResult ar);

    /// <summary>
    /// Begins invoking an action on the item.
    /// </summary>
    /// <param name="actionId">The id of the action to invoke.</param>
    /// <param name="callContext">The call context for this method call.</param>
    /// <param name="callback">A call back to invoke when the request is complete.</param>
    /// <param name="state">A state object - a marker for this context of asynchronous calls.</param>
    /// <returns>the iasyncresult to be used by the end method.</returns>
    IAsyncResult BeginInvokeAction(ActionId actionId, CallContext callContext, AsyncCallback callback, Object state);

    /// <summary>
    /// Ends invoking an action on the item.
    /// </summary>
    /// <param name="ar">The result of the begin method this call is the end method of.</param>
    /// <returns>the result of the action.</returns>
    ActionResult EndInvokeAction(IAsyncResult ar);
}
