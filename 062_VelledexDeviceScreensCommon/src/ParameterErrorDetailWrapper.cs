/*
 * Wraps a parameter error detail for display, exposing its status, a parameter label and an error
 * description as change-notifying properties. The constructor sets the description to a default
 * resource text. InitializeAsync must then be called: it looks up the label on a worker task and
 * replaces the default description when the detail's communication response is a
 * DeviceResponseStatus with a non-empty command response description. The status it returns comes
 * only from the label lookup. Each label failure path logs an error entry and stores a fallback
 * label.
 */
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.Utilities.Common.ViewModels;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.DeviceScreens.Common.LanguageResource;
using System.Diagnostics;
using System.Collections.Generic;
using Velledex.DeviceScreens.Common.Logging;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Client.Interfaces;


namespace Velledex.DeviceScreens.Common
{
    /// <summary>
    /// Wrapper class around ParameterErrorDetail which provides the parameter label and error description.
    /// </summary>
    public class ParameterErrorDetailWrapper : BaseViewModel
    {
        #region Private Members

        private readonly ParameterErrorDetail _parameterErrorDetail;

        /// <summary>
        /// Used only to tag the log entries written when the label lookup fails.
        /// </summary>
        private readonly SystemId _systemId;

        /// <summary>
        /// Holds the value of the ParameterLabel property.
        /// </summary>
        private string _parameterLabel;

        /// <summary>
        /// Holds the value of the ErrorDescription property.
        /// </summary>
        private string _errorDescription;

        #endregion Private Members

        #region Public Members

        /// <summary>
        /// Reads straight through to the wrapped detail on each access and raises no change
        /// notification.
        /// </summary>
        public Status Status
        {
            get
            {
                return _parameterErrorDetail.Status;
            }
        }

        /// <summary>
        /// Gets the parameter label.
        /// </summary>
        public string ParameterLabel
        {
            get
            {
                return _parameterLabel;
            }

            // Private, so only the label lookup sets it. Each set raises change notification, here
            // from the Task.Run worker thread.
            private set
            {
                _parameterLabel = value;
                OnPropertyChanged(nameof(ParameterLabel));
            }
        }

        /// <summary>
        /// Gets the error description.
        /// </summary>
        public string ErrorDescription
        {
            get
            {
                return _errorDescription;
            }

            private set
            {
                _errorDescription = value;
                OnPropertyChanged(nameof(ErrorDescription));
            }
        }

        #endregion Public Members

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parameterErrorDetail">Actuall parameter error details</param>
        /// <param name="logger">Logger object</param>
        /// <param name="systemId">SystemId object</param>
        public ParameterErrorDetailWrapper(ParameterErrorDetail parameterErrorDetail, ILogger logger, SystemId systemId)
            : base(logger)
        {
            _parameterErrorDetail = parameterErrorDetail;
            _systemId = systemId;
            // Default text shown until InitializeAsync finds a description from the device
            // response. It stays if none is found.
            ErrorDescription = DeviceScreenResource.SetToCorrectModeAndConnected;
        }

        #endregion Constructor

        #region Public Methods

        public async Task<Status> InitializeAsync()
        {
            // The label lookup runs on a thread pool task. Its status is returned unchanged at the
            // end, so the description check below never alters the result.
            Status status = await Task.Run(GetFailueDescriptionAndStatus);
            // Only a DeviceResponseStatus response carries a command response description. Any
            // other response type, or null, keeps the default text.
            if (_parameterErrorDetail.CommunicationResponse is DeviceResponseStatus)
            {
                var responseQrcode = (_parameterErrorDetail.CommunicationResponse as DeviceResponseStatus).CommandResponseCode;
                // A null or empty description keeps the default instead of blanking the shown
                // text.
                if (!string.IsNullOrEmpty(responseQrcode.Description))
                {
                    ErrorDescription = responseQrcode.Description;
                }
            }
            return status;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Returns the status of whichever step decided the label: the attribute lookup when the
        /// parameter was fetched, otherwise the fetch itself.
        /// </summary>
        private Status GetFailueDescriptionAndStatus()
        {
            Status status;

            var resultOfCarryout = _parameterErrorDetail.GetParameter();

            if (resultOfCarryout.Status.IsSuccessful)
            {
                // The label is the "Label" attribute of the fetched parameter. Its value must be a
                // string or null for the cast below.
                var resultOfParameter = resultOfCarryout.Data.GetAttribute("Label");
                if (resultOfParameter.Status.IsSuccessful)
                {
                    ParameterLabel = (string)resultOfParameter.Data.Value;
                    status = resultOfParameter.Status;
                }
                else
                {
                    // Both failure paths set the same fallback label and log under the same
                    // message. Only the attached Status shows which step failed.
                    ParameterLabel = DeviceScreenResource.FailedToGetLabel;
                    status = resultOfParameter.Status;
                    var logEntry = new DeviceScreenLogEntry(_systemId, "ParameterErrorDetailWrapper - Could not get parameter label", new List<string> { "SaveCancelService" }, TraceEventType.Error);
                    logEntry.ExtendedProperties.Add("Status", resultOfParameter.Status);
                    Logger.Log(logEntry);
                }
            }
            else
            {
                // The parameter itself could not be fetched, so no attribute lookup is attempted.
                ParameterLabel = DeviceScreenResource.FailedToGetLabel;
                status = resultOfCarryout.Status;
                var logEntry = new DeviceScreenLogEntry(_systemId, "ParameterErrorDetailWrapper - Could not get parameter label", new List<string> { "SaveCancelService" }, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Status", resultOfCarryout.Status);
                Logger.Log(logEntry);
            }

            return status;
        }

        #endregion
    }
}
