using System;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.InformationModel.Interfaces.Results;

/// <summary>
/// Data structure and announcement of a running activity.
/// </summary>
public abstract class ActivityBase : IRunningAction
{
    private IAsyncResult _pendingResult;
    /// <summary>
    /// Private backing delegate; subscribers go through the Finished accessors, which update it
    /// atomically.
    /// </summary>
    private event EventHandler<ValueEventArgs<IRunningAction>> _completed;

    private IResult _result;
    private SystemId _target;
    private readonly CallContext _callContext;

    #region Member variables.

    private bool _isCompleted;

    #endregion
    #region Member variable accessors.

    /// <summary>
    /// Async state.
    /// </summary>
    public IAsyncResult PendingResult
    {
        get => _pendingResult;

        private set => _pendingResult = value;
    }

    /// <summary>
    /// Result of activity's execution.
    /// </summary>
    public IResult Result
    {
        get => _result;

        set => _result = value;
    }

    /// <summary>
    /// ID of participation object.
    /// </summary>
    public SystemId Target
    {
        get => _target;

        private set => _target = value;
    }

    /// <summary>
    /// The CallContext.
    /// </summary>
    public CallContext Context => _callContext;

    /// <summary>
    /// constructor
    /// </summary>
    /// <param name="pendingResult">Reference to async state.</param>
    /// <param name="target">ID of the object.</param>
    /// <param name="callContext">The CallContext.</param>
    protected ActivityBase(IAsyncResult pendingResult, SystemId target, CallContext callContext)
    {
        PendingResult = pendingResult;
        // RaiseCompleted sets IsCompleted to true once the activity has finished.
        IsCompleted = false;
        Target = target;
        _callContext = callContext;
    }

    /// <summary>
    /// Announces to the subscribers that the activity has completed.
    /// </summary>
    protected void RaiseCompleted()
    {
        IsCompleted = true;
        // Copying the delegate first means a subscriber removed on another thread between the null
        // check and the call cannot cause a null reference.
        var tempCompleted = _completed;

        if (tempCompleted != null)
        {
            // Handlers run synchronously on the thread that raised completion, which may be the
            // async callback thread.
            tempCompleted(this, new ValueEventArgs<IRunningAction>(this));
        }
    }

    /// <summary>
    /// Event that is announced when activity completes execution.
    /// </summary>
    public event EventHandler<ValueEventArgs<IRunningAction>> Finished
    {
        add
        {
            EventHandler<ValueEventArgs<IRunningAction>> oldCompleted;
            EventHandler<ValueEventArgs<IRunningAction>> tempCompleted = _completed;

            // Lock-free add: if another thread changed the delegate between the read and
            // CompareExchange, the loop retries with the new value so neither change is lost.
            do
            {
                oldCompleted = tempCompleted;
                tempCompleted = System.Threading.Interlocked.
                    CompareExchange(ref _completed, oldCompleted + value, oldCompleted);
            } while (tempCompleted != oldCompleted);
        }
        remove
        {
            EventHandler<ValueEventArgs<IRunningAction>> oldCompleted;
            EventHandler<ValueEventArgs<IRunningAction>> tempCompleted = _completed;

            // Same retry loop as add; removing a handler that was never added leaves the list
            // unchanged.
            do
            {
                oldCompleted = tempCompleted;
                tempCompleted = System.Threading.Interlocked.
                    CompareExchange(ref _completed, oldCompleted - value, oldCompleted);
            }
            while (tempCompleted != oldCompleted);
        }
    }

    /// <summary>
    /// If the activity has got the result, this value is set to true.
    /// </summary>
    public bool IsCompleted
    {
        get => _isCompleted;
        protected set => _isCompleted = value;
    }

    /// <summary>
    /// Abstract method which will be used to run activities asynchronously.
    /// </summary>
    public abstract void Invoke();
    #endregion
}
