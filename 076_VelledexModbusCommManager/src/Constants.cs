using System.ComponentModel;

namespace Velledex.Modbus.CommManager
{
    /// <summary>
    /// Represents a constants.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Represents a service error constant.
        /// </summary>
        public const string SERVICE_ERROR = "ServiceError";

        /// <summary>
        /// Represents a topology scan result constant.
        /// </summary>
        public const string TOPOLOGY_SCAN_RESULT = "TopologyScanResult";

        /// <summary>
        /// Represents a unknown constant.
        /// </summary>
        public const string UNKNOWN = "Unknown";

        /// <summary>
        /// Represents a response data constant.
        /// </summary>
        public const string RESPONSE_DATA = "ResponseData";

        /// <summary>
        /// Represents a response code constant.
        /// </summary>
        public const string RESPONSE_CODE = "ResponseCode";

        /// <summary>
        /// Function code
        /// </summary>
        public const string FUNCTION = "FUNCTION";

        /// <summary>
        /// Sub function code
        /// </summary>
        public const string SUBFUNCTION = "SUBFUNCTION";

        /// <summary>
        /// Start address
        /// </summary>
        public const string READ_ADDRESS = "READ_ADDRESS";

        /// <summary>
        /// Count
        /// </summary>
        public const string READ_COUNT = "READ_COUNT";

        /// <summary>
        /// Start address
        /// </summary>
        public const string WRITE_ADDRESS = "WRITE_ADDRESS";

