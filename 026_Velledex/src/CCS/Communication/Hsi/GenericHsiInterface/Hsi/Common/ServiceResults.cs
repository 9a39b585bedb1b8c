namespace Velledex.CCS.Communication.Hsi.GenericHsiInterface.Hsi.Common
{
    /// <summary>
    /// In all these enums, 0 is success and failures are negative.
    /// </summary>
    public enum TransferServiceErrorCode
    {
        Success = 0,                            //!< request executed without error

        /// <summary>
        /// Failure values count down from -1 in each enum, and the same number means different
        /// things in different enums.
        /// </summary>
        CancelledbyCaller = -1,               //!< request Cancelled by user.
        FailedUnknownServiceId = -2,         //!< unknown service in the Hart Provider
        NoExistingComRelation = -3,          //!< no existing communication relationship for the Id
        InvalidCommRelId = -4,                 //!< invalid communication relationship id
        InvalidSendDataContent = -5,         //!< invalid send data buffer
        InvalidReceiveDataContent = -6,      //!< invalid receive data buffer
        ParameterCheck = -7,                   //!< there is a parameter check problem
        ExceedParameterLimit = -8,    //!< there are too many subindex provided
        WrongModeForRequest = -9,          //!< the provider is not in a correct mode for the request
        WriteProhibitedByLock = -10,       //!< writing is prohibited by lock
        DataNeverWritable = -11,            
        DuplicateBlockTag = -12,               //!< block tag already exists at another block instance
        InvalidIndexSubIndexArg = -13,      //!< Error invalid index and subIndex argument for the request    
    }

    public enum ConnectServiceErrorCode
    {
        Success = 0,       //!< request executed without error

        FailedCancelled = -1,    //!< request Cancelled by user.
        CallFailed = -2,   //!< Call to Gateway Communication Provider failed
        FailedDeviceNotFound = -3,   //!< device with given tag and/or address was not found
        FailedInvalidAddress = -4,    //!< the MAC address is invalid
        FailedInvalidDeviceIdentification = -5,    //!< invalid device identification specifier
        FailedInvalidLinkIdArg = -6,      //!< invalid link id argument
        FailedInvalidOrdNumberArg = -7,    //!< invalid ord number argument

        // Other spellings of the members above.
        Good = Success
    }

    public enum DisconnectServiceErrorCode
    {
        Success = 0,            //!< request executed without error

        NoExistingComm = -1,         //!< there is no existing comm. relation to disconnect
        InvalidCommRelId = -2      //!< invalid comm ref id
    }


    public enum ScanServiceErrorCode
    {
        Success = 0,                   //!< request executed without error

        /// <summary>
        /// Not a failure, though it is not Success either. A check written as "!= Success" counts
        /// it as an error, and one written as "&lt; 0" does not.
        /// </summary>
        ScanAgain = 1,                 //!< scan must be performed again. Request has been accepted
        NotInitialized = -1,          //!< scan not executed due to not being initialized
        NotConnectedToNetwork = -2,  //!< not connected to the network
        NoDeviceFound = -3,           //!< no device found
        /// <summary>
        /// Returned when a reset arrives while the scan is still running.
        /// </summary>
        Aborted = -4,                      //!< Aborted because reset service was received in middle of scan
        ChannelNotActivated = -5,

        // Other spellings of the members above.
        Successful = Success,
        ScanAgainRequired = ScanAgain
    }


    public enum ResetScanServiceErrorCode
    {
        Success = 0,           //!< request executed without error

        NotInitialized = -1,  //!< scan not done because not initialized
        NotConnected = -2    //!< in process of reset from a connected state
    }


    public enum SetAddressServiceErrorCode
    {
        Success = 0,                            //!< request executed without error

        FailedCancelled = -1,    //!< request Cancelled by user.
        CallFailed = -2,      //!< Call to Gateway Communication Provider failed
        FailedNotInitialized = -3,   //!< not initialized
        FailedNotConnected = -4,      //!< not connected
        FailedNoDeviceFound = -5,      //!< no device found
        FailedDuplicateAddress = -6,   //!< device found with duplicate address
        FailedNewAddressNotAccepted = -7, //!< new address not accepted by device
        FailedInvalidOldAddress = -8,   //!< invalid old address 
        FailedInvalidNewAddress = -9,   //!< invalid new address 
        /// <summary>
        /// Setting an address needs the device to have no active connection.
        /// </summary>
        FailedDeviceConnected = -10    //!< device is connected and can not set address
    }


    public enum InitializeServiceErrorCode
    {
        Success = 0,        //!< request executed without error

        Failed = -1         //!< initialization failure
    }

    public enum ResetServiceErrorCode
    {
        Success = 0,        //!< request executed without error

        Failed = -1         //!< reset failure
    }
}
