/*
 * A pop-up view model that shows the outcome of leaving edit mode: a message with a severity icon,
 * OK or Yes/No buttons, and a list of per-item results that fills in asynchronously. The
 * constructor configures the buttons and severity, then starts InitAsync through an
 * AsyncOperation. InitAsync initializes each raw result wrapper in turn, adds it to the bound
 * collection on the UI dispatcher, and merges the individual statuses into one overall status.
 * HasDetails becomes true once any initialized wrapper reports parameter error details.
 */
namespace Velledex.DeviceScreens.ViewModel
{
    using Velledex.CCS.Common.Data;
    using Velledex.CCS.Common.Status;
    using Velledex.CCS.InformationModel.Data;
    using Velledex.DeviceModel.Core;
    using Velledex.DeviceScreens.Common;
    using Velledex.DeviceScreens.Common.Async;
    using Velledex.DeviceScreens.Common.LanguageResource;
    using Velledex.DeviceScreens.Interfaces;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Threading.Tasks;
    using System.Windows;
    using Velledex.CCS.Common.Logging.Interfaces;

    public class SaveResultPopUpWindowViewModel : PopUpWindowViewModel
    {
        private readonly ILogger logger;
        /// <summary>
        /// The caller's list reference, read only by InitAsync; unlike ExitEditModeResults it holds
        /// every wrapper from the start, initialized or not.
        /// </summary>
        private readonly List<ExitEditModeResultWrapper> rawExitEditModeResults;

        /// <summary>
        /// Flag to indicate if the view of this view model can show more message details.
        /// </summary>
        private bool hasDetails;

        /// <summary>
        /// The input message.
        /// </summary>
        private string inputMessage;

        /// <summary>
        /// Flag indicating if there is a message to display.
        /// </summary>
        private bool hasSeverityIcon;

        /// <summary>
        /// The severity of the message
        /// </summary>
        private PopoUpMessageSeverity messageSeverity;

        /// <summary>
        /// Bound collection that starts empty and grows by one wrapper each time InitAsync finishes
        /// initializing one, so the view shows results as they become ready.
        /// </summary>
        private readonly ObservableCollection<ExitEditModeResultWrapper> exitEditModeResults;

        private readonly AsyncOperation<Status> asyncInitOperation;

        /// <summary>
        /// Gets a value indicating whether the view of this view model can show more message details.
        /// </summary>
        /// <value><c>true</c> if the view can show more message details; otherwise, <c>false</c>.</value>
        public bool HasDetails
        {
            get { return this.hasDetails; }
            set
            {
                this.hasDetails = value;
                this.OnPropertyChanged("HasDetails");
            }
        }

