using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Specifiers;
using Velledex.CCS.Common.Actions;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.ViewModels;
using Velledex.DeviceScreens.ViewModel.ContentViewModel;
using Velledex.DeviceUI.Actions.Bootstrapping;
using Velledex.DeviceUI.Actions.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.UtilityViewModel
{
    /// <summary>
    /// This class implements callback functions for unsolicited UI reception.
    /// This is used for background unsolicited UI reception. The functions in this class
    /// are called by CCS based on unsolicited UI received from the device.
    /// </summary>
    public class UnsolicitedUiCallbackForwarder : IActionRequestCallback, IUnsolicitedUiCallbackForwarder, IMessengerMember, IDisposable
    {
        #region Private Fields

        private readonly ILogger _logger;
        /// <summary>
        /// One screen per running action, keyed by ActionId. Entries are added by
        /// GetUidActionContentViewModelForActionId and removed only when UpdateState reports a
        /// finished action.
        /// </summary>
        private readonly ConcurrentDictionary<ActionId, UidActionContentViewModel> _actionActionIdMap = new ConcurrentDictionary<ActionId, UidActionContentViewModel>();
        /// <summary>
        /// Shared by every callback so that lookup, creation and forwarding for one action run as
        /// one step even when the device raises requests on several threads.
        /// </summary>
        private readonly object _forwardUiRequestCallLockObject = new object();
        private readonly string _label;
        private readonly IDeviceScreenErrorHandler _hostErrorHandler;
        private readonly ISaveCancelServices _saveCancelServices;
        private readonly IActionBootstrapper _unsolicitedUiActionBootstrapper;

        #endregion Private Fields

        #region IUnsolicitedUiCallbackForwarder Implementation

        /// <summary>
        /// IUnsolicitedUiCallbackForwarder.RendererBootstrapper Implementation
        /// </summary>
        public IRendererBootstrapper RendererBootstrapper { get; private set; }

        /// <summary>
        /// IUnsolicitedUiCallbackForwarder.RendererBehavior Implementation</summary>
        public IRendererBehavior RendererBehavior { get; set; }
        #endregion IUnsolicitedUiCallbackForwarder Implementation

        #region Creation

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="label"></param>
        /// <param name="deviceMessenger"></param>
        /// <param name="hostErrorHandler"></param>
        /// <param name="bootstrapper"></param>
        /// <param name="logger"></param>
        /// <param name="saveCancelServices"></param>
        /// <param name="rendererBehavior"></param>
        /// <param name="eventAggregator"></param>
        public UnsolicitedUiCallbackForwarder(string label, IDeviceMessenger deviceMessenger, IDeviceScreenErrorHandler hostErrorHandler, IRendererBootstrapper bootstrapper,
            ILogger logger, ISaveCancelServices saveCancelServices, IRendererBehavior rendererBehavior, IEventAggregator eventAggregator)
        {
            // Only the logger is checked; the other arguments are stored as given.
            if (logger == null)
                throw new ArgumentNullException("logger");
            this._label = label;
            RendererBootstrapper = bootstrapper;
            RendererBehavior = rendererBehavior;
            this._logger = logger;
            Messenger = deviceMessenger;
            _hostErrorHandler = hostErrorHandler;
            _saveCancelServices = saveCancelServices;

            // Registration comes first so the forwarder can be reached by MemberName before any
            // callback fires; Dispose undoes it.
            Messenger.Register(this);
            // The request handler and the bootstrapper built from it are shared by every screen
            // this forwarder creates.
            var deviceScreenUnsolicitedActionUiRequestHandler = new DeviceScreenUnsolicitedActionUiRequestHandler(Messenger, this._logger);
            _unsolicitedUiActionBootstrapper = new UnsolicitedUiActionBootstrapper(deviceScreenUnsolicitedActionUiRequestHandler, null, logger, eventAggregator);
        }
        #endregion Creation


        #region IActionRequestCallback Implementation


        /// <summary>
        /// AcknowledgementRequest callback function implementation.
        /// </summary>
        /// <param name="specifier">Acknowledgement request specifier</param>
        /// <remarks>This function is called upon AcknowledgementRequest by CCS.</remarks>
        public void AcknowledgementRequest(AcknowledgementRequestSpecifier specifier)
        {
            // Acknowledgement requests, like every request type below, open a screen for an
            // unknown action before forwarding, so the user sees requests the device raises
            // without a prior call.
            lock (_forwardUiRequestCallLockObject)
            {
                UidActionContentViewModel uidActionContentViewModel = GetUidActionContentViewModelForActionId(specifier.ActionId);

                // A screen whose DeviceScreenActionViewModel is not set yet drops the request
                // instead of throwing.
                if (uidActionContentViewModel != null &&
                    uidActionContentViewModel.DeviceScreenActionViewModel != null)
                {
                    uidActionContentViewModel.DeviceScreenActionViewModel.AcknowledgementRequest(specifier);
                }
            }
        }

        /// <summary>
        /// DelayRequest callback function implementation.
        /// </summary>
        /// <param name="specifier">Delay request specifier</param>
        /// <remarks>This function is called upon DelayRequest by CCS.</remarks>
        public void DelayRequest(DelayRequestSpecifier specifier)
        {
            // Same pattern as AcknowledgementRequest: find or create the action's screen under the
            // lock, then forward.
            lock (_forwardUiRequestCallLockObject)
            {
                UidActionContentViewModel uidActionContentViewModel = GetUidActionContentViewModelForActionId(specifier.ActionId);

                if (uidActionContentViewModel != null &&
                    uidActionContentViewModel.DeviceScreenActionViewModel != null)
                {
                    uidActionContentViewModel.DeviceScreenActionViewModel.DelayRequest(specifier);
                }
            }
        }

        /// <summary>
        /// InfoRequest callback function implementation.
        /// </summary>
        /// <param name="specifier">Info request specifier</param>
        /// <remarks>This function is called upon InfoRequest by CCS</remarks>
        public void InfoRequest(InfoRequestSpecifier specifier)
        {
            // Same pattern as AcknowledgementRequest: find or create the action's screen under the
            // lock, then forward.
            lock (_forwardUiRequestCallLockObject)
            {
                UidActionContentViewModel uidActionContentViewModel = GetUidActionContentViewModelForActionId(specifier.ActionId);

                if (uidActionContentViewModel != null &&
                    uidActionContentViewModel.DeviceScreenActionViewModel != null)
                {
                    uidActionContentViewModel.DeviceScreenActionViewModel.InfoRequest(specifier);
                }
            }
        }

        /// <summary>
        /// InputLocalRequest callback function implementation.
        /// </summary>
        /// <param name="specifier">Input local request specifier</param>
        /// <remarks>This function is called upon InputLocalRequest by CCS</remarks>
        public void InputLocalRequest(InputLocalRequestSpecifier specifier)
        {
            // Same pattern as AcknowledgementRequest: find or create the action's screen under the
            // lock, then forward.
            lock (_forwardUiRequestCallLockObject)
            {
                UidActionContentViewModel uidActionContentViewModel = GetUidActionContentViewModelForActionId(specifier.ActionId);

                if (uidActionContentViewModel != null &&
                    uidActionContentViewModel.DeviceScreenActionViewModel != null)
                {
                    uidActionContentViewModel.DeviceScreenActionViewModel.InputLocalRequest(specifier);
                }
            }
        }

        /// <summary>
        /// InputParameterRequest callback function implementation.
        /// </summary>
        /// <param name="specifier">Input parameter request object</param>
        /// <remarks>This function is called upon InputParameterRequest by CCS</remarks>
        public void InputParameterRequest(InputParameterRequestSpecifier specifier)
        {
            // Same pattern as AcknowledgementRequest: find or create the action's screen under the
            // lock, then forward.
            lock (_forwardUiRequestCallLockObject)
            {
                UidActionContentViewModel uidActionContentViewModel = GetUidActionContentViewModelForActionId(specifier.ActionId);

                if (uidActionContentViewModel != null &&
                    uidActionContentViewModel.DeviceScreenActionViewModel != null)
                {
                    uidActionContentViewModel.DeviceScreenActionViewModel.InputParameterRequest(specifier);
                }
            }
        }

        /// <summary>
        /// SelectionRequest callback function implementation.
        /// </summary>
        /// <param name="specifier">Selection request specifier</param>
        /// <remarks>This function is called upon SelectionRequest by CCS</remarks>
        public void SelectionRequest(SelectionRequestSpecifier specifier)
        {
            // Same pattern as AcknowledgementRequest: find or create the action's screen under the
            // lock, then forward.
            lock (_forwardUiRequestCallLockObject)
            {
                UidActionContentViewModel uidActionContentViewModel = GetUidActionContentViewModelForActionId(specifier.ActionId);

                if (uidActionContentViewModel != null &&
                    uidActionContentViewModel.DeviceScreenActionViewModel != null)
                {
                    uidActionContentViewModel.DeviceScreenActionViewModel.SelectionRequest(specifier);
                }
            }
        }

        /// <summary>
        /// UidRequest callback function implementation.
        /// </summary>
        /// <param name="specifier">Uid request specifier</param>
        /// <remarks>This function is called upon UidRequest by CCS</remarks>
        public void UidRequest(UidRequestSpecifier specifier)
        {
            // Same pattern as AcknowledgementRequest: find or create the action's screen under the
            // lock, then forward.
            lock (_forwardUiRequestCallLockObject)
            {
                UidActionContentViewModel uidActionContentViewModel = GetUidActionContentViewModelForActionId(specifier.ActionId);

                if (uidActionContentViewModel != null &&
                    uidActionContentViewModel.DeviceScreenActionViewModel != null)
                {
                    uidActionContentViewModel.DeviceScreenActionViewModel.UidRequest(specifier);
                }
            }
        }

        /// <summary>
        /// UpdateState callback function implementation.
        /// </summary>
        /// <param name="updateStateSpecifer">Update state specifier</param>
        /// <remarks>This function is called upon UpdateState by CCS</remarks>
        public void UpdateState(UpdateStateSpecifer updateStateSpecifer)
        {
            // The same lock as the request callbacks serializes state changes with request
            // forwarding, so a request can't reach a screen while its action is being removed from
            // the map.
            lock (_forwardUiRequestCallLockObject)
            {
                UidActionContentViewModel uidActionContentViewModel = null;
                bool actionIdNotCached = !_actionActionIdMap.TryGetValue(updateStateSpecifer.ActionId, out uidActionContentViewModel);

                // Done, Error and Aborted are the only states treated as the end of an action; any
                // other state keeps or opens a screen.
                bool isActionFinished = updateStateSpecifer.ActionState == ActionStateEnum.Completed ||
                                        updateStateSpecifer.ActionState == ActionStateEnum.Error ||
                                        updateStateSpecifer.ActionState == ActionStateEnum.Aborted;

                // A finish state for an action with no screen opens nothing, so a late Done, Error
                // or Aborted never shows an empty screen.
                if (actionIdNotCached && !isActionFinished)
                {
                    // The screen starts with an empty action list because the device, not the
                    // user, started the action.
                    uidActionContentViewModel = new UnsolicitedUidActionScreenContentContentViewModel(updateStateSpecifer.ActionId, this._label, new List<IActionBase>().AsEnumerable(), RendererBootstrapper, _hostErrorHandler, _logger, Messenger, _saveCancelServices,
                     _unsolicitedUiActionBootstrapper, RendererBehavior, null);
                    _actionActionIdMap.TryAdd(updateStateSpecifer.ActionId, uidActionContentViewModel);
                    Messenger.Send(MessengerName.UtilityMenu, MessageType.ShowScreenMessage, uidActionContentViewModel);
                }

                if (isActionFinished)
                {
                    // TryRemove overwrites uidActionContentViewModel, so a finished action that
                    // was cached still gets its final state forwarded below, while a finished
                    // action that was never cached leaves it null and nothing is forwarded or
                    // shown.
                    _actionActionIdMap.TryRemove(updateStateSpecifer.ActionId, out uidActionContentViewModel);
                }

                if (uidActionContentViewModel != null &&
                    uidActionContentViewModel.DeviceScreenActionViewModel != null)
                {
                    // Like the request callbacks, this checks
                    // DeviceScreenActionViewModel for null before forwarding.
                    uidActionContentViewModel.DeviceScreenActionViewModel.UpdateState(updateStateSpecifer);
                }
            }
        }

        #endregion IActionRequestCallback Implementation


        /// <summary>
        /// This function gets the content UIDViewModel for the associated actionId
        /// </summary>
        /// <param name="actionId"></param>
        /// <returns>UIDViewModel associated with the actionId</returns>
        private UidActionContentViewModel GetUidActionContentViewModelForActionId(ActionId actionId)
        {
            UidActionContentViewModel uidActionContentViewModel;

            // The first request for an unknown ActionId creates the screen, caches it, and asks
            // the utility menu to show it; later requests with that ActionId reuse the cached
            // screen.
            if (!_actionActionIdMap.TryGetValue(actionId, out uidActionContentViewModel))
            {
                uidActionContentViewModel =
                    new UnsolicitedUidActionScreenContentContentViewModel(actionId, this._label, new List<IActionBase>().AsEnumerable(), RendererBootstrapper, _hostErrorHandler, _logger, Messenger, _saveCancelServices,
                        _unsolicitedUiActionBootstrapper, RendererBehavior, null);
                // TryAdd can't fail here because every caller holds
                // _forwardUiRequestCallLockObject, so no other thread adds the same key between
                // the lookup and this call.
                _actionActionIdMap.TryAdd(actionId, uidActionContentViewModel);

                // The screen is cached before it is sent, so a request for the same action raised
                // while the menu shows it finds this instance instead of creating a second one.
                Messenger.Send(MessengerName.UtilityMenu, MessageType.ShowScreenMessage, uidActionContentViewModel);
            }

            return uidActionContentViewModel;
        }

        #region IDisposable Implementation

        /// <summary>
        /// Dispose function to implement IDisposable
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Dispose all Disposable resources hold inside this viewmodel
        /// </summary>
        /// <param name="isDisposing"></param>
        private void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                // The null-conditional call keeps Dispose from throwing if Messenger was cleared
                // through its public setter; calling Dispose twice only unregisters twice.
                Messenger?.Unregister(this);
            }
        }

        #endregion IDisposable Implementation

        #region IMessengerMember Implementation

        /// <summary>
        /// IMessengerMember.MemberName implementation
        /// </summary>
        public MessengerName MemberName { get { return MessengerName.UnsolicitedUiCallbackForwarder; } }

        /// <summary> 
        /// IMessengerMember.Messenger implementation
        /// </summary>
        public IDeviceMessenger Messenger { get; set; }

        /// <summary>
        /// IMessengerMember.Receive implementation
        /// </summary>
        public void Receive(MessageType type, object message)
        { }

        #endregion IMessengerMember Implementation

    }
}
