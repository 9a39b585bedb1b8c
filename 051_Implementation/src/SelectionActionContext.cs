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
        // As in the parameter-input context, the selection response and its configure callback
        // are kept here; the node and instance id passed in are kept in the base class.
        this.Response = response;
        this.ConfigureCallback = callback;
    }

    /// <summary>
    /// Gets the action response constructed by the configuration.
    /// </summary>
    /// <value>
    /// The action response constructed by the configuration.
    /// </value>
    public SelectionResponse Response { get; private set; }

    /// <summary>
    /// Gets the response call back method.
    /// </summary>
    /// <value>
    /// The response call back method.
    /// </value>
    public ISelectionResponseConfigureCallback ConfigureCallback { get; private set; }
}
