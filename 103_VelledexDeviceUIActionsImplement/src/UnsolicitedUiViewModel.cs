/*
 * A view model that drives a host-owned window for an action the user did not start. It opens the
 * window whenever a request needs the user, and shows, hides or closes it as state updates arrive.
 * Each request override stores the first action id it sees, lets the base class handle the
 * request, marks that the user was asked, and shows the window for that request's action id.
 * UpdateState picks the window call from the new state and whether the user was asked, then hands
 * the update to the base class. FinishAction closes the window for the stored id and runs the
 * closing callback at most once.
 */
using System.Collections.Generic;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Specifiers;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.Actions.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.Actions.Implementation.ViewModels
{
    public class UnsolicitedUiViewModel : UserActionViewModel
    {
        /// <summary>
        /// Set to true after any request reaches the user; nothing in this class clears it, so from
        /// then on every state update keeps the window visible.
        /// </summary>
        protected bool UiRequestedToUser;

        /// <summary>
        /// Serializes UpdateState calls with each other; the request overrides do not take this
        /// lock.
        /// </summary>
        private readonly object _mutex = new object();
        private readonly IActionUiRequestHandler _actionUiRequestHandler;
        /// <summary>
        /// Holds the first action id seen by any request or update; later ids never replace it.
        /// FinishAction closes the window for this id.
        /// </summary>
        private ActionId _actionId;

        public UnsolicitedUiViewModel(string label, ILogger logger, IEnumerable<IActionBase> uidActions,
            IActionItemFactory actionItemFactory, IActionUiRequestHandler hostActionUiRequestHandler, IEventAggregator eventAggregator)
            : base(label, logger, uidActions, actionItemFactory, eventAggregator)
        {
            _actionUiRequestHandler = hostActionUiRequestHandler;
        }

        /// <summary>
        /// Every request override below follows the same pattern; only the base method it forwards
        /// to differs.
        /// </summary>
        public override void AcknowledgementRequest(AcknowledgementRequestSpecifier specifier)
        {
            if(_actionId == null)
            {
                _actionId = specifier.ActionId;
            }

            base.AcknowledgementRequest(specifier);
            // Set only after the base call returns, so the flag is still false while the base
            // class handles the request.
            UiRequestedToUser = true;
            _actionUiRequestHandler.ShowWindow(specifier.ActionId);
        }
        public override void DelayRequest(DelayRequestSpecifier specifier)
        {
            if(_actionId == null)
            {
                _actionId = specifier.ActionId;
            }

            base.DelayRequest(specifier);
            UiRequestedToUser = true;
            _actionUiRequestHandler.ShowWindow(specifier.ActionId);
        }
        public override void InfoRequest(InfoRequestSpecifier specifier)
        {
            if(_actionId == null)
            {
                _actionId = specifier.ActionId;
            }

            base.InfoRequest(specifier);
            UiRequestedToUser = true;
            _actionUiRequestHandler.ShowWindow(specifier.ActionId);
        }
        public override void InputLocalRequest(InputLocalRequestSpecifier specifier)
        {
            if(_actionId == null)
            {
                _actionId = specifier.ActionId;
            }

            base.InputLocalRequest(specifier);
            UiRequestedToUser = true;
            _actionUiRequestHandler.ShowWindow(specifier.ActionId);
        }
        public override void InputParameterRequest(InputParameterRequestSpecifier specifier)
        {
            if(_actionId == null)
            {
                _actionId = specifier.ActionId;
            }

            base.InputParameterRequest(specifier);
            UiRequestedToUser = true;
            _actionUiRequestHandler.ShowWindow(specifier.ActionId);
        }
        public override void SelectionRequest(SelectionRequestSpecifier specifier)
        {
            if(_actionId == null)
            {
                _actionId = specifier.ActionId;
            }

            base.SelectionRequest(specifier);
            UiRequestedToUser = true;
            _actionUiRequestHandler.ShowWindow(specifier.ActionId);
        }

        public override void UidRequest(UidRequestSpecifier specifier)
        {
            if(_actionId == null)
            {
                _actionId = specifier.ActionId;
            }

            base.UidRequest(specifier);
            UiRequestedToUser = true;
            _actionUiRequestHandler.ShowWindow(specifier.ActionId);
        }

        public override void UpdateState(UpdateStateSpecifer updateStateSpecifier)
        {
            lock (_mutex)
            {
                if(_actionId == null)
                {
                    _actionId = updateStateSpecifier.ActionId;
                }

                // The window call depends on the state and on UiRequestedToUser; states not listed
                // make no window call but still reach the base class below.
                switch (updateStateSpecifier.ActionState)
                {
                    case ActionStateEnum.Completed:
                    case ActionStateEnum.Failed:
                    case ActionStateEnum.Cancelled:
                        // For a finished action the user has already interacted with, the window
                        // stays shown so the outcome is visible; otherwise the response is sent
                        // and the window closed directly. The two branches also report different
                        // process states.
                        if (UiRequestedToUser)
                        {
                            ProcessState = ActionProcessStateEnum.ActionRequested;
                            SendResponse(IsActionUserAborted, false);
                            _actionUiRequestHandler.ShowWindow(updateStateSpecifier.ActionId);
                        }
                        else
                        {
                            ProcessState = ActionProcessStateEnum.ActionSubmissionAcknowledged;
                            SendResponse(IsActionUserAborted, false);
                            _actionUiRequestHandler.CloseWindow(updateStateSpecifier.ActionId);
                        }
                        break;
                    case ActionStateEnum.Running:
                    case ActionStateEnum.Queued:
                    case ActionStateEnum.PendingComplete:
                        // For example, a Queued update before any request hides the window, but
                        // after an InfoRequest it shows it.
                        if (UiRequestedToUser)
                        {
                            _actionUiRequestHandler.ShowWindow(updateStateSpecifier.ActionId);
                        }
                        else
                        {
                            // This hide targets the window for the update's ActionId.
                            _actionUiRequestHandler.HideWindow(updateStateSpecifier.ActionId);
                        }
                        break;
                    // These states always show the window, whether or not the user was asked
                    // before.
                    case ActionStateEnum.Paused:
                    case ActionStateEnum.WaitingForFeedback:
                        _actionUiRequestHandler.ShowWindow(updateStateSpecifier.ActionId);
                        break;
                }

                // Common actions handling
                base.UpdateState(updateStateSpecifier);
            }
        }

        protected override void FinishAction()
        {
            // Uses the stored first id, not the id of the latest update.
            _actionUiRequestHandler.CloseWindow(_actionId);
            if (ActionClosingNotificationInfo != null)
            {
                ActionClosingNotificationInfo.OnClosingCallback(State, _actionId);
                // Cleared after the call so a second FinishAction does not invoke the callback
                // again.
                ActionClosingNotificationInfo = null;
            }
        }
    }
}
