using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.InformationModel.Fdi.Interfaces;

/// <summary>
/// Contains information needed to manage an access control request.
/// </summary>
public class AccessControlRequest
{
    /// <summary>
    /// The node, result and description are fixed after construction; only the call context can be
    /// replaced.
    /// </summary>
    private readonly IAccessControlNode _node;

    private CallContext _callContext;
    private readonly AsyncResult<CommitViewState> _asyncResult;
    private readonly string _description;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="node">The Access Control Node.</param>
    /// <param name="description">The Description.</param>
    /// <param name="callContext">The Call Context.</param>
    /// <param name="asyncResult">The Async Result.</param>
    public AccessControlRequest(
        IAccessControlNode node,
        string description,
        CallContext callContext,
        AsyncResult<CommitViewState> asyncResult)
    {
        _node = node;
        // Assigned through the property rather than the field, so any logic later added to the
        // setter also runs at construction.
        CallContext = callContext;
        _asyncResult = asyncResult;
        // No check is made, so a null or empty description is kept as given.
        _description = description;
    }

    /// <summary>
    /// Access control node
    /// </summary>
    public IAccessControlNode Node => _node;

    /// <summary>
    /// Call Context.
    /// </summary>
    public CallContext CallContext
    {
        get => _callContext;
        set => _callContext = value;
    }

    /// <summary>
    /// Async Result Handler
    /// </summary>
    public AsyncResult<CommitViewState> Result => _asyncResult;

    /// <summary>
    /// Description of the request
    /// </summary>
    public string Description => _description;
}
