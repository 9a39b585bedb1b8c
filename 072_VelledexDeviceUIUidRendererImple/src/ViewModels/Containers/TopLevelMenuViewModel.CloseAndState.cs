/*
 * Implements closing, state refresh, disposal and error-state handling for a top-level menu view
 * model. BeginClose returns an AsyncResult<Status> at once and completes it later. For edit
 * displays, queued work fetches the content's post-edit actions under a lock and passes them to
 * the host services, and the callback records the outcome and completes the result; other nodes
 * run ExecuteActions on a task. The field _exitAndPostEditActionStatus gates the invocation:
 * actions run only while it is Pending, and each completion path moves it to a finished value.
 * EndClose turns the result into a Status, and the refresh and reset calls forward to dynamic
 * child items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Data;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Containers
{
    public partial class TopLevelMenuViewModel : ItemViewModel, IUidRenderer, IPublishing<PublishContentResult, SubscribeToModelGoneResult>, IDynamicItem, IActionStateNotification, IItemViewModelDataInitialization, ISubscribable, IItemBehavior
    {
        #region IUidRenderer Members

        public IAsyncResult BeginClose(AsyncCallback callback, object state)
        {
            // The same result object is the work argument, the invoke state and the return value,
            // so every completion path reaches the caller's EndClose.
            var result = new AsyncResult<Status>(callback, state);
            if (UidBaseNode is IUidEditDisplay)
            {
                QueueWork(result, BgExecuteActions, delegate { });
            }
            else
            {
                _ = Task.Factory.StartNew(async () =>
                {
                    await ExecuteActions(result);
                });
            }

            return result;
        }

        async Task BgPreEditActions()
        {
            // Resetting to Pending is what the check in BgExecuteActions requires before it will
            // invoke post-edit actions again.
            _exitAndPostEditActionStatus = ExitAndPostEditActionExecutionStatus.Pending;
            if (UidBaseNode is IUidEditDisplay)
            {
                await ExecutePostEditActions();
            }
        }

        private void BgExecuteActions(DoWorkEventArgs e)
        {
            // The argument may not be an AsyncResult<Status>, so asyncResult can be null, and
            // every completion below checks for that.
            var asyncResult = e.Argument as AsyncResult<Status>;
            try
            {
                // Holding _executePostEditLockObj keeps the action fetch and the status check together, so two runs
                // cannot both see Pending and invoke twice.
                lock (_executePostEditLockObj)
                {
                    // The cast throws if Content is not edit-display content, and the catch below
                    // turns that into a failed completion.
                    var postactions = ((IUidEditDisplayContent)Content).GetPostEditActionList();
                    if (postactions.Status.IsSuccessful)
                    {
                        var actionList = postactions.ItemsList.Select(r => r.Data).ToList();
                        // When Label is null or empty, the runtime type name is used instead, for
                        // example TopLevelMenuViewModel for this class itself.
                        var specifier = new ClientInvokeActionSpecifier((!string.IsNullOrEmpty(Label) ? Label : GetType().Name),
                            actionList.AsEnumerable(), this, RendererBehavior, true);
                        // With zero actions, or with the status already set to a finished value by
                        // an earlier run, the else branch completes the result at once instead of
                        // invoking.
                        if (actionList.Count > 0 && _exitAndPostEditActionStatus == ExitAndPostEditActionExecutionStatus.Pending)
                        {
                            _cpHostServices.BeginInvokeActions(specifier, OnPostEditActionsInvoked, asyncResult);
                        }
                        else if (asyncResult != null)
                        {
                            _exitAndPostEditActionStatus = ExitAndPostEditActionExecutionStatus.ExecuteFinished;
                            // This immediate completion uses StatusType.Failure with true as its
                            // third argument, while the exception path below passes false.
                            asyncResult.SetAsCompleted(new Status(null, StatusType.Failure, true), null, false);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Because the lock sits inside the try, it has already been released when this
                // handler runs.
                if (asyncResult != null)
                {
                    _exitAndPostEditActionStatus = ExitAndPostEditActionExecutionStatus.ExecutedFinishedWithError;
                    // process failed
                    asyncResult.SetAsCompleted(new Status(null, StatusType.Failure, false), null, false);
                }
            }
        }

        private void OnPostEditActionsInvoked(IAsyncResult ar)
        {
            // This recovers the AsyncResult that BgExecuteActions passed as the invoke state.
            var asyncResult = ar.AsyncState as AsyncResult<Status>;
            try
            {
                // Get the true return value
                var status = _cpHostServices.EndInvokeActions(ar);
                if (status.IsSuccessful)
                {
                    _exitAndPostEditActionStatus = ExitAndPostEditActionExecutionStatus.ExecuteFinished;
                }
                else
                {
                    _exitAndPostEditActionStatus = ExitAndPostEditActionExecutionStatus.ExecutedFinishedWithError;
                    Logger.Log(new TopLevelContainerLogEntry("PreEdit Actions did not end as Completed.",
                        TraceEventType.Information));
                }

                // The IsCompleted check keeps a result that has already been completed from being
                // completed a second time.
                if (asyncResult != null && !asyncResult.IsCompleted)
                {
                    asyncResult.SetAsCompleted(status, null, false);
                }
            }
            catch (Exception)
            {
                // An exception from EndInvokeActions counts as a failed run, both in the stored
                // status and in the completed result.
                _exitAndPostEditActionStatus = ExitAndPostEditActionExecutionStatus.ExecutedFinishedWithError;
                if (asyncResult != null && !asyncResult.IsCompleted)
                {
                    var status = new Status(null, StatusType.Failure, false);
                    asyncResult.SetAsCompleted(status, null, false);
                }
            }
        }

        public Status EndClose(IAsyncResult ar)
        {
            try
            {
                // A result that was not created by BeginClose fails this cast, and like any
                // exception from EndInvoke it becomes a failure status.
                return ((AsyncResult<Status>)ar).EndInvoke();
            }
            catch (Exception)
            {
                // process failed
                return new Status(null, StatusType.Failure, false);
            }
        }
        #endregion

        public void UpdateState(ActionId actionId, ActionStateEnum actionState, ActionTypeEnum actionType, object clientState)
        {
        }

        #region IUidRenderer Members

        public void RefreshState()
        {
            if (ItemList != null)
            {
                // ToList iterates over a snapshot, so changes to ItemList during a child's refresh
                // do not disturb this loop; non-dynamic items are skipped.
                foreach (var itemViewModel in ItemList.ToList())
                {
                    if (itemViewModel is IDynamicItem dynamicItem)
                    {
                        dynamicItem.RefreshState();
                    }
                }
            }
        }
        #endregion

        #region IDynamicItem Members

        public void ResetFlags()
        {
            if (ItemList != null)
            {
                // Same snapshot-and-filter pattern as RefreshState.
                foreach (var itemViewModel in ItemList.ToList())
                {
                    if (itemViewModel is IDynamicItem dynamicItem)
                    {
                        dynamicItem.ResetFlags();
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Disposes the view model
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // A call with disposing false skips both the dispose actions and base.Dispose.
            if (disposing && !_disposed)
            {
                // Dispose actions run on a thread-pool task that is not awaited, and _disposed is set
                // right after, so a second Dispose call does nothing while they may still be
                // running.
                Task.Run(() => BestEffortExecuteDisposeActions()).ConfigureAwait(false);
                _disposed = true;
                base.Dispose(disposing);
            }
        }

        public override void SetErrorState(ErrorState errorState, bool willNotify = true)
        {
            List<ErrorState> errorStates;
            base.ErrorState = errorState;
            if (base.ErrorState == ErrorState.NoError)
            {
                // Clearing the error state drops every stored error state before the level is
                // recomputed; otherwise the stored states in _rootErrors are used.
                errorStates = new List<ErrorState>();
            }
            else
            {
                // ToList passes a separate list to UpdateRootErrors rather than _rootErrors
                // itself.
                errorStates = _rootErrors.ToList();
            }
            UpdateRootErrors(errorStates);
        }
    }
}
