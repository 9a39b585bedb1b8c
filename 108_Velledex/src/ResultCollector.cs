using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Logging.Interfaces;

/// <summary>
/// Runs a set of operations side by side and gives all their results together once the last one has ended.
/// </summary>
public class ResultCollector<T>
{
    private readonly ILogger logger;
    private readonly List<ResultOperationBase<T>> operations = new List<ResultOperationBase<T>>();

    public ResultCollector(ILogger logger)
    {
        this.logger = logger;
    }

    /// <summary>
    /// Adds an operation to the next run.
    /// </summary>
    public void AddOperation(ResultOperationBase<T> operation)
    {
        operations.Add(operation);
    }

    /// <summary>
    /// Starts every operation; the callback runs once all of them have ended.
    /// </summary>
    public IAsyncResult BeginExecute(CallContext context, AsyncCallback callback, object state)
    {
        var asyncResult = new AsyncResult<IEnumerable<T>>(callback, state);
        var results = new IEnumerable<T>[operations.Count];
        var pending = operations.Count;
        if (pending == 0)
        {
            asyncResult.SetAsCompleted(Enumerable.Empty<T>(), null, true);
            return asyncResult;
        }

        for (var index = 0; index < operations.Count; index++)
        {
            var slot = index;
            var operation = operations[slot];
            try
            {
                operation.BeginEndRun(context, ar =>
                {
                    results[slot] = operation.CompleteEndRun(ar);
                    if (Interlocked.Decrement(ref pending) == 0)
                    {
                        asyncResult.SetAsCompleted(results.SelectMany(r => r).ToList(), null, false);
                    }
                }, null);
            }
            catch (Exception exception)
            {
                var entry = new LogEntry("An operation could not be started.", new[] { "General", "Information Model" }, null, TraceEventType.Error);
                entry.ExtendedProperties.Add("Operation", operation);
                entry.ExtendedProperties.Add("Exception", exception);
                logger.Log(entry);
                results[slot] = Enumerable.Empty<T>();
                if (Interlocked.Decrement(ref pending) == 0)
                {
                    asyncResult.SetAsCompleted(results.SelectMany(r => r).ToList(), null, false);
                }
            }
        }

        return asyncResult;
    }

    /// <summary>
    /// Gives the results of every operation of the run BeginExecute started.
    /// </summary>
    public IEnumerable<T> EndExecute(IAsyncResult asyncResult)
    {
        return ((AsyncResult<IEnumerable<T>>)asyncResult).EndInvoke();
    }
}
