using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Framework.Common;

/// <summary>
/// Represents selection response context to construct the selection response.
/// </summary>
public class SelectionActionContext : ActionContextBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="SelectionActionContext"/> class.
    /// </summary>
    /// <param name="asyncResult">The async invocation context.</param>
    /// <param name="actionId">The action id.</param>
    /// <param name="response">The action response.</param>
    /// <param name="callback">The action response call back method provided by the configuration.</param>
    /// <param name="node">The action node.</param>
    /// <param name="instanceId">The instance id.</param>
    public SelectionActionContext(AsyncResult<Status> asyncResult, ActionId actionId, SelectionResponse response, ISelectionResponseConfigureCallback callback, INode node, string instanceId) : base(asyncResult, actionId, node, instanceId)
    {
        // As in the parameter-input context, Node and ActionName hide the base members; here they
        // hold the selection response and its configure callback.
        this.Node = response;
        // The node and instance id passed in are kept only in the base class and are read through
        // an ActionContextBase reference.
        this.ActionName = callback;
    }

    /// <summary>
    /// Gets the action response constructed by the configuration.
    /// </summary>
    /// <value>
    /// The action response constructed by the configuration.
    /// </value>
    public new SelectionResponse Node { get; private set; }

    /// <summary>
    /// Gets the response call back method.
    /// </summary>
    /// <value>
    /// The response call back method.
    /// </value>
    public new ISelectionResponseConfigureCallback ActionName { get; private set; }
}
