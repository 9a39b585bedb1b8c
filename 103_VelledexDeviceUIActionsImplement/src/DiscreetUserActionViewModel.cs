/*
 * Runs a list of actions one after another and drives a host window through the
 * IActionUiRequestHandler, keeping it hidden between queued actions unless an action has asked the
 * user something. InvokeAction takes the first entry of ActionsToInvoke, removes it and runs it as
 * queued work, passing the remaining list along. Each request override marks UiRequestedToUser
 * under _uidRequestLock, lets the base class handle the request, then shows the window.
 * UpdateState reads that flag under the same lock and hides, shows or closes the window for each
 * state change. FinishAction, and UpdateState when the run ends, fire the closing callback in
 * ActionClosingNotificationInfo and then clear it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Client.Interfaces.Specifiers;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.Actions.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.Actions.Implementation.ViewModels
{
    /// <summary>
    ///     Viewmodel for DiscreetUserAction. Ref implementation of <see cref="UserActionViewModel"/>
    /// </summary>
    public class DiscreetUserActionViewModel : UserActionViewModel, IDiscreetActionViewModel
    {
        /// <summary>
        /// Host that receives every ShowWindow, HideWindow and CloseWindow call; each call passes
        /// ActionClosingNotificationInfo.State to identify the window.
        /// </summary>
        private readonly IActionUiRequestHandler _hostActionUiRequestHandler;
        /// <summary>
        /// Guards UiRequestedToUser. UpdateState holds this lock for its whole body, so a request
        /// override that arrives meanwhile waits until the update, including host and callback
        /// calls, has finished.
        /// </summary>
        private readonly object _uidRequestLock = new object();
        /// <summary>
        /// Set to true by every request override; while it is true, UpdateState no longer hides the
        /// window in the Created, Running and Paused states.
        /// </summary>
        protected bool UiRequestedToUser;
        public DiscreetUserActionViewModel(string label, ILogger logger, IEnumerable<IActionBase> uidActions,
            IActionItemFactory actionItemFactory, IActionUiRequestHandler hostActionUiRequestHandler,
            IEventAggregator eventAggregator) : base(label,
            logger, uidActions, actionItemFactory, eventAggregator)
        {
            // Every window call in this class goes through this handler, so a missing one is
            // rejected here instead of failing later during an update.
            if (hostActionUiRequestHandler == null)
            {
                throw new ArgumentNullException("hostActionUiRequestHandler");
            }

            _hostActionUiRequestHandler = hostActionUiRequestHandler;
            lock (_uidRequestLock)
            {
                UiRequestedToUser = false;
            }
        }

        /// <summary>
        ///     Invokes the first action of the ActionsToInvoke collection
        /// </summary>
        protected override void InvokeAction()
        {
            // Local copy, so the queued work runs the action chosen here even if CurrentAction is
            // replaced under CurrentActionLock before the work starts.
            IActionBase currentAction = null;

            if (ActionsToInvoke != null && ActionsToInvoke.Any())
            {
                // ProcessState becomes Ongoing before an action is chosen. Exit sits in finally so
                // the lock is released even if the setter throws.
                try
                {
                    ProcessStateLockObject.Enter();
                    ProcessState = ActionProcessStateEnum.Ongoing;
                }
                finally
                {
                    ProcessStateLockObject.Exit();
                }

                lock (CurrentActionLock)
                {
                    // Clears the previous action's id; ActionId gets a new value only when this
                    // action reports success.
                    CurrentAction = null;
                    ActionId = null;

                    //Get first action on the list
                    CurrentAction = ActionsToInvoke.First();
                    currentAction = CurrentAction;
                }

                // Called only after CurrentAction holds the new action.
                GetActionHelp();

                if (currentAction != null)
                {
                    // The action is removed before its work is queued, so it receives only the
                    // entries after it. For example, with [A, B, C], A runs and gets [B, C].
                    ActionsToInvoke.Remove(currentAction);

                    QueueWork(null,
                        args =>
                        {
                            try
                            {
                                // A null result or a null Status matches neither branch below. In
                                // that case no flag changes and ProcessState stays Ongoing.
                                var result = currentAction.InvokeAction(this, ActionsToInvoke);
                                if (result != null && result.Status != null && result.Status.IsSuccessful)
                                {
                                    Logger.Log(new LogEntry(
                                        string.Format("[{0}] Successfully invoked Action Id: {1}..",
                                            GetType().Name, result.Data.ActionIdString),
                                        new List<string> { "MethodInterpreterClient" },
                                        TraceEventType.Information));
                                    // On success only the id is stored; State, IsBusy and
                                    // ProcessState are left for later updates to change.
                                    ActionId = result.Data;
                                }
                                else if (result != null && result.Status != null)
                                {
                                    Logger.Log(new LogEntry(
                                        string.Format("[{0}] InvokeAction returned a failure status: {1}..",
                                            GetType().Name, result.Status.StatusData), TraceEventType.Error));
                                    // A reported failure ends the run as Failed. IsBusy is cleared
                                    // and ProcessState goes back to Created.
                                    IsBusy = false;
                                    State = ActionStateEnum.Failed;
                                    try
                                    {
                                        ProcessStateLockObject.Enter();
                                        ProcessState = ActionProcessStateEnum.Created;
                                    }
                                    finally
                                    {
                                        ProcessStateLockObject.Exit();
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // A thrown exception is logged at Information level with the
                                // exception attached. Unlike a reported failure, it leaves the
                                // action Aborted.
                                var logEntry = new LogEntry(
                                    "An exception was encountered while executing the Current action... ",
                                    new List<string> { "DeviceScreens", "Action" }, TraceEventType.Information);
                                logEntry.ExtendedProperties.Add("Exception", ex);
                                Logger.Log(logEntry);
                                IsBusy = false;
                                State = ActionStateEnum.Aborted;
                                try
                                {
                                    ProcessStateLockObject.Enter();
                                    ProcessState = ActionProcessStateEnum.Created;
                                }
                                finally
                                {
                                    ProcessStateLockObject.Exit();
                                }
                            }
                        },
                        result =>
                        {
                        });
                }
                else
                {
                    // A null first entry is removed and InvokeAction runs again, so leading nulls
                    // are skipped one per call. For example, [null, A] runs A on the second call;
                    // a list of only nulls ends at the empty-list branch.
                    Logger.Log(new LogEntry(
                        string.Format("[{0}] InvokeAction failed because of null UidAction.",
                            GetType().Name), TraceEventType.Error));
                    ActionsToInvoke.Remove(currentAction);
                    InvokeAction();
                }
            }
            else
            {
                // A null or empty list is only logged; ProcessState, State and IsBusy keep their
                // values.
                Logger.Log(new LogEntry(
                    string.Format("[{0}] InvokeAction failed because of null UidAction.",
                        GetType().Name), TraceEventType.Error));
            }
        }

        /// <summary>
        ///     Invokes the current action for a MultiActionAcknowledgement request
        /// </summary>
        /// <param name="specifier"></param>
        public override void AcknowledgementRequest(AcknowledgementRequestSpecifier specifier)
        {
            // The flag is set before the base handles the request, so an UpdateState that runs
            // after that point keeps the window visible.
            lock (_uidRequestLock)
            {
                UiRequestedToUser = true;
            }

            base.AcknowledgementRequest(specifier);

            // The window is shown only after the base class has processed the request.
            _hostActionUiRequestHandler.ShowWindow(ActionClosingNotificationInfo.State);
        }

        /// <summary>
        ///     Invokes the current action for a DelayRequest
        /// </summary>
        /// <param name="specifier"></param>
        public override void DelayRequest(DelayRequestSpecifier specifier)
        {
            // Same order as the other request overrides: mark the flag, delegate to the base
            // class, show the window.
            lock (_uidRequestLock)
            {
                UiRequestedToUser = true;
            }

            base.DelayRequest(specifier);
            _hostActionUiRequestHandler.ShowWindow(ActionClosingNotificationInfo.State);
        }

        /// <summary>
        ///     Invokes the current action for an InfoRequest
        /// </summary>
        /// <param name="specifier"></param>
        public override void InfoRequest(InfoRequestSpecifier specifier)
        {
            lock (_uidRequestLock)
            {
                UiRequestedToUser = true;
            }

            base.InfoRequest(specifier);

            _hostActionUiRequestHandler.ShowWindow(ActionClosingNotificationInfo.State);
        }

        /// <summary>
        ///     Invokes the current action for an InputLocalRequest
        /// </summary>
        /// <param name="specifier"></param>
        public override void InputLocalRequest(InputLocalRequestSpecifier specifier)
        {
            // Local input requests follow the same flag, delegate and show sequence.
            lock (_uidRequestLock)
            {
                UiRequestedToUser = true;
            }

            base.InputLocalRequest(specifier);
            _hostActionUiRequestHandler.ShowWindow(ActionClosingNotificationInfo.State);
        }

        /// <summary>
        ///     Invokes the current action for an InputParameterRequest
        /// </summary>
        /// <param name="specifier"></param>
        public override void InputParameterRequest(InputParameterRequestSpecifier specifier)
        {
            lock (_uidRequestLock)
            {
                UiRequestedToUser = true;
            }

            base.InputParameterRequest(specifier);

            _hostActionUiRequestHandler.ShowWindow(ActionClosingNotificationInfo.State);
        }

        /// <summary>
        ///     Invokes the current action for a SelectionRequest
        /// </summary>
        /// <param name="specifier"></param>
        public override void SelectionRequest(SelectionRequestSpecifier specifier)
        {
            lock (_uidRequestLock)
            {
                UiRequestedToUser = true;
            }

            base.SelectionRequest(specifier);

            _hostActionUiRequestHandler.ShowWindow(ActionClosingNotificationInfo.State);
        }

        /// <summary>
        ///     Invokes the current action for a UidRequest
        /// </summary>
        /// <param name="specifier"></param>
        public override void UidRequest(UidRequestSpecifier specifier)
        {
            // The flag is taken under the lock briefly and released before base.UidRequest runs,
            // so the base call itself is not serialized with UpdateState.
            lock (_uidRequestLock)
            {
                UiRequestedToUser = true;
            }

            base.UidRequest(specifier);
            _hostActionUiRequestHandler.ShowWindow(ActionClosingNotificationInfo.State);
        }

        #region IDiscreetActionViewModel Implementation

        /// <summary>
        ///     Overridden. Updates the State of the ActionViewer (the view and other properties) based on <paramref name="updateStateSpecifier.ActionState"/>
        /// </summary>
        /// <param name="updateStateSpecifier"></param>
        public override void UpdateState(UpdateStateSpecifer updateStateSpecifier)
        {
            lock (_uidRequestLock)
            {
                // Logs the call sequence number so the order of state updates can be followed in
                // the trace output.
                Trace.WriteLine($"UpdateState {updateStateSpecifier.CallSequenceNumber}");

                // The base update runs first, and the window decisions below use whatever state it
                // leaves.
                base.UpdateState(updateStateSpecifier);

                // True when at least one action is still queued after the current one. A null list
                // counts as none.
                var showAction = false;
                if (ActionsToInvoke != null)
                {
                    showAction = ActionsToInvoke.Any();
                }

                switch (updateStateSpecifier.ActionState)
                {
                    case ActionStateEnum.Created:
                    case ActionStateEnum.Running:
                    case ActionStateEnum.Paused:
                        // The window is hidden only between queued actions and only if no request
                        // has been shown. Once a request has been shown, the window stays up.
                        if (showAction && !UiRequestedToUser)
                        {
                            _hostActionUiRequestHandler.HideWindow(ActionClosingNotificationInfo.State);
                        }
                        break;

                    case ActionStateEnum.WaitingForFeedback:
                    case ActionStateEnum.Responding:
                        // States that need the user always bring the window up, whatever is still
                        // queued.
                        _hostActionUiRequestHandler.ShowWindow(ActionClosingNotificationInfo.State);
                        break;

                    case ActionStateEnum.Completed:
                        // More actions remain, so the window is only hidden, not closed, and
                        // ActionClosingNotificationInfo is kept for the final action.
                        if (showAction)
                        {
                            _hostActionUiRequestHandler.HideWindow(ActionClosingNotificationInfo.State);
                            SendResponse(IsActionUserAborted, false);
                        }
                        else
                        {
                            // Last action finished: the window is closed and the callback is given
                            // the current State. Clearing the info afterwards keeps FinishAction
                            // from firing the same callback again.
                            if (ActionClosingNotificationInfo != null)
                            {
                                _hostActionUiRequestHandler.CloseWindow(ActionClosingNotificationInfo.State);
                                ((Action<ActionStateEnum, object>)ActionClosingNotificationInfo.OnClosingCallback).Invoke(State,
                                    ActionClosingNotificationInfo.State);
                                ActionClosingNotificationInfo = null;
                            }

                            SendResponse(IsActionUserAborted, false);
                        }
                        break;

                    case ActionStateEnum.Aborted:
                    case ActionStateEnum.Failed:
                        // Failed is folded into Aborted. ProcessState records
                        // ActionUiRequestUnfulfilled, and the queue is emptied so no further
                        // action starts.
                        State = ActionStateEnum.Aborted;
                        ProcessState = ActionProcessStateEnum.ActionUiRequestUnfulfilled;
                        if (ActionsToInvoke != null)
                        {
                            ActionsToInvoke.Clear();
                        }

                        if (State != ActionStateEnum.Failed && State != ActionStateEnum.Aborted &&
                            State != ActionStateEnum.Closed && State != ActionStateEnum.Completed)
                        {
                            SendResponse(IsActionUserAborted, false);
                        }

                        // The callback receives Aborted as State, because it was set above. This
                        // branch calls no CloseWindow before the callback.
                        if (ActionClosingNotificationInfo != null)
                        {
                            ((Action<ActionStateEnum, object>)ActionClosingNotificationInfo.OnClosingCallback).Invoke(State,
                                ActionClosingNotificationInfo.State);
                            ActionClosingNotificationInfo = null;
                        }
                        break;
                }
            }
        }

        #endregion IDiscreetActionViewModel Implementation

        /// <summary>
        ///     This function notifies the host that it can close the window
        /// </summary>
        protected override void FinishAction()
        {
            // Nulling the info after the call means FinishAction and the closing branches of
            // UpdateState fire a given callback only once between them.
            if (ActionClosingNotificationInfo != null)
            {
                _hostActionUiRequestHandler.CloseWindow(ActionClosingNotificationInfo.State);
                ((Action<ActionStateEnum, object>)ActionClosingNotificationInfo.OnClosingCallback).Invoke(State,
                    ActionClosingNotificationInfo.State);
                ActionClosingNotificationInfo = null;
            }
        }

        /// <summary>
        ///     Updates the ProcessState, IsBusy and State properties depending on <paramref name="state"/>.
        /// </summary>
        /// <param name="state"></param>
        /// <param name="shouldCheckButtonFlags">Whether to check the device button status</param>
        protected override void UpdateStatusFlags(ActionStateEnum state, bool shouldCheckButtonFlags = true)
        {
            // Completed and Aborted are handled here; every other state uses the base rules.
            switch (state)
            {
                case ActionStateEnum.Completed:
                    // IsBusy is cleared only when no items remain. Otherwise processing stays
                    // Ongoing and busy.
                    if (IsItemsToProcessCollectionEmpty())
                    {
                        ProcessState = ActionProcessStateEnum.Created;
                        IsBusy = false;
                    }
                    else
                    {
                        ProcessState = ActionProcessStateEnum.Ongoing;
                    }

                    // A user abort turns a completion into Aborted. For example, Completed with
                    // IsActionUserAborted true leaves State as Aborted.
                    if (IsActionUserAborted)
                    {
                        State = ActionStateEnum.Aborted;
                    }
                    else
                    {
                        State = state;
                    }
                    break;

                case ActionStateEnum.Aborted:
                    // An abort always resets ProcessState to Created and clears IsBusy.
                    ProcessState = ActionProcessStateEnum.Created;
                    IsBusy = false;
                    if (IsActionUserAborted)
                    {
                        State = state;
                    }
                    else
                    {
                        // An abort the user did not request is reported as Completed. Only a user
                        // abort keeps the Aborted state.
                        State = ActionStateEnum.Completed;
                    }
                    break;

                default:
                    // shouldCheckButtonFlags is passed only to the base class; the two cases above
                    // never use it.
                    base.UpdateStatusFlags(state, shouldCheckButtonFlags);

                    break;
            }
        }
    }
}
