using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Contexts;

/// <summary>
/// One asynchronous step of a ResultCollector run (a view's commit or abort) that gives results of type T.
/// </summary>
public abstract class ResultOperationBase<T>
{
    /// <summary>
    /// Starts the step.
    /// </summary>
    public abstract IAsyncResult BeginEndRun(CallContext context, AsyncCallback callback, object state);

    /// <summary>
    /// Ends the step with the IAsyncResult BeginEndRun returned and gives its results; failures come back as results.
    /// </summary>
    public abstract IEnumerable<T> CompleteEndRun(IAsyncResult asyncResult);
}
