/*
 * Forwards discreet-action window requests to the device screen host through the device messenger.
 * Show, hide and close each send one message addressed to DeviceScreenHost with the matching
 * message type, passing the caller's hostState along untouched. Nothing is kept between calls; the
 * constructor only checks and stores its two dependencies.
 */
using System;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceUI.Actions.Interfaces;

namespace Velledex.DeviceScreens.Common
{
    /// <summary>
    ///     Request handler for discreet action messages
    /// </summary>
    public class DeviceScreenDiscreetActionUiRequestHandler : IActionUiRequestHandler
    {
        #region Instance Variables
        
        private readonly ILogger _logger;
        private readonly IDeviceMessenger _deviceMessenger;

        #endregion

        #region Constructor

        public DeviceScreenDiscreetActionUiRequestHandler(IDeviceMessenger messenger, ILogger logger)
        {
            if (messenger == null)
            {
                throw new ArgumentNullException("messenger");
            }

            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            _deviceMessenger = messenger;
            _logger = logger;
        }

        #endregion

        #region IActionUiRequestHandler Members

        public void ShowWindow(object hostState)
        {
            // hostState is not checked here, so a null value is sent as it is.
            _deviceMessenger.Send(MessengerName.DeviceScreenHost, MessageType.ShowDiscreetActionView, hostState);
        }

        public void HideWindow(object hostState)
        {
            _deviceMessenger.Send(MessengerName.DeviceScreenHost, MessageType.HideDiscreetActionView, hostState);
        }

        public void CloseWindow(object hostState)
        {
            _deviceMessenger.Send(MessengerName.DeviceScreenHost, MessageType.CloseDiscreetActionView, hostState);
        }

        #endregion
    }
}
