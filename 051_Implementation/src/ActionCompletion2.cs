/*
 * Holds a pending request context, an async result carrying a status snapshot and a completed flag
 * for one action, each read and written through plain get/set pairs with no validation.
 */
#region Using directives.

using Velledex.CCS.Common.Async;

#endregion

public class ActionCompletion2
{
    #region Fields.

    private ActionRequestContext pending;

    private AsyncResult<ActionStatusSnapshot> result;

    /// <summary>
    /// Starts false by field default until SetCompleted changes it.
    /// </summary>
    private bool completed;

    #endregion

    #region Methods.

    public ActionRequestContext GetPending()
    {
        return this.pending;
    }

    public void SetPending(ActionRequestContext value)
    {
        this.pending = value;
    }

    public AsyncResult<ActionStatusSnapshot> GetResult()
    {
        return this.result;
    }

    public void SetResult(AsyncResult<ActionStatusSnapshot> value)
    {
        this.result = value;
    }

    public bool IsCompleted()
    {
        return this.completed;
    }

    public void SetCompleted(bool value)
    {
        this.completed = value;
    }

    #endregion
}
