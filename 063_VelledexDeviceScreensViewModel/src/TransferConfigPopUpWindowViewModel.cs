/*
 * Runs a configuration transfer for a pop-up window and publishes its progress and outcome through
 * change-notifying properties that the window binds to. The constructor stores the specifier, sets
 * up the buttons and starts PerformTransferConfig on a background task. PerformTransferConfig
 * sends an offline view with Download to TransferConfiguration, sends an online view with Upload
 * to TransferDeviceToOffline, and reports an invalid-view failure for any other pairing. When a
 * download fails with InvalidParameterValues, the out-of-range parameters are listed and the
 * buttons become a Yes/No prompt; Yes runs the Cancel command, which calls ReattemptTransfer with
 * the cached specifier. Failure texts come from the two Convert*ErrorToString methods, which
 * search the status tree with CheckStatusTree, and parameter labels are read through
 * GetAttributeNamed.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Models;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.LanguageResource;
using Velledex.DeviceScreens.Common.Logging;
using Velledex.DeviceScreens.Common.TransferConfig;
using Velledex.DeviceScreens.Interfaces;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Client.Interfaces.Results;

namespace Velledex.DeviceScreens.ViewModel
{
    public class TransferConfigPopUpWindowViewModel : PopUpWindowViewModel
    {
        /// <summary>
        /// Set once in the constructor before the worker task starts, and read again by
        /// ExecuteButtonCancel so that a retry uses the same view and transfer type as the first
        /// attempt.
        /// </summary>
        protected TransferConfigViewSpecifier CachedTransferConfigViewSpecifier;

        /// <summary>
        /// TransferConfiguration sets this to true on every call, before its InvalidParameterValues
        /// check. That branch clears it again before it returns.
        /// </summary>
        private bool isReattempt;

        #region Properties

        /// <summary>
        /// Each property setter below raises its change notification on every assignment, even when
        /// the value does not change. The setters run on the background transfer task, not on the
        /// thread that created the view model.
        /// </summary>
        private TransferState transferStatus;

        /// <summary>
        /// The status of the transfer.
        /// </summary>
        public TransferState TransferStatus
        {
            get
            {
                return transferStatus;
            }
            set
            {
                transferStatus = value;
                // The window uses TransferStatus to tell an in-progress transfer from a complete
                // or failed one, so each path below sets InProgress before the blocking transfer
                // call and Complete or Failed after it.
                OnPropertyChanged("TransferStatus");
            }
        }

        private bool hasStatusDetailsMessage;

        /// <summary>
        /// Set to true if the StatusMessageDetails is non-empty.
        /// </summary>
        public bool HasStatusDetailsMessage
        {
            get
            {
                return hasStatusDetailsMessage;
            }
            set
            {
                // Only the failure paths set this to true, and only when the details text they
                // built is non-empty. ExecuteButtonCancel resets it to false before a retry.
                hasStatusDetailsMessage = value;
                OnPropertyChanged("HasStatusDetailsMessage");
            }
        }

        private string statusMessage;

        /// <summary>
        /// Message to show to the user about the transfer status.
        /// </summary>
        public string StatusMessage
        {
            get
            {
                return statusMessage;
            }
            set
            {
                statusMessage = value;
                OnPropertyChanged("StatusMessage");
            }
        }

        private string messageDetails;

        /// <summary>
        /// Additional status message details.
        /// </summary>
        public string StatusMessageDetails
        {
            get
            {
                return messageDetails;
            }
            set
            {
                messageDetails = value;
                OnPropertyChanged("StatusMessageDetails");
            }
        }

        #endregion

        /// <summary>
        /// Instance of logger.
        /// </summary>
        private readonly ILogger logger;

        /// <summary>
        /// Constructor for the TransferConfigPopUpWindowViewModel
        /// </summary>
        public TransferConfigPopUpWindowViewModel(string windowTitle, string messageTitle, PopUpMessageButton buttons,
            string messageDetails, bool MessageCheck, TransferConfigViewSpecifier transferConfigSpecifier, ILogger logger)
            : base(windowTitle, messageTitle)
        {
            // Only the logger is checked. The specifier is stored and passed on as given, so a
            // null specifier would only fail inside the worker, where the catch logs it and marks
            // the transfer Failed.
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            this.logger = logger;
            // The buttons and their commands are set up before the worker starts, so the worker's
            // later ButtonHelpEnabled assignments apply to a configured set of buttons.
            InitializeButtons(buttons);

            this.CachedTransferConfigViewSpecifier = transferConfigSpecifier;

            // The task is started and not awaited, so the constructor returns while the transfer
            // is still running. Every error inside the worker is caught and logged by
            // PerformTransferConfig itself.
            Task.Factory.StartNew(() => this.PerformTransferConfig(transferConfigSpecifier)).ConfigureAwait(false);
        }

        /// <summary>
        /// Worker method that kicks off the transfer process.
        /// </summary>
        /// <param name="pTransferConfigViewSpecifier"></param>
        private void PerformTransferConfig(TransferConfigViewSpecifier pTransferConfigViewSpecifier)
        {
            try
            {
                // Only two pairings lead to a transfer: an offline edit view with Download goes to
                // the device, and an online edit view with Upload goes to the offline store.
                if (pTransferConfigViewSpecifier.View is IOfflineDeviceEditView &&
                    pTransferConfigViewSpecifier.TransferType == TransferType.Download)
                {
                    this.TransferConfiguration(pTransferConfigViewSpecifier);
                }
                else if (pTransferConfigViewSpecifier.View is IOnlineDeviceEditView &&
                    pTransferConfigViewSpecifier.TransferType == TransferType.Upload)
                {
                    this.TransferDeviceToOffline(pTransferConfigViewSpecifier);
                }
                else
                {
                    // The text is chosen by TransferType alone. For example, an online view with
                    // Download gets the offline-to-device invalid-view text.
                    if (pTransferConfigViewSpecifier.TransferType == TransferType.Download)
                    {
                        StatusMessage = DeviceScreenResource.TransferOfflineToDeviceErrorInvalidViewMessageContent;
                        StatusMessageDetails = DeviceScreenResource.TransferOfflineToDeviceErrorInvalidViewMessageDetails;
                    }
                    else
                    {
                        StatusMessage = DeviceScreenResource.TransferDeviceToOfflineErrorInvalidViewMessageContent;
                        StatusMessageDetails = DeviceScreenResource.TransferDeviceToOfflineErrorInvalidViewMessageDetails;
                    }
                    // The help button is enabled so the user can close the window, because nothing
                    // else will run after this failure.
                    TransferStatus = TransferState.Failed;
                    ButtonHelpEnabled = true;
                    logger.Log(new TransferConfigLogEntry(this.GetType().Name + ": Transfer Configuration type is not recognized",
                        TraceEventType.Error));
                }
            }
            catch (Exception e)
            {
                // This catches errors thrown by either transfer method, including the blocking
                // TransferConfig call. StatusMessage is left as it was, so the window may still
                // show the in-progress text next to the Failed state.
                TransferConfigLogEntry logEntry = new TransferConfigLogEntry("Exception occurred during configuration transfer.", TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", e);
                logger.Log(logEntry);
                TransferStatus = TransferState.Failed;
                ButtonHelpEnabled = true;
            }
        }

        /// <summary>
        /// Initializes the model buttons
        /// </summary>
        /// <param name="button"></param>
        protected sealed override void InitializeButtons(PopUpMessageButton button)
        {
            // New command objects are created on every call, so each later call to
            // InitializeButtons replaces the commands the window is bound to.
            ButtonOkCommand = new DelegateCommand(this.ExecuteButtonOk, this.CanExecuteButtonOk);
            ButtonCancelCommand = new DelegateCommand(this.ExecuteButtonCancel, this.CanExecuteButtonCancel);
            ButtonHelpCommand = new DelegateCommand(this.ExecuteButtonHelp, this.CanExecuteButtonHelp);

            // In the Yes/No prompt, the Cancel button is relabelled Yes and runs a retry through
            // ExecuteButtonCancel. The Help button is relabelled No and closes with ClosedNo, and
            // OK is hidden behind a false enabled flag.
            if (button == PopUpMessageButton.OkCancelHelp)
            {
                ButtonOkEnabled = false;
                ButtonCancelEnabled = true;
                ButtonCancelLabel = DeviceScreenResource.Yes;
                ButtonCancelResult = UserInteractionResult.ClosedYes;

                ButtonHelpEnabled = true;
                ButtonHelpLabel = DeviceScreenResource.No;
                ButtonHelpResult = UserInteractionResult.ClosedNo;
            }
            else if (button == PopUpMessageButton.Close)
            {
                // All three buttons start disabled. The Help button, relabelled Close, is enabled
                // by the transfer methods once a result is known, so the user cannot close the
                // window while a transfer is running.
                ButtonOkEnabled = false;
                ButtonCancelEnabled = false;
                ButtonHelpEnabled = false;

                ButtonHelpLabel = DeviceScreenResource.Close;
                ButtonHelpResult = UserInteractionResult.Closed;
            }
        }

        /// <summary>
        /// This method will execute the Cancel command.  It reattempts the transfer.
        /// </summary>
        /// <param name="obj"></param>
        protected override void ExecuteButtonCancel(object obj)
        {
            // The details panel is hidden first so the old parameter list is not shown during the
            // retry. The StatusMessageDetails text itself stays until a failed retry replaces it.
            HasStatusDetailsMessage = false;
            // The retry runs on its own background task, the same way the first transfer does, so
            // the command returns at once.
            Task.Factory.StartNew(() => ReattemptTransfer(CachedTransferConfigViewSpecifier)).ConfigureAwait(false);
        }

        /// <summary>
        /// This method manages the process of reattempting the transfer of the offline configuration to the device.
        /// </summary>
        /// <param name="pTransferConfigViewSpecifier"></param>
        private void ReattemptTransfer(TransferConfigViewSpecifier pTransferConfigViewSpecifier)
        {
            try
            {
                // Only the offline-to-device download can be retried. For any other pairing this
                // method changes nothing.
                if (pTransferConfigViewSpecifier.View is IOfflineDeviceEditView &&
                    pTransferConfigViewSpecifier.TransferType == TransferType.Download)
                {
                    // Switching back to the Close layout disables every button while the retry
                    // runs. The Close button is re-enabled after either result below.
                    InitializeButtons(PopUpMessageButton.Close);
                    ITransferableView iTransferableView = pTransferConfigViewSpecifier.View as ITransferableView;
                    if (iTransferableView != null)
                    {
                        TransferStatus = TransferState.InProgress;
                        StatusMessage = DeviceScreenResource.TransferOfflineToDeviceInProgress;
                        // The third argument is true here, while the first download in
                        // TransferConfiguration passes false. The call blocks this background
                        // thread until the result returns.
                        TransferConfigResult transferConfigResult = iTransferableView.TransferConfig(pTransferConfigViewSpecifier.View.Id, ViewEnum.Offline, true);

                        if (transferConfigResult.Status.IsSuccessful)
                        {
                            TransferStatus = TransferState.Complete;
                            StatusMessage = DeviceScreenResource.TransferOfflineToDeviceComplete;
                            this.logger.Log(new TransferConfigLogEntry(this.GetType().Name + ": Download reattempt transfer completed",
                                TraceEventType.Information));
                        }
                        else
                        {
                            TransferStatus = TransferState.Failed;
                            string statusMessage = DeviceScreenResource.TransferOfflineToDeviceFailed;
                            StringBuilder statusDetailsMessage = new StringBuilder();

                            // When per-parameter errors exist, they decide the summary text.
                            // Otherwise the overall status decides it, and if it has no status
                            // data only the generic failed text is shown.
                            if (transferConfigResult.ViewErrorDetails != null && transferConfigResult.ViewErrorDetails.Any())
                            {
                                // Only the first error detail's status picks the appended reason.
                                // For example, the failed text plus " " plus the timeout text when
                                // that status tree contains NORESPONSE.
                                statusMessage += " " + this.ConvertDownloadErrorToString(transferConfigResult.ViewErrorDetails[0].Status);
                                statusDetailsMessage.AppendLine(DeviceScreenResource.TransferConfigParameterListDidNotCompleteSuccessfully);

                                // Only the Label attribute is requested here. Parameters whose
                                // lookup fails, or that have no readable Label, are left out of
                                // the list and the log.
                                List<string> attNames = new List<string>() { "Label" };
                                foreach (TransferConfigParameterErrorDetail transferConfigError in transferConfigResult.ViewErrorDetails)
                                {
                                    SingleResult<IParameter> result = transferConfigError.GetParameter();
                                    if (result.Status.IsSuccessful)
                                    {
                                        IParameter parameter = result.Data;
                                        ResultList<AttributeValue> attributeValues = parameter.GetAttributes(attNames);
                                        if (attributeValues.Status.IsSuccessful)
                                        {
                                            AttributeValue attName = this.GetAttributeNamed(parameter, attributeValues, "Label");
                                            if (attName != null)
                                            {
                                                // Each listed parameter gets its own tab-indented
                                                // line under the heading line appended above.
                                                statusDetailsMessage.AppendLine(string.Format("\t{0}", attName.Value));
                                                TransferConfigLogEntry logEntry = new TransferConfigLogEntry(string.Format("Reattempt Transfer failed for {0}", pTransferConfigViewSpecifier.View.Id), TraceEventType.Error);
                                                logEntry.ExtendedProperties.Add("Status", transferConfigError.Status);
                                                logger.Log(logEntry);
                                            }
                                        }
                                    }
                                }
                            }
                            else if (transferConfigResult.Status.StatusData != null)
                            {
                                statusMessage += " " + this.ConvertDownloadErrorToString(transferConfigResult.Status);
                            }

                            StatusMessage = statusMessage;
                            StatusMessageDetails = statusDetailsMessage.ToString();
                            // StatusMessageDetails is never empty on the per-parameter path,
                            // because the heading line is always appended, so the details panel
                            // shows even if no labels could be read.
                            if (!string.IsNullOrEmpty(StatusMessageDetails))
                            {
                                HasStatusDetailsMessage = true;
                            }
                            logger.Log(new TransferConfigLogEntry(this.GetType().Name + ": Download reattempt transfer failed",
                                TraceEventType.Error));
                        }
                        ButtonHelpEnabled = true;
                    }
                }
            }
            catch (Exception e)
            {
                // This catch only logs. TransferStatus, the messages and the disabled buttons keep
                // whatever values were set before the exception.
                TransferConfigLogEntry logEntry = new TransferConfigLogEntry("Exception occurred during the reattempt of configuration transfer.", TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Exception", e);
                logger.Log(logEntry);
            }
        }

        /// <summary>
        /// This method will manage the transfer of the offline configuration to the device.
        /// </summary>
        /// <param name="pTransferConfigViewSpecifier"></param>
        private void TransferConfiguration(TransferConfigViewSpecifier pTransferConfigViewSpecifier)
        {
            ITransferableView iTransferableView = pTransferConfigViewSpecifier.View as ITransferableView;
            // Because the flag is set here on every call, the InvalidParameterValues branch below
            // is entered whenever that status code is returned.
            isReattempt = true;
            if (iTransferableView == null)
            {
                // A view that is not an ITransferableView produces no status, message or button
                // change at all.
                return;
            }

            TransferStatus = TransferState.InProgress;
            StatusMessage = DeviceScreenResource.TransferOfflineToDeviceInProgress;
            // This is the first download attempt, passing false as the third argument. Offline is
            // the source view for a download to the device.
            TransferConfigResult transferConfigResult = iTransferableView.TransferConfig(pTransferConfigViewSpecifier.View.Id, ViewEnum.Offline, false);
            if (transferConfigResult.Status.IsSuccessful)
            {
                TransferStatus = TransferState.Complete;
                // The Close button is enabled so the user can dismiss the window after success.
                ButtonHelpEnabled = true;
                StatusMessage = DeviceScreenResource.TransferOfflineToDeviceComplete;
                logger.Log(new TransferConfigLogEntry(this.GetType().Name + ": Download transfer completed", 
                    TraceEventType.Information));
                return;
            }

            string statusMessage;
            StringBuilder statusDetailsMessage;
            // StatusData is only compared when it holds a ConfigurationStatusCode; any other
            // value falls through to the general failure handling below.
            if (transferConfigResult.Status.StatusData is ConfigurationStatusCode &&
                (ConfigurationStatusCode)transferConfigResult.Status.StatusData == ConfigurationStatusCode.InvalidParameterValues && isReattempt)
            {
                // This branch turns the failure into a retry prompt: it lists the out-of-range
                // parameters, then shows the Yes/No buttons so the user can choose to reattempt.
                TransferStatus = TransferState.Failed;

                statusDetailsMessage = new StringBuilder();
                StringBuilder details = new StringBuilder();
                details.AppendLine(DeviceScreenResource.TransferConfigErrorValueOutOfRange);
                // The leading "\n" leaves a blank line between the out-of-range text and the
                // invalid-parameters text in the two-part StatusMessage.
                details.AppendLine("\n" + DeviceScreenResource.TransferConfigErrorInvalidParameters);

                StatusMessage = details.ToString();
                statusDetailsMessage.AppendLine(DeviceScreenResource.TransferConfigParameterListDidNotCompleteSuccessfully);

                // Both Label and Value are requested in one call, and each is then picked out by
                // name with GetAttributeNamed.
                List<string> attNames = new List<string>() { "Label", "Value" };
                foreach (TransferConfigParameterErrorDetail transferConfigError in transferConfigResult.ViewErrorDetails)
                {
                    SingleResult<IParameter> result = transferConfigError.GetParameter();
                    if (result.Status.IsSuccessful)
                    {
                        IParameter parameter = result.Data;
                        ResultList<AttributeValue> attributeValues = parameter.GetAttributes(attNames);
                        if (attributeValues.Status.IsSuccessful)
                        {
                            AttributeValue attName = this.GetAttributeNamed(parameter, attributeValues, "Label");
                            AttributeValue attValue = this.GetAttributeNamed(parameter, attributeValues, "Value");

                            if (attValue != null)
                            {
                                // The attribute's value must be a Value instance. Any other type
                                // makes this cast throw, and PerformTransferConfig's catch then
                                // marks the transfer Failed.
                                Value value = (Value)attValue.Value;
                                // For example, a parameter with the label "Gain" and data 250
                                // flagged ValueOutOfRange adds the line "\tGain: 250". A parameter
                                // whose quality is anything else is logged but not listed.
                                if (value.Quality.SecondaryQuality == QualityEnum.ValueOutOfRange)
                                {
                                    string valueText = value.Data.ToString();

                                    // attName may be null if the Label attribute was not read, so
                                    // the browse name is listed instead. Only parameters whose
                                    // secondary quality is OutOfRange are listed; every failed
                                    // parameter with a Value is still logged below.
                                    statusDetailsMessage.AppendLine(string.Format("\t{0}: {1}", attName != null ? attName.Value : parameter.BrowseName, valueText));
                                }

                                TransferConfigLogEntry logEntry = new TransferConfigLogEntry(string.Format("Transfer failed for {0}", pTransferConfigViewSpecifier.View.Id), TraceEventType.Error);
                                logEntry.ExtendedProperties.Add("Status", transferConfigError.Status);
                                logger.Log(logEntry);
                            }
                        }
                    }
                }

                StatusMessageDetails = statusDetailsMessage.ToString();
                if (!string.IsNullOrEmpty(StatusMessageDetails))
                {
                    HasStatusDetailsMessage = true;
                }
                // This replaces the Close layout with the Yes/No layout. TransferStatus stays
                // Failed while the user decides whether to retry.
                InitializeButtons(PopUpMessageButton.OkCancelHelp);
                isReattempt = false;
                return;
            }

            // This is the general failure path, reached for every non-successful result except the
            // InvalidParameterValues case above.
            TransferStatus = TransferState.Failed;
            statusMessage = DeviceScreenResource.TransferOfflineToDeviceFailed;
            statusDetailsMessage = new StringBuilder();

            // The TransferFailed check applies only when the result has at least one inner status.
            // Without one, the result falls through to the per-parameter or status-code branches.
            if (transferConfigResult.Status.StatusData is ConfigurationStatusCode &&
                (ConfigurationStatusCode)transferConfigResult.Status.StatusData == ConfigurationStatusCode.TransferFailed &&
                transferConfigResult.Status.InnerStatuses.FirstOrDefault() != null)
            {
                // Only the first inner status with FailedTransferMaxReached matters. The break
                // ensures the explanatory text is appended once, even if several inner statuses
                // carry that code.
                foreach (Velledex.CCS.Common.Status.Status innerStatus in transferConfigResult.Status.InnerStatuses)
                {
                    if (innerStatus.StatusData is ConfigurationStatusCode &&
                        (ConfigurationStatusCode)innerStatus.StatusData == ConfigurationStatusCode.FailedTransferMaxReached)
                    {
                        statusMessage = DeviceScreenResource.TransferOfflineToDeviceFailed;
                        // The blank line before the explanation and the line break after it frame
                        // the text inside the details panel.
                        statusDetailsMessage.AppendLine();
                        statusDetailsMessage.Append(DeviceScreenResource.TransferOfflineToDeviceErrorMessageDetailsUnexpectedUiBuiltinAttempted);
                        statusDetailsMessage.AppendLine();

                        this.logger.Log(new TransferConfigLogEntry("\t" + this.GetType().Name + ": Download transfer failed. Error: " + ConfigurationStatusCode.FailedTransferMaxReached.ToString(),
                            TraceEventType.Error));
                        break;
                    }
                }

                // Log transfer failure
                TransferConfigLogEntry logEntry = new TransferConfigLogEntry(string.Format("Download Transfer failed for {0}", pTransferConfigViewSpecifier.View.Id), TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Status", transferConfigResult.Status);
                logger.Log(logEntry);
            }
            else if (transferConfigResult.ViewErrorDetails != null && transferConfigResult.ViewErrorDetails.Any())
            {
                // ConvertDownloadErrorToString adds the offline-to-device text for NotSupported.
                // The reason comes only from the first error detail, even when several parameters
                // failed.
                statusMessage += " " + this.ConvertDownloadErrorToString(transferConfigResult.ViewErrorDetails[0].Status);
                statusDetailsMessage.AppendLine(DeviceScreenResource.TransferConfigParameterListDidNotCompleteSuccessfully);

                List<string> attNames = new List<string>() { "Label" };
                foreach (TransferConfigParameterErrorDetail transferConfigError in transferConfigResult.ViewErrorDetails)
                {
                    SingleResult<IParameter> result = transferConfigError.GetParameter();
                    if (result.Status.IsSuccessful)
                    {
                        IParameter parameter = result.Data;
                        ResultList<AttributeValue> attributeValues = parameter.GetAttributes(attNames);
                        if (attributeValues.Status.IsSuccessful)
                        {
                            AttributeValue attName = this.GetAttributeNamed(parameter, attributeValues, "Label");
                            if (attName != null)
                            {
                                statusDetailsMessage.AppendLine(string.Format("\t{0}", attName.Value));
                                TransferConfigLogEntry transferConfigLogEntry = new TransferConfigLogEntry(string.Format("Transfer failed for {0}", pTransferConfigViewSpecifier.View.Id), TraceEventType.Error);
                                transferConfigLogEntry.ExtendedProperties.Add("Status", transferConfigError.Status);
                                logger.Log(transferConfigLogEntry);
                            }
                        }
                    }
                }
            }
            else if (transferConfigResult.Status.StatusData != null)
            {
                // Here there are no per-parameter details, so the reason comes from searching the
                // overall status tree. A null StatusData leaves only the base failed text.
                statusMessage += " " + this.ConvertDownloadErrorToString(transferConfigResult.Status);
            }

            StatusMessage = statusMessage;
            StatusMessageDetails = statusDetailsMessage.ToString();
            // The details panel is shown only when one of the branches above actually wrote text
            // into the details.
            if (!string.IsNullOrEmpty(StatusMessageDetails))
            {
                HasStatusDetailsMessage = true;
            }
            logger.Log(new TransferConfigLogEntry(this.GetType().Name + ": Download transfer failed",
                TraceEventType.Error));
            // The Close button is enabled after every failure on this path, so the user can
            // dismiss the window.
            ButtonHelpEnabled = true;
        }

        /// <summary>
        /// This method will manage the transfer of the device configuration to the offline database.
        /// </summary>
        /// <param name="pTransferConfigViewSpecifier"></param>
        private void TransferDeviceToOffline(TransferConfigViewSpecifier pTransferConfigViewSpecifier)
        {
            ITransferableView iTransferableView = pTransferConfigViewSpecifier.View as ITransferableView;
            if (iTransferableView == null)
            {
                return;
            }

            TransferStatus = TransferState.InProgress;
            StatusMessage = DeviceScreenResource.TransferDeviceToOfflineInProgress;
            // Online is the source view for an upload. Unlike the download, this path never offers
            // a retry prompt.
            TransferConfigResult transferConfigResult = iTransferableView.TransferConfig(pTransferConfigViewSpecifier.View.Id, ViewEnum.Online, false);
            if (transferConfigResult.Status.IsSuccessful)
            {
                TransferStatus = TransferState.Complete;
                ButtonHelpEnabled = true;
                // On success the Close button is enabled and the device-to-offline completion text
                // is shown.
                StatusMessage = DeviceScreenResource.TransferDeviceToOfflineComplete;

                logger.Log(new TransferConfigLogEntry(this.GetType().Name + ": Upload transfer completed",
                    TraceEventType.Information));
                return;
            }

            TransferStatus = TransferState.Failed;
            string statusMessage = DeviceScreenResource.TransferDeviceToOfflineFailed;
            StringBuilder statusDetailsMessage = new StringBuilder();

            // This mirrors the download path but uses the device-to-offline texts; the status
            // codes are checked the same way.
            if (transferConfigResult.Status.StatusData is ConfigurationStatusCode &&
                (ConfigurationStatusCode)transferConfigResult.Status.StatusData == ConfigurationStatusCode.TransferFailed &&
                transferConfigResult.Status.InnerStatuses.FirstOrDefault() != null)
            {
                foreach (Velledex.CCS.Common.Status.Status innerStatus in transferConfigResult.Status.InnerStatuses)
                {
                    if (innerStatus.StatusData is ConfigurationStatusCode &&
                        (ConfigurationStatusCode)innerStatus.StatusData == ConfigurationStatusCode.FailedTransferMaxReached)
                    {
                        statusMessage = DeviceScreenResource.TransferDeviceToOfflineFailed;
                        statusDetailsMessage.AppendLine();
                        statusDetailsMessage.Append(DeviceScreenResource.TransferDeviceToOfflineErrorMessageDetailsUnexpectedUiBuiltinAttempted);
                        statusDetailsMessage.AppendLine();

                        this.logger.Log(new TransferConfigLogEntry("\t" + this.GetType().Name + ": Upload transfer failed. Error: " + ConfigurationStatusCode.FailedTransferMaxReached.ToString(),
                            TraceEventType.Error));
                        break;
                    }
                }

                // Log transfer failure
                TransferConfigLogEntry logEntry = new TransferConfigLogEntry(string.Format("Transfer failed for {0}", pTransferConfigViewSpecifier.View.Id), TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Status", transferConfigResult.Status);
                logger.Log(logEntry);
            }
            else if (transferConfigResult.ViewErrorDetails != null && transferConfigResult.ViewErrorDetails.Any())
            {
                // ConvertUploadErrorToString differs from the download version only in the text it
                // returns for NotSupported.
                statusMessage += " " + this.ConvertUploadErrorToString(transferConfigResult.ViewErrorDetails[0].Status);

                // Log unsuccessful parameters
                statusDetailsMessage.AppendLine(DeviceScreenResource.TransferConfigParameterListDidNotCompleteSuccessfully);

                List<string> attNames = new List<string>() { "Label" };
                foreach (TransferConfigParameterErrorDetail transferConfigError in transferConfigResult.ViewErrorDetails)
                {
                    SingleResult<IParameter> result = transferConfigError.GetParameter();
                    if (result.Status.IsSuccessful)
                    {
                        IParameter parameter = result.Data;
                        ResultList<AttributeValue> attributeValues = parameter.GetAttributes(attNames);
                        if (attributeValues.Status.IsSuccessful)
                        {
                            // Parameters without a readable Label are left out of both the list
                            // and the per-parameter log. GetAttributeNamed logs each missing label
                            // separately.
                            AttributeValue attName = this.GetAttributeNamed(parameter, attributeValues, "Label");
                            if (attName != null)
                            {
                                statusDetailsMessage.AppendLine(string.Format("\t{0}", attName.Value));
                                TransferConfigLogEntry transferConfigLogEntry = new TransferConfigLogEntry(string.Format("Transfer failed for {0}", pTransferConfigViewSpecifier.View.Id), TraceEventType.Error);
                                transferConfigLogEntry.ExtendedProperties.Add("Status", transferConfigError.Status);
                                logger.Log(transferConfigLogEntry);
                            }
                        }
                    }
                }
            }
            else if (transferConfigResult.Status.StatusData != null)
            {
                statusMessage += " " + this.ConvertUploadErrorToString(transferConfigResult.Status);
            }

            StatusMessage = statusMessage;
            StatusMessageDetails = statusDetailsMessage.ToString();
            // The details panel is shown only when one of the branches above wrote some text.
            if (!string.IsNullOrEmpty(StatusMessageDetails))
            {
                HasStatusDetailsMessage = true;
            }
            logger.Log(new TransferConfigLogEntry(this.GetType().Name + ": Upload transfer failed",
                TraceEventType.Error));
            // The Close button is enabled after every failure on this path, so the user can
            // dismiss the window.
            ButtonHelpEnabled = true;
        }

        /// <summary>
        /// Gets the successfully read AttributeValue with the requested name.
        /// </summary>
        /// <param name="param">The parameter the attributes belong to.</param>
        /// <param name="value">The list of AttributeValues.</param>
        /// <param name="name">The name of the AttributeValue to extract.</param>
        /// <returns>The extracted AttributeValue if found, NULL if it could not be found</returns>
        private AttributeValue GetAttributeNamed(IParameter param, ResultList<AttributeValue> value, string name)
        {
            // An item counts only if it was read successfully, has data, and has a name that
            // matches exactly, using the ordinal, case-sensitive string equality of ==. If several
            // items match, the first one in list order wins.
            IEnumerable<AttributeValue> attVals = value.ItemsList
                .Where((item) => item.Status.IsSuccessful && item.Data != null && item.Data.Name == name)
                .Select(item => item.Data);

            AttributeValue foundAtt = null;
            // The query is evaluated again for FirstOrDefault. Any and FirstOrDefault each walk
            // ItemsList once, with the same result.
            if (attVals.Any())
            {
                foundAtt = attVals.FirstOrDefault();
            }
            else
            {
                // A missing attribute is logged with the parameter's browse name and browse path,
                // and the caller gets null, which it must check before use.
                TransferConfigLogEntry logEntry = 
                    new TransferConfigLogEntry("Unable to retrieve the " + name + " attribute for parameter [BrowseName: "
                    + param.BrowseName + ", BrowsePath: " + param.BrowsePath + "]", TraceEventType.Error);
                logger.Log(logEntry);
            }

            return foundAtt;
        }

        /// <summary>
        /// This method converts the download result status to a description for the user.
        /// </summary>
        /// <param name="pTransferConfigResultStatus"></param>
        /// <returns>String of description of status code.</returns>
        private string ConvertDownloadErrorToString(Velledex.CCS.Common.Status.Status pTransferConfigResultStatus)
        {
            // The checks run in a fixed order, and the first match wins. For example, a tree that
            // holds both NORESPONSE and ValueOutOfRange gives the timeout text, and a tree with
            // none of the three codes gives the check-servers text.
            string convertedCode = string.Empty;
            if (CheckStatusTree(pTransferConfigResultStatus, s =>
                s is CommonStatus && (CommonStatus)s == CommonStatus.NORESPONSE))
            {
                convertedCode = DeviceScreenResource.TransferConfigErrorNoResponseTimeout;
            }
            else if (CheckStatusTree(pTransferConfigResultStatus, s =>
                s is ConfigurationStatusCode && (ConfigurationStatusCode)s == ConfigurationStatusCode.ValueOutOfRange))
            {
                convertedCode = DeviceScreenResource.TransferConfigErrorValueOutOfRange;
            }
            else if (CheckStatusTree(pTransferConfigResultStatus, s =>
                s is ConfigurationStatusCode && (ConfigurationStatusCode)s == ConfigurationStatusCode.NotSupported))
            {
                convertedCode = DeviceScreenResource.TransferOfflineToDeviceErrorNotSupported;
            }
            else
            {
                convertedCode = DeviceScreenResource.TransferConfigErrorCheckServers;
            }
            return convertedCode;
        }

        /// <summary>
        /// This method converts the upload result status to a description for the user.
        /// </summary>
        /// <param name="pTransferConfigResultStatus"></param>
        /// <returns>String of description of status code.</returns>
        private string ConvertUploadErrorToString(Velledex.CCS.Common.Status.Status pTransferConfigResultStatus)
        {
            // The checks run in the same order as the download version, and only the NotSupported
            // text differs, so the two methods must be kept in step.
            string convertedCode = string.Empty;

            if (CheckStatusTree(pTransferConfigResultStatus, s =>
                s is CommonStatus && (CommonStatus)s == CommonStatus.NORESPONSE))
            {
                convertedCode = DeviceScreenResource.TransferConfigErrorNoResponseTimeout;
            }
            else if (CheckStatusTree(pTransferConfigResultStatus, s =>
                s is ConfigurationStatusCode && (ConfigurationStatusCode)s == ConfigurationStatusCode.ValueOutOfRange))
            {
                convertedCode = DeviceScreenResource.TransferConfigErrorValueOutOfRange;
            }
            else if (CheckStatusTree(pTransferConfigResultStatus, s =>
                s is ConfigurationStatusCode && (ConfigurationStatusCode)s == ConfigurationStatusCode.NotSupported))
            {
                convertedCode = DeviceScreenResource.TransferDeviceToOfflineErrorNotSupported;
            }
            else
            {
                convertedCode = DeviceScreenResource.TransferConfigErrorCheckServers;
            }
            return convertedCode;
        }

        /// <summary>
        /// This method is a helper that returns true if the status or one of the statuses
        /// below it in the tree has status data that matches the predicate.
        /// </summary>
        /// <param name="pStatus"></param>
        /// <param name="pPredicate"></param>
        /// <returns></returns>
        private static bool CheckStatusTree(Velledex.CCS.Common.Status.Status pStatus, Func<object, bool> pPredicate)
        {
            // The predicates use an is check, so a null StatusData never matches; the search then
            // moves on to the children.
            if (pPredicate(pStatus.StatusData))
            {
                return true;
            }

            if (!pStatus.InnerStatuses.Any())
            {
                return false;
            }

            // The search is depth-first and stops at the first match. For example, a root with
            // TransferFailed whose second child holds NORESPONSE returns true after checking the
            // root, the first child's subtree and then that second child.
            foreach (Velledex.CCS.Common.Status.Status childStatus in pStatus.InnerStatuses)
            {
                if (CheckStatusTree(childStatus, pPredicate))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
