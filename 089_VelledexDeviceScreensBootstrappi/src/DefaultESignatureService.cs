using System.Diagnostics;
using System.Windows;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Common.Logging;
using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceScreens.Bootstrapping
{
    /// <summary>
    /// This class provides the default E-Signature service for the purpose of bootstrapping.
    /// Supplying this version of e-signature service in the clients that do not intend to use e-signature feature will ensure that no changes are 
    /// required to be made once e-signature requirement is made mandatory for such client.
    /// </summary>
    public class DefaultESignatureService : IElectronicSignatureService
    {
        /// <summary>
        /// Logging of the default E-Signature service
        /// </summary>
        private readonly ILogger _logger;

        /// <summary>
        /// E-Signature message of the default E-Signature service
        /// </summary>
        private readonly string _eSignatureMessage = null;

        /// <summary>
        /// Initializes the default E-Signature service
        /// </summary>
        public DefaultESignatureService(ILogger logger)
        {
            // The logger is not null-checked here; a null logger fails only later, when ShowHelp
            // or ShowESignatureDialog logs.
            this._logger = logger;
        }

        /// <summary>
        /// Gets the E-Signature message
        /// </summary>
        public string ESignatureMessage
        {
            // Always null, since the field is never assigned; callers must handle a null message.
            get { return _eSignatureMessage; }
        }

        /// <summary>
        /// Returns whether the E-Signature pop up dialog/prompt should be displayed or not
        /// </summary>
        public bool ShouldDisplayESignature()
        {
            // Always false, so screens that check this first skip the dialog and never reach
            // ShowESignatureDialog.
            return false;
        }


        /// <summary>
        /// Shows the e-signature help window
        /// </summary>
        public void ShowHelp()
        {
            // Only a warning is logged and no window opens, so a help request returns at once
            // without user interaction.
            _logger.Log(new DeviceScreenLogEntry(
                                    "[DefaultESignature] DeviceScreen attempted to show E-Signature help, but, the default e-signature service does not support displaying " +
                                    "the e-signature dialog and its help window/page.",
                                    TraceEventType.Warning));
        }

        /// <summary>
        /// Shows the e-signature pop up dialog
        /// Returns UserInteractionResult.Cancel, if, the E-Signature was NOT typed in successfully.
        /// Returns UserInteractionResult.None, if, the E-Signature was typed in successfully.
        /// </summary>
        /// <param name="popUpMessage">E-Signature message data object</param>
        public UserInteractionResult ShowESignatureDialog(IPopUpMessage popUpMessage, Window parentWindow)
        {
            // The popUpMessage and parentWindow arguments are not read; no window is created, so
            // this is safe to call without a WPF owner window.
            _logger.Log(new DeviceScreenLogEntry(
                                    "[DefaultESignature] DeviceScreen attempted to show E-Signature dialog, but," +
                                    " the default e-signature service does not support displaying the e-signature dialog.",
                                    TraceEventType.Warning));

            // Cancel is the only result this service ever returns, so any action gated on a
            // successful signature (None) never goes ahead through this service; callers must
            // treat Cancel as an abandoned action.
            return UserInteractionResult.Cancel;
        }
    }
}
