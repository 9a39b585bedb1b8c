using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Framework.Common;

/// <summary>
/// ActionContextBase is the base class for the action response contexts.
/// </summary>
public abstract class ActionContextBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ActionContextBase"/> class.
    /// </summary>
    /// <param name="asyncResult">The async context.</param>
    /// <param name="actionId">The action id.</param>
    /// <param name="actionNode">The action node.</param>
    /// <param name="instanceId">The instance id.</param>
    protected ActionContextBase(AsyncResult<Status> asyncResult, ActionId actionId, INode actionNode, string instanceId)
    {
        // Every derived context shares this async result, which the processing side completes to
        // finish the caller's operation.
        this.Result = asyncResult;
        this.ActionId = actionId;
        this.Node = actionNode;
        this.ActionName = instanceId;
    }

    /// <summary>
    /// Gets the async result.
    /// </summary>
    /// <value>
    /// The async result.
    /// </value>
    public AsyncResult<Status> Result { get; private set; }

    /// <summary>
    /// Gets the action id.
    /// </summary>
    /// <value>
    /// The action id.
    /// </value>
    public ActionId ActionId { get; private set; }

    /// <summary>
    /// Gets the action node.
    /// </summary>
    /// <value>
    /// The action node.
    /// </value>
    public INode Node { get; private set; }

    /// <summary>
    /// Gets the instance id.
    /// </summary>
    /// <value>
    /// The instance id.
    /// </value>
    public string ActionName { get; private set; }
}
