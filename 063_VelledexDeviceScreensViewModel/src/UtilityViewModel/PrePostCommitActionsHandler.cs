using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Common.Logging;
using Velledex.DeviceScreens.Common.Messages;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
namespace Velledex.DeviceScreens.ViewModel.UtilityViewModel
{
    /// <summary>
    /// Executes the given pre or post commit actions of the device (in slot).
    /// </summary>
    public class PrePostCommitActionsHandler : IActionStateNotification
    {
        #region members

        /// <summary>
        /// For message sending.
        /// </summary>
        private readonly IDeviceMessenger m_deviceMessenger;

        /// <summary>
        /// For logging.
        /// </summary>
        private readonly ILogger m_logger;

        #endregion

        #region methods

        /// <summary>
        /// Initializes an instance of the <see cref="PrePostCommitActionsHandler"/> class.
        /// </summary>
        /// <param name="logger">For logging.</param>
        /// <param name="messenger">For message sending.</param>
        public PrePostCommitActionsHandler(ILogger logger, IDeviceMessenger messenger)
        {
            m_logger = logger;
            m_deviceMessenger = messenger;
        }

        /// <summary>
        /// Executes the given pre commit actions.
        /// </summary>
        /// <param name="actionNames">The names of the actions to execute.</param>
        /// <param name="editableNodeModelHandler">The node model handler.</param>
        /// <param name="subwindowContent">The <see cref="IContent"/> wich hosts the subscreen.</param>
        public TaskCompletionSource<bool> ExecutePreCommitActions(List<string> actionNames, IEditableNodeModelHandler editableNodeModelHandler, IContent subwindowContent)
        {
            // Data not sourced from the device has no commit actions to run, so an already
            // completed source with true is returned, and nothing is fetched or sent.
            if (editableNodeModelHandler.NodeDetails.NodeViewDataSource != ViewDataSource.Online)
            {
                var tcs = new TaskCompletionSource<bool>();
                tcs.SetResult(true);

                return tcs;
            }

            // Actions are looked up by name on the device view; each item carries its own status,
            // so one failed lookup does not stop the others.
            var commitActions = editableNodeModelHandler.DeviceView.GetActions(actionNames);
            var actions = new List<IAction>();
            commitActions.ItemsList.ForEach(
                (action) =>
                    {
                        // Only successfully fetched actions are passed on. If every lookup fails,
                        // an empty list is still sent to the action runner.
                        if (action.Status.IsSuccessful)
                        {
                            actions.Add(action.Data);
                        }
                        else
                        {
                            // A failed lookup is only logged, with the node system id and the item
                            // status. The remaining actions still run and the overall result does
                            // not reflect the skipped ones.
                            var errorMessage = new DeviceScreenLogEntry(editableNodeModelHandler.NodeDetails.NodeSystemId, "Failed to get a pre-commit action.", new List<string> { "PrePostCommitActionsExecutor" }, TraceEventType.Error);
                            errorMessage.ExtendedProperties.Add("Status", action.Status);
                            m_logger.Log(errorMessage);
                        }
                    });

            // Build the specifier for invoking the pre-commit actions on the client.
            var clientInvokeActionSpecifier = new ClientInvokeActionSpecifier(DeviceScreenResource.PreCommitActionsTitle, actions, this, editableNodeModelHandler.RendererBehavior, true);

            // Send the message.
            var tcsPre = new TaskCompletionSource<bool>();
            // The completion source travels as the async state. PreActionsRequestCompleted casts
            // AsyncState back to TaskCompletionSource<bool>, so both must keep this type.
            var asyncResultPre = new AsyncResult<CCS.Common.Status.Status>(this.PreActionsRequestCompleted, tcsPre);
            var actionMessagePre = new UidActionMessage { RendererBootstrapper = editableNodeModelHandler.RendererBootstrapper, ClientInvokeActionSpecifier = clientInvokeActionSpecifier, AsyncResult = asyncResultPre, SubWindowContent = subwindowContent };
            // Execution is handed to the arbitrator messenger. The returned source completes only
            // when the callback runs, so callers must await its Task rather than read a result
            // now.
            this.m_deviceMessenger.Send(MessengerName.ArbitratorMessenger, MessageType.ExecuteClientAction, actionMessagePre);

            // Wait for synchronous execution of action.
            return tcsPre;
        }