        /// <summary>
        /// Gets the message to display.
        /// </summary>
        /// <value>The message.</value>
        public string Message
        {
            get
            {
                return this.inputMessage;
            }

            set
            {
                this.inputMessage = value;
                this.OnPropertyChanged("Message");
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has severity icon.
        /// </summary>
        /// <value><c>true</c> if this instance has severity icon; otherwise, <c>false</c>.</value>
        public bool HasSeverityIcon
        {
            get
            {
                return this.hasSeverityIcon;
            }

            set
            {
                this.hasSeverityIcon = value;
                this.OnPropertyChanged("HasSeverityIcon");
            }
        }

        /// <summary>
        /// Gets or sets the type of the message.
        /// </summary>
        /// <value>The type of the message.</value>
        public PopoUpMessageSeverity MessageSeverity
        {
            get
            {
                return this.messageSeverity;
            }

            set
            {
                this.messageSeverity = value;
                this.OnPropertyChanged("MessageSeverity");
            }
        }

        public ObservableCollection<ExitEditModeResultWrapper> ExitEditModeResults
        {
            get { return this.exitEditModeResults; }
        }

        public AsyncOperation<Status> AsyncInitOperation
        {
            get { return this.asyncInitOperation; }
        }

        /// <summary>
        /// Wrappers are awaited one after another, so they appear in input order. The overall
        /// status starts successful and is cleared by any failure. For example, inner statuses
        /// success, failure, success give IsSuccessful false with all three kept as InnerStatuses.
        /// An empty list returns a successful status with no inner statuses.
        /// </summary>
        private async Task<Status> InitAsync()
        {
            var successStatus = new Status(null, StatusType.Success, true);

            var statuses = new List<Status>();

            foreach (var exitEditModeResult in this.rawExitEditModeResults)
            {
                var status = await exitEditModeResult.InitializeAsync();
                statuses.Add(status);
                // The add is marshalled through the dispatcher because the continuation after the
                // await may not run on the UI thread, and a collection bound to the view is
                // changed from the UI thread. Invoke blocks until the item is added. A wrapper is
                // shown whether or not its initialization succeeded.
                Application.Current.Dispatcher.Invoke(() => this.ExitEditModeResults.Add(exitEditModeResult));

                if (!status.IsSuccessful)
                {
                    successStatus.IsSuccessful = false;
                }

                // HasDetails is only ever set to true here and never reset, so one wrapper with
                // parameter error details is enough to enable the details view.
                if (exitEditModeResult.ViewErrorDetail.HasParameterErrorDetails)
                {
                    this.HasDetails = true;
                }
            }

            // Assigned after the loop, so the list holds every wrapper's status in input order.
            successStatus.InnerStatuses = statuses;

            return successStatus;
        }

        public SaveResultPopUpWindowViewModel(
            string windowTitle,
            string messageTitle,
            string message,
            PopoUpMessageSeverity severity,
            PopUpMessageButton buttons,
            List<ExitEditModeResultWrapper> exitEditModeResults,
            ILogger logger)
            : base(windowTitle, messageTitle)
        {
            // InitializeButtons is sealed, so no further derived class can change what this
            // constructor call does.
            this.InitializeButtons(buttons);

            this.SetMessageSeverity(severity);

            this.exitEditModeResults = new ObservableCollection<ExitEditModeResultWrapper>();
            this.rawExitEditModeResults = exitEditModeResults;

            // Built from the logger parameter because this.logger is not assigned until the end of
            // the constructor.
            this.asyncInitOperation = new AsyncOperation<Status>(logger);
            this.AsyncInitOperation.Execute(this.InitAsync);

            this.Message = message;

            this.logger = logger;
        }

        /// <summary>
        /// Both commands are created for every button choice. Only OK and YesNo set labels, enabled
        /// flags and results. Any other value leaves those properties as they were.
        /// </summary>
        protected sealed override void InitializeButtons(PopUpMessageButton button)
        {
            this.ButtonOkCommand = new DelegateCommand(this.ExecuteButtonOk, this.CanExecuteButtonOk);
            this.ButtonCancelCommand = new DelegateCommand(this.ExecuteButtonCancel, this.CanExecuteButtonCancel);

            if (button == PopUpMessageButton.OK)
            {
                this.ButtonOkLabel = DeviceScreenResource.Ok;
                this.ButtonOkEnabled = true;
                this.ButtonOkResult = UserInteractionResult.Ok;
                // OK mode is a single-button dialog: cancel and help stay disabled, and the OK
                // button returns Ok.
                this.ButtonCancelEnabled = false;
                this.ButtonHelpEnabled = false;
            }
            else if (button == PopUpMessageButton.YesNo)
            {
                // In Yes/No mode the OK and cancel buttons are relabelled Yes and No and return
                // Yes and No.
                this.ButtonOkLabel = DeviceScreenResource.Yes;
                this.ButtonOkEnabled = true;
                this.ButtonOkResult = UserInteractionResult.Yes;
                this.ButtonCancelEnabled = true;
                this.ButtonCancelLabel = DeviceScreenResource.No;
                this.ButtonCancelResult = UserInteractionResult.No;
                this.ButtonHelpEnabled = false;
            }
        }

        /// <summary>
        /// The severity is first reset to None with no icon. Each named severity is then copied and
        /// turns the icon on. An argument of None, or an integer cast to the enum that matches no
        /// member, keeps None and no icon.
        /// </summary>
        private void SetMessageSeverity(PopoUpMessageSeverity severity)
        {
            this.MessageSeverity = PopoUpMessageSeverity.None;
            this.HasSeverityIcon = false;

            switch (severity)
            {
                case PopoUpMessageSeverity.Critical:
                    this.MessageSeverity = PopoUpMessageSeverity.Critical;
                    this.HasSeverityIcon = true;
                    break;
                case PopoUpMessageSeverity.Error:
                    this.MessageSeverity = PopoUpMessageSeverity.Error;
                    this.HasSeverityIcon = true;
                    break;
                case PopoUpMessageSeverity.Info:
                    this.MessageSeverity = PopoUpMessageSeverity.Info;
                    this.HasSeverityIcon = true;
                    break;
                case PopoUpMessageSeverity.Normal:
                    this.MessageSeverity = PopoUpMessageSeverity.Normal;
                    this.HasSeverityIcon = true;
                    break;
                case PopoUpMessageSeverity.Question:
                    this.MessageSeverity = PopoUpMessageSeverity.Question;
                    this.HasSeverityIcon = true;
                    break;
                case PopoUpMessageSeverity.Success:
                    this.MessageSeverity = PopoUpMessageSeverity.Success;
                    this.HasSeverityIcon = true;
                    break;
                case PopoUpMessageSeverity.Warning:
                    this.MessageSeverity = PopoUpMessageSeverity.Warning;
                    this.HasSeverityIcon = true;
                    break;
                default:
                    // Covers any defined member not named in the cases above: it is shown with an
                    // icon. None and undefined values fall through unchanged.
                    if (severity != PopoUpMessageSeverity.None && Enum.IsDefined(typeof(PopoUpMessageSeverity), severity))
                    {
                        this.MessageSeverity = severity;
                        this.HasSeverityIcon = true;
                    }

                    break;
            }
        }
    }
}
