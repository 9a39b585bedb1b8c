using System.Collections.Generic;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;

/// <summary>
/// An action of a device as the DeviceActionManager tracks it: its current execution, the
/// requests queued behind it, the workspace it owns and whether it is being aborted or cancelled.
/// </summary>
public class ActionBase
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ActionBase"/> class with an empty queue.
    /// </summary>
    public ActionBase()
    {
        PendingRequests = new Queue<ActionCompletion2>();
    }

    /// <summary>
    /// The execution running on this action (or the idle one).
    /// </summary>
    public ActionExecution Execution { get; set; }

    /// <summary>
    /// The invocations waiting until this action is idle.
    /// </summary>
    public Queue<ActionCompletion2> PendingRequests { get; set; }

    /// <summary>
    /// The workspace whose invocations belong to this action.
    /// </summary>
    public WorkspaceHandle WorkspaceHandle { get; set; }

    /// <summary>
    /// Set while the action is being aborted; it then takes no further requests.
    /// </summary>
    public bool IsAborting { get; set; }

    /// <summary>
    /// Set when a user response ended the action; it then takes no further requests.
    /// </summary>
    public bool IsCancelled { get; set; }
}
