/*
 * Forwards requests to show, hide or close an unsolicited view to the device screen host as
 * messages, passing the caller's host state through unchanged. The handler keeps no state of its
 * own beyond the messenger and logger it is given.
 */
namespace Velledex.DeviceScreens.Common
{
    using Velledex.DeviceScreens.Common.Interfaces;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.DeviceUI.Actions.Interfaces;
using System;

    public class DeviceScreenUnsolicitedActionUiRequestHandler : IActionUiRequestHandler
    {
        private readonly ILogger _logger;
        private readonly IDeviceMessenger _messenger;

        /// <summary>
        /// Both dependencies are required, so a missing one fails at construction rather than at
        /// the first window request.
        /// </summary>
        public DeviceScreenUnsolicitedActionUiRequestHandler(IDeviceMessenger messenger, ILogger logger)
        {
            if(messenger == null)
            {
                throw new ArgumentNullException("messenger");
            }
            if(logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            this._messenger = messenger;
            this._logger = logger;
        }

        /// <summary>
        /// Each of the three window methods differs only in the message type, so the host tells
        /// show, hide and close apart by that value alone.
        /// </summary>
        public void ShowWindow(object hostState)
        {
            _messenger.Send(MessengerName.DeviceScreenHost, MessageType.ShowUnsolicitedView, hostState); 
        }

        public void HideWindow(object hostState)
        {
            _messenger.Send(MessengerName.DeviceScreenHost, MessageType.HideUnsolicitedView, hostState);
        }

        public void CloseWindow(object hostState)
        {
            _messenger.Send(MessengerName.DeviceScreenHost, MessageType.CloseUnsolicitedView, hostState);
        }
    }
}
