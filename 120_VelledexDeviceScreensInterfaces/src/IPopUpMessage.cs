namespace Velledex.DeviceScreens.Interfaces
{
    /// <summary>
    /// Message to display  
    /// </summary>
    public interface IPopUpMessage
    {
        /// <summary>
        /// Gets the message title.
        /// </summary>
        /// <value>
        /// The message title.
        /// </value>
        string MessageTitle { get; }

        /// <summary>
        /// Gets the message content.
        /// </summary>
        /// <value>
        /// The message content.
        /// </value>
        string MessageContent { get; }
       
        /// <summary>
        /// Gets the severity.
        /// </summary>
        /// <value>
        /// The severity.
        /// </value>
        PopoUpMessageSeverity Severity { get; }

        /// <summary>
        /// Gets the button.
        /// </summary>
        /// <value>
        /// The button.
        /// </value>
        PopUpMessageButton Button { get; }

        /// <summary>
        /// Gets the device screen view model on which the pop up message belongs.
        /// </summary>
        /// <value>
        /// The device screen view model.
        /// </value>
        IContent DeviceScreenViewModel { get;}   
        
        /// <summary>
        /// Gets or sets the result.
        /// </summary>
        /// <value>
        /// The result.
        /// </value>
        UserInteractionResult Result { get; set; }
    }
}
