/*
 * A view model that runs a queue of device UI actions one at a time and tracks each one's state
 * until it closes. InvokeAction takes the first queued action, removes it and calls it with this
 * view model and the remaining queue, storing the returned action id. If a scan tracker reports a
 * scan in progress, the run is blocked and resumes from the scan-completed event handler.
 * UpdateState maps incoming Aborted and PendingComplete states and may run the closing callback.
 * AbortAction uses the stored id, and Dispose empties the queue and drops the subscription under
 * the same lock.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Specifiers;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceScreens.Common.Events;
using Velledex.DeviceScreens.Common.Logging;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.Actions.Common.Resources;
using Velledex.DeviceUI.Actions.Common.ViewModels;
using Velledex.DeviceUI.Actions.Interfaces;
using Velledex.Utilities.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Velledex.DeviceUI.Actions.Implementation.ViewModels
{
    public class UserActionViewModel : ActionViewModel
    {
        /// <summary>
        /// Taken by UpdateState, AbortAction and Dispose so that state changes, reads of
        /// CurrentAction and teardown do not overlap.
        /// </summary>
        readonly object currentActionLock = new object();

        /// <summary>
        /// Consumed from the front: each InvokeAction call removes the entry it runs. Dispose sets
        /// it to null.
        /// </summary>
        protected List<IActionBase> ActionsToInvoke;

        /// <summary>
        /// Makes Dispose run its cleanup once; later calls do nothing.
        /// </summary>
        bool disposed;

        readonly IEventAggregator eventAggregator;

        /// <summary>
        /// Set only when InvokeAction has to wait for a scan; used to unsubscribe in the event
        /// handler and in Dispose.
        /// </summary>
        SubscriptionToken scanDeviceCompletedEventSubscriptionToken;

        public UserActionViewModel(string label,
                                      ILogger logger,
                                      IEnumerable<IActionBase> uidActions,                                      
                                      IActionItemFactory actionItemFactory,
                                      IScanDeviceProgressTracker scanDeviceProgressTracker,
                                      IEventAggregator eventAggregator)
            : base(label, logger, actionItemFactory, scanDeviceProgressTracker)
        {
            // ToList builds a new list, so removals here never change the caller's sequence; a
            // null sequence gives an empty queue.
            this.ActionsToInvoke = uidActions!=null ?uidActions.ToList() : new List<IActionBase>();
            this.eventAggregator = eventAggregator;
        }

        /// <summary>
        /// Same as the constructor above, but passes no scan progress tracker to the base.
        /// </summary>
        public UserActionViewModel(string label,
                                      ILogger logger,
                                      IEnumerable<IActionBase> uidActions,
                                      IActionItemFactory actionItemFactory,                                       
                                      IEventAggregator eventAggregator)
           : base(label, logger, actionItemFactory)
        {
            this.ActionsToInvoke = uidActions != null ? uidActions.ToList() : new List<IActionBase>();
            this.eventAggregator = eventAggregator;
        }

        protected override bool IsItemsToProcessCollectionEmpty()
        {
            // A null list counts as empty: null?.Any() gives null, negation keeps it null, and ??
            // turns it into true. With one entry, Any is true and the result is false.
            return !this.ActionsToInvoke?.Any()??true;
        }

        protected override void FinishAction()
        {
            // Without closing info there is nothing to notify, and the tracker is left alone.
            if(this.ActionClosingNotificationInfo == null)
            {
                return;
            }

            this.ActionClosingNotificationInfo.OnClosingCallback(this.State, this.ActionClosingNotificationInfo.State);
            // Cleared after the callback, so a second FinishAction call returns early and the
            // callback runs once.
            this.ActionClosingNotificationInfo = null;

            if(ScanDeviceProgressTracker != null)
            {
                ScanDeviceProgressTracker.Dispose();
            }
        }

        public override void UpdateState(UpdateStateSpecifer updateStateSpecifier)
        {
            lock (currentActionLock)
            {
                // The base applies the update first; the branch below then overrides State for
                // aborted and pending-complete updates.
                base.UpdateState(updateStateSpecifier);

                if (updateStateSpecifier.ActionState == ActionStateEnum.Aborted ||
                    updateStateSpecifier.ActionState == ActionStateEnum.PendingComplete)
                {
                    // A server-reported abort the user did not request is shown as an error; a
                    // user abort or a pending completion keeps the state the server reported.
                    if (updateStateSpecifier.ActionState == ActionStateEnum.Aborted && this.IsActionUserAborted == false)
                    {
                        this.State = ActionStateEnum.Error;
                    }
                    else
                    {
                        this.State = updateStateSpecifier.ActionState;
                    }

                    this.ProcessState = ActionProcessStateEnum.WaitingForResponse;

                    if (this.State != ActionStateEnum.PendingComplete &&
                        this.State != ActionStateEnum.Aborted &&
                        this.State != ActionStateEnum.Created &&
                        this.State != ActionStateEnum.Error)
                    {
                        SendResponse(this.IsActionUserAborted, false);
                    }

                    // With the states set above, only PendingComplete reaches FinishAction here;
                    // Error and Aborted skip the closing callback on this path.
                    if (this.State != ActionStateEnum.Aborted &&
                        this.State != ActionStateEnum.Error)
                    {
                        FinishAction();
                    }
                }
            }
        }

        protected override void InvokeAction()
        {
            // While a scan is running the action is blocked, the user may cancel, and
            // OnScanDeviceCompletedEvent later calls InvokeAction again.
            if( this.ScanDeviceProgressTracker != null && this.ScanDeviceProgressTracker.IsInProgress() == true)
            {
                this.ProcessState = ActionProcessStateEnum.Blocked;
                this.IsCancelAllowed = true;
                this.scanDeviceCompletedEventSubscriptionToken = this.eventAggregator.GetEvent<ScanDeviceCompletedEvent>().Subscribe(this.OnScanDeviceCompletedEvent);
                return;
            }

            // An empty queue ends the run: PendingComplete with ProcessState Blocked, and any
            // disposable response is released.
            if (this.ActionsToInvoke == null || !this.ActionsToInvoke.Any())
            {
                this.IsBusy = false;
                this.State = ActionStateEnum.PendingComplete;

                try
                {
                    // ProcessState changes are always made between Enter and Exit on
                    // ProcessStateLockObject, with Exit in finally so an exception cannot leave it
                    // held.
                    this.ProcessStateLockObject.Enter();
                    this.ProcessState = ActionProcessStateEnum.Blocked;
                }
                finally
                {
                    this.ProcessStateLockObject.Exit();
                }

                (this.ActionResponse as IDisposable)?.Dispose();

                this.Logger.Log(new DeviceScreenLogEntry("[" + this.GetType().Name + "] InvokeAction failed because of null UidAction.", TraceEventType.Error));
                return;
            }

            try
            {
                this.ProcessStateLockObject.Enter();
                this.ProcessState = ActionProcessStateEnum.Ongoing;
            }
            finally
            {
                this.ProcessStateLockObject.Exit();
            }

            // Cleared before the next action is chosen, so AbortAction never pairs a new action
            // with the previous action's id.
            this.CurrentAction = null;
            this.ActionId = null;

            this.CurrentAction = this.ActionsToInvoke.First();

            // Runs before the null check; GetActionHelp leaves Help unchanged when CurrentAction
            // is null.
            this.GetActionHelp();

            // A null entry is dropped and the next one is tried. Each recursion removes one entry,
            // so [null, null, a] recurses twice and then runs a, and an all-null queue ends in the
            // empty-queue branch.
            if (this.CurrentAction == null)
            {
                this.Logger.Log(new DeviceScreenLogEntry("[" + this.GetType().Name + "] InvokeAction failed because of null UidAction.", TraceEventType.Error));
                this.ActionsToInvoke.RemoveAt(0);
                InvokeAction();
                return;
            }

            // Removed before the call, so the list handed to the action holds only the entries
            // still waiting.
            this.ActionsToInvoke.Remove(this.CurrentAction);

            var requestResult = this.CurrentAction.InvokeAction(this, ActionsToInvoke);

            if (requestResult != null)
            {
                if (requestResult.Status != null)
                {
                    // The stored id is what AbortAction later needs; a null result or null status
                    // changes nothing, leaving the run Ongoing with no id.
                    if (requestResult.Status.IsSuccessful == true)
                    {
                        this.Logger.Log(new LogEntry("[" + this.GetType().Name + "] Successfully invoked Action Id: " + requestResult.Data.ActionIdString + ".", new List<string> { "MethodInterpreterClient" }, TraceEventType.Information));
                        this.ActionId = requestResult.Data;
                    }
                    else
                    {
                        // A failed invoke ends like an empty queue: PendingComplete and Blocked,
                        // with the status object attached to the log entry.
                        this.IsBusy = false;
                        this.State = ActionStateEnum.PendingComplete;

                        try
                        {
                            this.ProcessStateLockObject.Enter();
                            this.ProcessState = ActionProcessStateEnum.Blocked;
                        }
                        finally
                        {
                            this.ProcessStateLockObject.Exit();
                        }

                        var logEntry = new DeviceScreenLogEntry(string.Format("[{0}] InvokeAction returned a failure status: {1}..", this.GetType().Name, requestResult.Status.StatusData), TraceEventType.Error);
                        logEntry.ExtendedProperties.Add("Status", requestResult.Status);
                        this.Logger.Log(logEntry);
                    }
                }
            }
        }

        protected override void AbortAction()
        {
            IActionBase currentAction;

            // Only the read of CurrentAction is locked; the abort call itself runs outside the
            // lock.
            lock (this.currentActionLock)
            {
                currentAction = this.CurrentAction;
            }

            if (currentAction != null)
            {
                // An action with no id was never started successfully, so there is nothing to
                // abort and only an error is logged.
                if (this.ActionId != null)
                {
                    var abortResult = currentAction.AbortAction(this.ActionId);

                    if (abortResult != null)
                    {
                        if (abortResult.Status != null)
                        {
                            if (abortResult.Status.IsSuccessful == true)
                            {
                                this.Logger.Log(new DeviceScreenLogEntry("[" + this.GetType().Name + "] Successfully aborted Action State: " + abortResult.Data + "..", TraceEventType.Information));
                            }
                            else
                            {
                                this.Logger.Log(new DeviceScreenLogEntry(string.Format("[{0}] AbortAction returned a failure status: {1}..", this.GetType().Name, abortResult.Status.StatusData), TraceEventType.Error));

                                // When the abort fails, the queue is emptied so no further actions
                                // start, and the view shows an aborting prompt with cancel
                                // disabled and State set to Aborting.
                                if (this.ActionsToInvoke != null)
                                {
                                    this.ActionsToInvoke.Clear();
                                }

                                this.SetPrompt(ActionResourceStrings.FailedToSendResponseActionAborting);
                                this.IsBusy = true;
                                this.IsCancelAllowed = false;
                                this.State = ActionStateEnum.Aborting;

                                try
                                {
                                    this.ProcessStateLockObject.Enter();
                                    this.ProcessState = ActionProcessStateEnum.Ongoing;
                                }
                                finally
                                {
                                    this.ProcessStateLockObject.Exit();
                                }
                            }
                        }
                    }
                }
                else
                {
                    this.Logger.Log(new DeviceScreenLogEntry("[" + this.GetType().Name + "] AbortAction failed because of null UidAction.", TraceEventType.Error));
                }
            }
            else
            {
                this.Logger.Log(new DeviceScreenLogEntry("[" + this.GetType().Name + "] AbortAction failed because of null UidAction.", TraceEventType.Error));
            }
        }

        /// <summary>
        /// Reads the action's "Help" attribute; a failed status, a null result or any exception
        /// gives an empty Help.
        /// </summary>
        protected override void GetActionHelp()
        {            
            if(this.CurrentAction != null)
            {
                try
                {
                    var result = this.CurrentAction.GetAttribute("Help");

                    if (result != null && result.Status != null && result.Status.IsSuccessful == true)
                    {
                        Help = result.Data.Value.ToString();
                    }
                    else
                    {
                        Help = string.Empty;
                    }
                }
                catch (Exception)
                {
                    Help = string.Empty;
                }
            }
        }

        /// <summary>
        /// The handler is one-shot: it resets ProcessState to Created, disables cancel,
        /// unsubscribes, then retries InvokeAction, which checks the tracker again.
        /// </summary>
        void OnScanDeviceCompletedEvent(object payload)
        {
            this.ProcessState = ActionProcessStateEnum.Created;
            this.IsCancelAllowed = false;
            this.eventAggregator.GetEvent<ScanDeviceCompletedEvent>().Unsubscribe(this.scanDeviceCompletedEventSubscriptionToken);
            InvokeAction();
        }

        protected override void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    // Exceptions during cleanup are logged rather than thrown, so disposed is
                    // still set and base.Dispose still runs.
                    try
                    {
                        lock (this.currentActionLock)
                        {
                            if (this.ActionsToInvoke != null)
                            {
                                this.ActionsToInvoke.Clear();
                            }

                            this.ActionsToInvoke = null;
                            this.CurrentAction = null;

                            this.eventAggregator.GetEvent<ScanDeviceCompletedEvent>().Unsubscribe(this.scanDeviceCompletedEventSubscriptionToken);
                        }
                    }
                    catch (Exception ex)
                    {
                        this.Logger.Log(new DeviceScreenLogEntry(string.Format("Error Disposing {0}. Exception {1}", this.GetType().Name, ex), TraceEventType.Error));
                    }
                }

                // Set even when disposing is false, so managed cleanup never runs after a call
                // without it.
                this.disposed = true;
                base.Dispose(disposing);
            }
        }
    }
}
