using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Async;
using Velledex.CCS.InformationModel.Implementation.Actions;
using System.Collections.Generic;

/// <summary>
/// This class maintains additional information about a running action
/// </summary>
public class ActionExecution
{
    /// <summary>
    /// This is the request context of the action.
    /// </summary>
    public ActionRequestContext Context { get; private set; }

    /// <summary>
    /// This is the identifier of the action.
    /// </summary>
    public ActionId Id { get; private set; }

    /// <summary>
    /// This is the runtime state of the action.
    /// </summary>
    public RunningActionState RunningState { get; set; }

    /// <summary>
    /// This is the list of results waiting on the action.
    /// </summary>
    public IList<AsyncResult<ActionStatusHolder>> Results { get; private set; }

    /// <summary>
    /// This is the action object being executed.
    /// </summary>
    public ActionBase SubAction { get; set; }

    /// <summary>
    /// This is the context that receives the action's outcome.
    /// </summary>
    public ActionContextBase Sink { get; set; }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="context">Request context for this action</param>
    /// <param name="initialRuningState">Runtime state for this action (the initial state to be more specific).</param>
    /// <param name="results">List of results waiting on this action.</param>
    public ActionExecution(ActionRequestContext context, RunningActionState initialRuningState, IList<AsyncResult<ActionStatusHolder>> results)
    {
        Context = context;
        RunningState = initialRuningState;
        // The list is stored by reference, not copied, so callers that add or remove waiters
        // through their own reference change this execution's list as well.
        Results = results;
    }

    /// <summary>
    /// Sets the identifier of the action.
    /// </summary>
    public void SetId(ActionId id)
    {
        // Id has no value until this is called, so code that reads Id before the identifier is
        // assigned gets the type's default.
        Id = id;
    }

    /// <summary>
    /// Sets the action object being executed.
    /// </summary>
    public void SetAction(ActionBase action)
    {
        // Action stays null until this is called, so readers must not assume the action object
        // exists as soon as the execution is created.
        SubAction = action;
    }
}
