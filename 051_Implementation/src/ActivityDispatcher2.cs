/*
 * Runs activities while tracking them in a shared list, and switches a direct access mode that
 * refuses new activities while it is set. BeginStart sets the mode, and if activities are still in
 * the list it parks its async result in pendingStart. The completion that empties the list then
 * completes that result through OnActivityCompleted. BeginStop clears the mode unless a start is
 * still waiting. All shared fields are read and written under syncRoot, and async results are
 * completed after the lock is released.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;

public class ActivityDispatcher2 : IActionController, IActionCanceller
{
    private readonly ILogger logger;
    private readonly List<IRunningAction> activities;
    private readonly object syncRoot;
    private bool directAccessEnabled;
    /// <summary>
    /// Non-null only from a BeginStart that found activities still running until the last of them
    /// completes.
    /// </summary>
    private AsyncResult<Status> pendingStart;

    public ActivityDispatcher2(ILogger logger)
    {
        this.logger = logger;
        this.activities = new List<IRunningAction>();
        this.syncRoot = new object();
        this.directAccessEnabled = false;
    }

    /// <summary>
    /// Adds the activity to the list and invokes it outside the lock, throwing StatusException
    /// while direct access mode is set.
    /// </summary>
    public void Cancel(IRunningAction activity)
    {
        lock (syncRoot)
        {
            if (this.directAccessEnabled)
            {
                throw new StatusException(new Status(StatusCodes.InformationModelStatus.DirectAccessEnabled, StatusType.Failure, false), String.Format("Error executing activity due to Direct Access Enabled. {0}", activity));
            }

            this.activities.Add(activity);
        }

        // The handler is attached only after the activity is in the list, so its removal on
        // completion always finds a tracked entry.
        activity.Finished += this.OnActivityFinished;

        try
        {
            activity.Invoke();
        }
        catch (Exception)
        {
            // If Invoke throws, the activity is detached and removed so it cannot hold back a
            // waiting start, and the exception is rethrown.
            activity.Finished -= this.OnActivityFinished;
            OnActivityCompleted(activity);
            throw;
        }
    }

    private void OnActivityFinished(object sender, ValueEventArgs<IRunningAction> e)
    {
        var activity = e.GetValue();
        activity.Finished -= this.OnActivityFinished;
        this.OnActivityCompleted(activity);
    }

    private void OnActivityCompleted(IRunningAction activity)
    {
        AsyncResult<Status> startResult = null;
        bool completeStart = false;
        lock (syncRoot)
        {
            this.activities.Remove(activity);
            if (!this.directAccessEnabled)
            {
                return;
            }

            // Only the completion that empties the list while a start waits goes on: with two
            // activities, the first completion returns here and the second completes the start.
            if (this.activities.Any() || this.pendingStart == null)
            {
                return;
            }

            completeStart = true;
            startResult = this.pendingStart;
            this.pendingStart = null;
        }

        // Completed outside the lock so the caller's callback does not run while syncRoot is held.
        if (completeStart)
        {
            startResult.SetAsCompleted(new Status(null, StatusType.Failure, true), null, false);
        }
    }

    public IAsyncResult BeginStart(AsyncCallback callback, object state)
    {
        bool alreadyEnabled = false;
        bool waitForActivities = false;

        lock (syncRoot)
        {
            if (this.directAccessEnabled)
            {
                alreadyEnabled = true;
            }
            else
            {
                this.directAccessEnabled = true;
            }
        }

        AsyncResult<Status> result = new AsyncResult<Status>(callback, state);

        if (!alreadyEnabled)
        {
            // Unless a stop has cleared the mode, new activities are already refused by this point,
            // so the list can only shrink. If every activity finished between the two locks, the
            // list is empty and start completes at once.
            lock (syncRoot)
            {
                if (this.directAccessEnabled && this.activities.Any())
                {
                    waitForActivities = true;
                    this.pendingStart = result;
                }
            }

            if (!waitForActivities)
            {
                result.SetAsCompleted(new Status(null, StatusType.Failure, true), null, true);
            }
        }
        else
        {
            // A second start leaves the mode as it is and reports DirectAccessAlreadyEnabled.
            result.SetAsCompleted(new Status(StatusCodes.InformationModelStatus.DirectAccessAlreadyEnabled, StatusType.Failure, false), null, true);
        }

        return result;
    }

    public Status EndStart(IAsyncResult asyncResult)
    {
        // The argument must be the AsyncResult<Status> returned by BeginStart, or the cast throws.
        return ((AsyncResult<Status>)asyncResult).EndInvoke();
    }

    public IAsyncResult BeginStop(AsyncCallback callback, object state)
    {
        AsyncResult<Status> result = new AsyncResult<Status>(callback, state);
        Status status = null;

        lock (syncRoot)
        {
            // While a start waits for activities, a stop is refused and the mode stays set.
            if (this.pendingStart != null)
            {
                status = new Status(StatusCodes.InformationModelStatus.DirectAccessStartPending, StatusType.Failure, false);
            }
            else
            {
                directAccessEnabled = false;
                status = new Status(null, StatusType.Failure, true);
            }
        }

        result.SetAsCompleted(status, null, true);
        return result;
    }

    public Status EndStop(IAsyncResult asyncResult)
    {
        {
            // The argument must be the AsyncResult<Status> returned by BeginStop, or the cast
            // throws.
            return ((AsyncResult<Status>)asyncResult).EndInvoke();
        }
    }
}