        /// <summary>
        /// Executes the given post commit actions.
        /// </summary>
        /// <param name="actionNames">The names of the actions to execute.</param>
        /// <param name="editableNodeModelHandler">The node model handler.</param>
        /// <param name="subwindowContent">The <see cref="IContent"/> wich hosts the subscreen.</param>
        public TaskCompletionSource<bool> ExecutePostCommitActions(List<string> actionNames, IEditableNodeModelHandler editableNodeModelHandler, IContent subwindowContent)
        {
            // Data not sourced from the device has no commit actions to run, so an already
            // completed source with true is returned, and nothing is fetched or sent.
            if (editableNodeModelHandler.NodeDetails.NodeViewDataSource != ViewDataSource.Online)
            {
                var tcs = new TaskCompletionSource<bool>();
                tcs.SetResult(true);

                return tcs;
            }

            var commitActions = editableNodeModelHandler.DeviceView.GetActions(actionNames);
            var actions = new List<IAction>();
            commitActions.ItemsList.ForEach(
                (action) =>
                {
                    // Only successfully fetched actions are passed on. If every lookup fails, an
                    // empty list is still sent to the action runner.
                    if (action.Status.IsSuccessful)
                    {
                        actions.Add(action.Data);
                    }
                    else
                    {
                        // A failed lookup is only logged, with the node system id and the item
                        // status. The remaining actions still run.
                        var errorMessage = new DeviceScreenLogEntry(editableNodeModelHandler.NodeDetails.NodeSystemId, "Failed to get a post-commit action.", new List<string> { "PrePostCommitActionsExecutor" }, TraceEventType.Error);
                        errorMessage.ExtendedProperties.Add("Status", action.Status);
                        m_logger.Log(errorMessage);
                    }
                });

            // Build the specifier for invoking the post-commit actions on the client.
            var clientInvokeActionSpecifier = new ClientInvokeActionSpecifier(DeviceScreenResource.PostCommitActionsTitle, actions, this, editableNodeModelHandler.RendererBehavior, true);

            // Send the message.
            var tcsPre = new TaskCompletionSource<bool>();
            // PostActionsRequestCompleted reads this source back from AsyncState, so the state
            // type must stay TaskCompletionSource<bool>.
            var asyncResultPre = new AsyncResult<CCS.Common.Status.Status>(this.PostActionsRequestCompleted, tcsPre);
            var actionMessagePre = new UidActionMessage { RendererBootstrapper = editableNodeModelHandler.RendererBootstrapper, ClientInvokeActionSpecifier = clientInvokeActionSpecifier, AsyncResult = asyncResultPre, SubWindowContent = subwindowContent };
            // The returned source completes only when PostActionsRequestCompleted runs.
            this.m_deviceMessenger.Send(MessengerName.ArbitratorMessenger, MessageType.ExecuteClientAction, actionMessagePre);

            // Wait for synchronous execution of action.
            return tcsPre;
        }

        /// <summary>
        /// Notifies when the commit actions have completed.
        /// </summary>
        /// <param name="asyncResult">The result of the asynchronous operation.</param>
        private void PostActionsRequestCompleted(IAsyncResult asyncResult)
        {
            // EndInvoke yields the combined status of the whole action run, not a per-action
            // result.
            var status = ((AsyncResult<CCS.Common.Status.Status>)asyncResult).EndInvoke();
            var tcs = (TaskCompletionSource<bool>)asyncResult.AsyncState;

            // Check for failures that are not aborts.
            if (!status.IsSuccessful && (ActionStateEnum)status.StatusData != ActionStateEnum.Aborted)
            {
                // StatusData is cast to ActionStateEnum only after IsSuccessful is false, because
                // the && short-circuits. A successful status never reaches the cast.
                var errorMessage = new DeviceScreenLogEntry("One or more post-commit actions could not be completed.", TraceEventType.Error);
                errorMessage.ExtendedProperties.Add("Status", status);
                m_logger.Log(errorMessage);
                // Each path sets the result exactly once and returns; a second SetResult on the
                // same source throws InvalidOperationException.
                tcs.SetResult(false);
                return;
            }

            // If at least one post-commit action was aborted, log it as information only and report that the actions did not complete.
            if (!status.IsSuccessful && (ActionStateEnum)status.StatusData == ActionStateEnum.Aborted)
            {
                // An abort still yields false, the same as a failure. Only the log severity
                // differs: Information instead of Error.
                var errorMessage = new DeviceScreenLogEntry("One or more post-commit actions were aborted.", TraceEventType.Information);
                errorMessage.ExtendedProperties.Add("Status", status);
                m_logger.Log(errorMessage);
                tcs.SetResult(false);
                return;
            }

            // Send the result back to the devicescreenviewmodel.
            tcs.SetResult(true);
        }

        /// <summary>
        /// Notifies when the pre-commit actions have completed.
        /// </summary>
        /// <param name="asyncResult">The result of the asynchronous operation.</param>
        private void PreActionsRequestCompleted(IAsyncResult asyncResult)
        {
            // EndInvoke yields the combined status of the whole action run, not a per-action
            // result.
            var status = ((AsyncResult<CCS.Common.Status.Status>)asyncResult).EndInvoke();
            var tcs = (TaskCompletionSource<bool>)asyncResult.AsyncState;

            // Check for failures that are not aborts.
            if (!status.IsSuccessful && (ActionStateEnum)status.StatusData != ActionStateEnum.Aborted)
            {
                // StatusData is cast to ActionStateEnum only after IsSuccessful is false, because
                // the && short-circuits.
                var errorMessage = new DeviceScreenLogEntry("One or more pre-commit actions could not be completed.", TraceEventType.Error);
                errorMessage.ExtendedProperties.Add("Status", status);
                m_logger.Log(errorMessage);
                // Each path sets the result exactly once and returns, since a second SetResult
                // throws.
                tcs.SetResult(false);
                return;
            }

            // If at least one pre-commit action was aborted, log it as information only and report that the actions did not complete.
            if (!status.IsSuccessful && (ActionStateEnum)status.StatusData == ActionStateEnum.Aborted)
            {
                // An abort still yields false, so the caller treats it like a failure; only the
                // log severity is Information.
                var errorMessage = new DeviceScreenLogEntry("One or more pre-commit actions were aborted.", TraceEventType.Information);
                errorMessage.ExtendedProperties.Add("Status", status);
                m_logger.Log(errorMessage);
                tcs.SetResult(false);
                return;
            }

            // Send the result back to the devicescScreenviewmodel.
            tcs.SetResult(true);
        }

        /// <summary>
        /// Updates the state of an action.
        /// </summary>
        /// <param name="actionId">The action id.</param>
        /// <param name="actionState">The action state.</param>
        /// <param name="actionType">The action type.</param>
        /// <param name="clientState">The client state.</param>
        public void UpdateState(ActionId actionId, ActionStateEnum actionState, ActionTypeEnum actionType, object clientState)
        {
            /* We actually no need to take action in case of an update event of actions. Hence, just overriding the method for no use. */
        }

        #endregion
    }
}
