using Velledex.DeviceScreens.Interfaces;

namespace Velledex.DeviceScreens.Common.Messages
{
    /// <summary>
    /// Base pop-up payload passed between screens. The sender fills in the title, text, severity
    /// and buttons, and the receiver writes the user's answer back into Result on the same
    /// instance.
    /// </summary>
    public class PopUpMessage : IPopUpMessage
    {
        private string messageTitle;

        /// <summary>
        /// Gets or sets the message title.
        /// </summary>
        /// <value>
        /// The message title.
        /// </value>
        public string MessageTitle
        {
            get
            {
                return messageTitle;
            }

            set
            {
                messageTitle = value;
            }
        }

        private string messageContent;

        /// <summary>
        /// Gets or sets the message content.
        /// </summary>
        /// <value>
        /// The message content.
        /// </value>
        public string MessageContent
        {
            get
            {
                return messageContent;
            }

            set
            {
                messageContent = value;
            }
        }

        private string messageDetails;

        /// <summary>
        /// Gets or sets the message details.
        /// </summary>
        /// <value>
        /// The message details.
        /// </value>
        public string MessageDetails
        {
            get
            {
                return messageDetails;
            }

            set
            {
                messageDetails = value;
            }
        }

        private PopoUpMessageSeverity severity;

        /// <summary>
        /// Gets or sets the severity.
        /// </summary>
        /// <value>
        /// The severity.
        /// </value>
        public PopoUpMessageSeverity Severity
        {
            get
            {
                return severity;
            }

            set
            {
                severity = value;
            }
        }

        private PopUpMessageButton button;

        /// <summary>
        /// Gets or sets the button.
        /// </summary>
        /// <value>
        /// The button.
        /// </value>
        public PopUpMessageButton Button
        {
            get
            {
                return button;
            }

            set
            {
                button = value;
            }
        }

        /// <summary>
        /// Set by the pop-up after the user answers, so the sender should read it only once the
        /// prompt has closed.
        /// </summary>
        private UserInteractionResult result;

        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        /// <value>
        /// The result.
        /// </value>
        public UserInteractionResult Result
        {
            get
            {
                return result;
            }

            set
            {
                result = value;
            }
        }

        /// <summary>
        /// Plain flag with no logic here; any "do not show again" behaviour belongs to whoever
        /// reads it.
        /// </summary>
        private bool canShowAgain;

        /// <summary>
        /// Gets or sets a value indicating whether this instance can show again.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can show again; otherwise, <c>false</c>.
        /// </value>
        public bool CanShowAgain
        {
            get
            {
                return canShowAgain;
            }

            set
            {
                canShowAgain = value;
            }
        }

        /// <summary>
        /// The screen that raised the pop-up, so a receiver can tie the prompt to its owner.
        /// </summary>
        private IContent deviceScreenViewModel;

        /// <summary>
        /// Gets or sets the device screen view model.
        /// </summary>
        /// <value>
        /// The device screen view model.
        /// </value>
        public IContent DeviceScreenViewModel
        {
            get
            {
                return deviceScreenViewModel;
            }

            set
            {
                deviceScreenViewModel = value;
            }
        }
    }
}
