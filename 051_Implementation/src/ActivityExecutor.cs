/*
 * Runs activities on a private thread pool and reports their results through a begin/end async
 * pattern. BeginInvokeAction wraps the caller's callback in an AsyncResult<TResult>, obtains an
 * IRunningAction tied to it and queues ExecuteActivity. ExecuteActivity passes the activity to the
 * action starter and subscribes OnActivityCompleted to its Finished event. If starting throws,
 * ExecuteActivity stores a failure result itself. Either way InvokeCallback is then queued to
 * complete the AsyncResult with the activity's Result, which EndInvokeAction returns. The same
 * TResult must be used across all these calls, since each step casts to it.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Threading.Implementation;
using Velledex.CCS.Common.Threading.Interfaces;
using Velledex.CCS.InformationModel.Interfaces.Results;

public class ActivityExecutor : IActionInvoker
{
    #region Private fields

    private readonly IActionResultReader _activityBuilder;
    private readonly IActionStarter _activityScheduler;
    private readonly IPrivateThreadPool2 _privateThreadpool;
    private readonly ILogger _logger;

    #endregion

    #region Constructor

    public ActivityExecutor(IActionResultReader activityBuilder,
        IActionStarter activityScheduler,
        IPrivateThreadPool2 privateThreadpool,
        ILogger logger)
    {
        _activityBuilder = activityBuilder;
        _activityScheduler = activityScheduler;
        _privateThreadpool = privateThreadpool;
        _logger = logger;
    }

    #endregion

    #region IActionInvoker Implementation

    /// <summary>
    /// Schedule Execution of the Activity by calling the Activity Scheduler
    /// <param name="specifier">Reference to the specifier for retrieving call context etc</param>
    /// <param name="asyncCallback">Async callback to be invoked on completion</param>
    /// <param name="state">State object of the calling method</param>
    /// </summary>
    public IAsyncResult BeginInvokeAction<TSpecifier, TActivity, TResult>(
        SystemId Id, 
        CallContext callContext, 
        TSpecifier specifier, 
        AsyncCallback asyncCallback, 
        object state)
        where TActivity : class, IRunningAction
        where TResult : class, IResult, new()
    {
        var asyncResult = new AsyncResult<TResult>(asyncCallback, state);

        // The returned activity keeps asyncResult as its PendingResult, which InvokeCallback later
        // casts back to AsyncResult<TResult>.
        IRunningAction activity = _activityBuilder.ReadActionResult<TSpecifier, TActivity>(specifier, asyncResult);
        WorkItemContext workItemContext = new WorkItemContext(Id, callContext,
            ExecuteActivity<TResult>, 
            activity,
            $"BeginExecuteActivity");
        // Execution moves to the private pool, so BeginInvokeAction returns the AsyncResult
        // without waiting for the activity to start.
        _privateThreadpool.QueueUserWorkItem(workItemContext);
        return asyncResult;
    }

    private void ExecuteActivity<TResult>(object workItem)
        where TResult: class, IResult, new()
    {
        try
        {
            // A work item that is not an IRunningAction throws here and is only logged by the
            // outer catch, with no result set and no callback queued.
            IRunningAction activity = (IRunningAction) workItem;
            try
            {
                IActionCanceller canceller = _activityScheduler.StartAction(activity); //activity added for execution
                // Registered with the same TResult so that completion queues the matching
                // InvokeCallback.
                activity.Finished += OnActivityCompleted<TResult>;
                canceller.Cancel(activity);
            }
            catch (StatusException exception)
            {
                // When starting throws a StatusException, the result is built here from the
                // exception's status and the activity's Target, and InvokeCallback is queued
                // directly instead of waiting for Finished.
                TResult result = new TResult
                {
                    Id = activity.Target,
                    Status = exception.Status
                };
                activity.Result = result;

                LogEntry logEntry = new LogEntry($"ExecuteActivity() ended unsuccessfully with StatusException.",
                    new List<string> {"General", "Information Model"}, null);
                logEntry.ExtendedProperties.Add("Activity", activity);
                logEntry.ExtendedProperties.Add("Exception", exception);
                _logger.Log(logEntry);

                WorkItemContext workItemContext = new WorkItemContext(activity.Target, activity.Context,
                    InvokeCallback<TResult>, 
                    activity,
                    $"ExecuteActivity-StatusException");
                _privateThreadpool.QueueUserWorkItem(workItemContext);
            }
            catch (Exception exception) // exception due to general reasons
            {
                // Any other exception yields a default TResult with only Status set, to Bad.
                TResult result = new TResult();
                result.Status = new Status(StatusCodes.InformationModelStatus.Bad);
                activity.Result = result;

                LogEntry logEntry = new LogEntry("Unhandled exception occurred in ExecuteActivity()",
                    new List<string> {"General", "Information Model"}, null);
                logEntry.ExtendedProperties.Add("Activity", activity);
                logEntry.ExtendedProperties.Add("Exception", exception);
                _logger.Log(logEntry);

                WorkItemContext workItemContext = new WorkItemContext(activity.Target, activity.Context, 
                    InvokeCallback<TResult>, 
                    activity,
                    $"ExecuteActivity-Exception");
                _privateThreadpool.QueueUserWorkItem(workItemContext);
            }
        }
        catch (Exception exception)
        {
            LogEntry logEntry = new LogEntry($"ExecuteActivity ended unscuccessfully. Invalid activity.",
                new List<string> {"General", "Information Model"}, null);
            logEntry.ExtendedProperties.Add("Exception", exception);
            _logger.Log(logEntry);
        }
    }

    /// <summary>
    /// Detaches itself before queuing, so each activity's Finished event leads to at most one
    /// InvokeCallback from this handler, and the caller's completion runs on a pool thread.
    /// </summary>
    private void OnActivityCompleted<TResult>(object sender, ValueEventArgs<IRunningAction> args)
        where TResult : class, IResult
    {
        var activity = args.GetValue();
        try
        {
            activity.Finished -= OnActivityCompleted<TResult>;
            WorkItemContext workItemContext = new WorkItemContext(activity.Target, activity.Context,
                InvokeCallback<TResult>, 
                activity,
                $"OnActivityCompleted");
            _privateThreadpool.QueueUserWorkItem(workItemContext);
        }
        catch (Exception exception)
        {
            LogEntry logEntry = new LogEntry($"Unhandled exception occurred in OnActivityCompleted().",
                new List<string> {"General", "Information Model"}, null);
            // activity is read from args outside the try block and may be null here, so it is
            // logged only when present.
            if (null != activity)
                logEntry.ExtendedProperties.Add("Activity", activity);
            logEntry.ExtendedProperties.Add("Exception", exception);
            _logger.Log(logEntry);
        }
    }

    /// <summary>
    /// PendingResult is cast to AsyncResult&lt;TResult&gt; and Result to TResult; if either type
    /// does not match, the cast throws before SetAsCompleted, and only a log entry is written.
    /// </summary>
    private void InvokeCallback<TResult>(object workItem)
    {
        try
        {
            IRunningAction activity = (IRunningAction) workItem;
            try
            {
                AsyncResult<TResult> asyncResult = (AsyncResult<TResult>) activity.PendingResult;
                TResult result = (TResult) activity.Result;
                asyncResult.SetAsCompleted(result, null, false);
            }
            catch (Exception exception)
            {
                LogEntry logEntry = new LogEntry("Unhandled exception occurred in InvokeCallback()",
                    new List<string> {"General", "Information Model"}, null);
                logEntry.ExtendedProperties.Add("Activity", activity);
                logEntry.ExtendedProperties.Add("Exception", exception);
                _logger.Log(logEntry);
            }
        }
        catch (Exception exception)
        {
            LogEntry logEntry = new LogEntry("InvokeCallback() ended unscuccessfully. Invalid activity.",
                new List<string> {"General", "Information Model"}, null);
            logEntry.ExtendedProperties.Add("Exception", exception);
            _logger.Log(logEntry);
        }
    }

    /// <summary>
    /// End Execution of the asynchronous method and callback
    /// </summary>
    public TResult EndInvokeAction<TResult>(IAsyncResult asyncResult)
    {          
        // asyncResult must be the object BeginInvokeAction returned, created with the same
        // TResult, or this cast throws.
        return ((AsyncResult<TResult>) asyncResult).EndInvoke();
    }
    #endregion
}
