/*
 * Forwards a simple action response to a configuration-level callback and keeps a second response
 * from being sent while one is pending or has succeeded. BeginRespondAction sets a sent flag under
 * a lock, passes on only the Abort flag, and returns its own AsyncResult. OnRespondActionCompleted
 * ends the inner call and turns an exception into a Bad status. It clears the flag on failure so a
 * retry is allowed, then completes the caller's result. EndRespondAction returns that status.
 */
using System;
using System.Linq;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Interfaces;

public class ActionResponder2 : ISimpleActionResponseCallback
{
    private readonly ISimpleActionResponseConfigureCallback mActionCallback;
    private readonly ILogger mLogger;
    private bool mIsSentOnce;
    /// <summary>
    /// Guards mIsSentOnce, which the completion callback may reset on another thread.
    /// </summary>
    private readonly Object mLock = new Object();

    public ActionResponder2(ISimpleActionResponseConfigureCallback actionCallback, ILogger logger)
    {
        mActionCallback = actionCallback;
        mLogger = logger;
        mIsSentOnce = false;
    }

    public IAsyncResult BeginRespondAction(SimpleActionResponse actionResponse, AsyncCallback callback, object state)
    {
        AsyncResult<Status> asyncResult = new AsyncResult<Status>(callback, state);
        lock (mLock)
        {
            // A repeat call throws synchronously, before any asynchronous work starts.
            if (mIsSentOnce)
            {
                throw new StatusException(new Status(StatusCodes.InformationModelStatus.AlreadySentOnce, StatusType.Bad, false), "Response is already sent once.");
            }
            else
            {
                mIsSentOnce = true;
            }
        }
        try
        {
            // Passing asyncResult as the state lets OnRespondActionCompleted find the caller's
            // result.
            mActionCallback.BeginRespondAction(new SimpleActionConfigureResponse(actionResponse.Abort), OnRespondActionCompleted, asyncResult);
        }
        catch (Exception)
        {
            // If the inner Begin throws, no response went out, so the flag is cleared to allow a
            // retry.
            lock (mLock)
            {
                mIsSentOnce = false;
            }

            throw;
        }

        return asyncResult;
    }

    private void OnRespondActionCompleted(IAsyncResult asyncResult)
    {
        Status status;
        try
        {
            // This cast depends on the state object supplied in BeginRespondAction.
            AsyncResult<Status> callerAsyncResult = (AsyncResult<Status>)asyncResult.AsyncState;
            try
            {
                status = mActionCallback.EndRespondAction(asyncResult);
            }
            catch (Exception e)
            {
                status = new Status(default(StatusCodes.InformationModelStatus), StatusType.Bad, false);
                LogEntry logEntry = new LogEntry(string.Format("Exception occurred while responding action to configuration call back"),
                    new[] { "General", "Information Model" }.ToList(), null, System.Diagnostics.TraceEventType.Error);

                logEntry.ExtendedProperties.Add("Exception", e);
                mLogger.Log(logEntry);
            }
            // Any failure, including a caught exception, reopens sending; a success keeps the flag
            // set, so later Begin calls throw.
            if (!status.IsSuccessful)
            {
                lock (mLock)
                {
                    mIsSentOnce = false;
                }
            }
            callerAsyncResult.SetAsCompleted(status, null, false);
        }
        catch (Exception e)
        {
            // When this path is reached, the caller's result may be left uncompleted.
            LogEntry logEntry = new LogEntry($"Unhandled exception occurred while responding action to configuration call back",
                new[] { "General", "Information Model" }.ToList(), null, System.Diagnostics.TraceEventType.Error);

            logEntry.ExtendedProperties.Add("Exception", e);
            mLogger.Log(logEntry);
        }

    }

    public Status EndRespondAction(IAsyncResult asyncResult)
    {
        // Only an AsyncResult<Status> returned by BeginRespondAction works here; any other
        // IAsyncResult fails the cast.
        return ((AsyncResult<Status>)asyncResult).EndInvoke();
    }
}