        /// <summary>
        /// Count
        /// </summary>
        public const string WRITE_COUNT = "WRITE_COUNT";
    }

    /// <summary>
    /// Represents a Initialize service error codes.
    /// </summary>
    public enum InitializeServiceErrorCode
    {
        /// <summary>
        /// OK
        /// </summary>
        [Description("OK")]
        Success = 0,

        /// <summary>
        /// Failed
        /// </summary>
        [Description("Failed")]
        Failed = -1,

        /// <summary>
        /// Failed / initialization failed
        /// </summary>
        [Description("Failed / initialization failed")]
        Initialization_Failed = -2
    }

    /// <summary>
    /// Represents a Reset service error codes.
    /// </summary>
    public enum ResetServiceErrorCode
    {
        /// <summary>
        /// OK
        /// </summary>
        [Description("OK")]
        Success = 0,

        /// <summary>
        /// Failed
        /// </summary>
        [Description("Failed")]
        Failed = -1,

        /// <summary>
        /// Failed / reset failed
        /// </summary>
        [Description("Failed / reset failed")]
        Reset_Failed = -2
    }

    /// <summary>
    /// Represents a connect service error codes.
    /// </summary>
    public enum ConnectServiceErrorCode
    {
        /// <summary>
        /// OK / execution finished, connection established successfully.
        /// </summary>
        [Description("OK / execution finished, connection established successfully")]
        Success = 0,

        /// <summary>
        /// Connect Failed / canceled by caller.
        /// </summary>
        [Description("Connect Failed / canceled by caller")]
        FailedCancelled = -1,

        /// <summary>
        /// Call Failed / unknown service ID .
        /// </summary>
        [Description("Call Failed / unknown service ID")]
        FailedUnknownServiceID = -2,

        /// <summary>
        /// Connect Failed / device not found.
        /// </summary>
        [Description("Connect Failed / device not found")]
        FailedDeviceNotFound = -3,

        /// <summary>
        /// Connect Failed / invalid device address.
        /// </summary>
        [Description("Connect Failed / invalid device address")]
        FailedInvalidAddress = -4,

        /// <summary>
        /// Connect Failed / invalid device identification.
        /// </summary>
        [Description("Connect Failed / invalid device identification")]
        FailedInvalidDeviceIdentification = -5,

        /// <summary>
        /// Connect Failed / address is null or invalid
        /// </summary>
        [Description("Connect Failed / address is null or invalid")]
        NullInvalidArguements = -6,

        /// <summary>
        /// Connect Failed / communication relation identifier is null or invalid
        /// </summary>
        [Description("Connect Failed / communication relation identifier is null or invalid")]
        NullInvalidArgumentsCommReln = -7,

        /// <summary>
        /// Connect Failed / invalid arguments
        /// </summary>
        [Description("Connect Failed / invalid arguments")]
        InvalidArguments = -8,

        /// <summary>
        /// Connect Failed / general error
        /// </summary>
        [Description("Connect Failed / general error")]
        GeneralError = -9
    }

    /// <summary>
    /// Represents a connect service error codes.
    /// </summary>
    public enum DisconnectServiceErrorCode
    {
        /// <summary>
        /// OK / disconnect finished successfully.
        /// </summary>
        [Description("OK / disconnect finished successfully")]
        Success = 0,

        /// <summary>
        /// Disconnect Failed / no existing communication relation.
        /// </summary>
        [Description("Disconnect Failed / no existing communication relation")]
        NoExistingComm = -1,

        /// <summary>
        /// Disconnect Failed / invalid communication relation identifier.
        /// </summary>
        [Description("Disconnect Failed / invalid communication relation identifier")]
        InvalidCommRelId = -2,

        /// <summary>
        /// Disconnect Failed / communication relation identifier is null or invalid
        /// </summary>
        [Description("Disconnect Failed / communication relation identifier is null or invalid")]
        NullInvalidArguments = -3,

        /// <summary>
        /// Disconnect Failed / general error
        /// </summary>
        [Description("Disconnect Failed / general error")]
        GeneralError = -4
    }

    /// <summary>
    /// Represents a transfer service error codes.
    /// </summary>
    public enum TransferServiceErrorCode
    {
        /// <summary>
        /// OK / execution finished, ResponseData and RESPONSE_CODES contain the results.
        /// </summary>
        [Description("OK / execution finished, ResponseData and RESPONSE_CODES contain the results")]
        Success = 0,

        /// <summary>
        /// Transfer Failed / canceled by caller.
        /// </summary>
        [Description("Transfer Failed / canceled by caller")]
        CancelledbyCaller = -1,

        /// <summary>
        /// Call Failed / unknown service ID . 
        /// </summary>
        [Description("Call Failed / unknown service ID")]
        FailedUnknownServiceID = -2,

        /// <summary>
        /// Transfer Failed / no existing communication relation .
        /// </summary>
        [Description("Transfer Failed / no existing communication relation")]
        NoExistingComRelation = -3,

        /// <summary>
        /// Transfer Failed / invalid communication relation identifier.
        /// </summary>
        [Description("Transfer Failed / invalid communication relation identifier")]
        InvalidCommRelId = -4,

        /// <summary>
        /// Transfer Failed / invalid sendData content.
        /// </summary>
        [Description("Transfer Failed / invalid sendData content")]
        InvalidSendDataContent = -5,

        /// <summary>
        /// Transfer Failed / invalid receiveData format.
        /// </summary>
        [Description("Transfer Failed / invalid receiveData format")]
        InvalidReceiveDataContent = -6,

        /// <summary>
        /// Transfer Failed / argument is null or invalid
        /// </summary>
        [Description("Transfer Failed / argument is null or invalid")]
        NullInvalidArgument = -7,

        /// <summary>
        /// Transfer Failed / request data is null or invalid
        /// </summary>
        [Description("Transfer Failed / request data is null or invalid")]
        NullInvalidArgumentReqData = -8,

        /// <summary>
        /// Transfer Failed / general error
        /// </summary>
        [Description("Transfer Failed / general error")]
        GeneralError = -9
    }

    /// <summary>
    /// Represents a scan error codes.
    /// </summary>
    public enum ScanServiceErrorCode
    {
        /// <summary>
        /// OK / scan completed .
        /// </summary>
        [Description("OK / scan completed")]
        Success = 0,

        /// <summary>
        /// OK / get complete scan result by calling Scan again.
        /// </summary>
        [Description("OK / get complete scan result by calling Scan again")]
        ScanAgain = 1,

        /// <summary>
        /// Failed / not initialized.
        /// </summary>
        [Description("Failed / not initialized")]
        NotInitialized = -1,

        /// <summary>
        /// Failed / not connected to a network.
        /// </summary>
        [Description("Failed / not connected to a network")]
        NotConnectedToNetwork = -2,

        /// <summary>
        /// Failed / no device found , the topology scan is empty.
        /// </summary>
        [Description("Failed / no device found, the topologyScanResult is empty")]
        NoDeviceFound = -3,

        /// <summary>
        /// Failed / scan failed
        /// </summary>
        [Description("Failed / scan failed")]
        Scan_Failed = -4
    }

    /// <summary>
    /// Represents a reset scan error codes.
    /// </summary>
    public enum ResetScanServiceErrorCode
    {
        /// <summary>
        /// OK
        /// </summary>
        [Description("OK")]
        Success = 0,

        /// <summary>
        /// Failed /not initialized
        /// </summary>
        [Description("Failed /not initialized")]
        NotInitialized = -1,

        /// <summary>
        /// Failed / not connected to a network
        /// </summary>
        [Description("Failed /not connected to a network")]
        NotConnected = -2,

        /// <summary>
        /// Failed / reset scan failed
        /// </summary>
        [Description("Failed / reset scan failed")]
        Reset_Scan_Failed = -3,
    }
}
