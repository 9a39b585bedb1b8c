namespace Velledex.CCS.UipHosting.Interfaces
{
    /// <summary>
    /// Enumerates DTM status return codes.
    /// </summary>
    public enum UipErrorCodes
    {
        /// <summary>
        /// The operation was performed sucessfully.
        /// </summary>
        Success = 0,

        /// <summary>
        /// The operation was not successfully completed because of an unknown error.
        /// </summary>
        UnknownError,

        /// <summary>
        /// The operation was not completed because the Dtm ui could not be closed.
        /// </summary>
        FailedToCloseDtmUi,

        /// <summary>
        /// The operation was not completed because the Dtm Ui did not open correctly.
        /// </summary>
        FailedToOpenDtmUi,

        /// <summary>
        /// The operation was not completed because because the Dtm Ui did not open as a modal
        /// </summary>
        FailedToOpenDtmUiModal,

        /// <summary>
        /// The operation was not completeley because an error occured while executing the select custom action
        /// </summary>
        ErrorExecutingUipCustomAction,

        /// <summary>
        /// The operation was not completeley because an error occured while executing the select help action
        /// </summary>
        ErrorExecutingHelpAction,

        /// <summary>
        /// An error has occured while executing the ok action
        /// </summary>
        ErrorExecutingOkAction,

        /// <summary>
        /// An error has occured while executing the apply action
        /// </summary>
        ErrorExecutingApplyAction,

        /// <summary>
        /// An error has occured while executing the close action
        /// </summary>
        ErrorExecutingCloseAction,

        /// <summary>
        /// The path specified for the Fdi Uip is invalid.
        /// </summary>
        InvalidUipPath,

        /// <summary>
        /// The file specified for the Fdi Ui does not exist.
        /// </summary>
        UipFileDoesNotExist,

        /// <summary>
        /// Unable to load assembly for the Dtm Ui
        /// </summary>
        FailedToLoadUipFileAssembly,

        /// <summary>
        /// Reflection error when loading control
        /// </summary>
        UipReflectionError,

        /// <summary>
        /// The Uip control is not valid
        /// </summary>
        UipControlIsNotValid,

        /// <summary>
        /// The Uip failed to initialize.
        /// </summary>
        FailedToInitializeUip,

        /// <summary>
        /// Failed to start the wait popup window.
        /// </summary>
        FailedToShowProgressBar,

        /// <summary>
        /// The Uip Version is not supported
        /// </summary>
        UipVersionIsNotSupported,

        /// <summary>
        /// The connection to the server was disconnected.
        /// </summary>
        DisconnectedFromServer,
                
        /// <summary>
        /// The device is not locked.
        /// </summary>
        DeviceIsNotLocked,
                
        /// <summary>
        /// The function to retrieve locked state from the server failed.
        /// </summary>
        FailedToRetrieveDeviceLock,
                
        /// <summary>
        /// The device is not in direct access mode.
        /// </summary>
        DeviceIsNotInDirectAccess,
                
        /// <summary>
        /// Failes to enter direct access send command failed.
        /// </summary>
        FailedToEnterDirectAccess,

        /// <summary>
        /// The information (metadata) of the UIP could not be retrieved.
        /// </summary>
        CannotGetUipMetadata,

        /// <summary>
        /// An argument passed to the UIP host was not valid.
        /// </summary>
        InvalidArgument
    }
}
