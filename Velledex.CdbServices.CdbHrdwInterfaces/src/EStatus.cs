namespace Velledex.CdbServices.CdbHrdwInterfaces
{
    /// <summary>
    /// Result of a CDB board API call, and the status byte a confirmation carries on the wire.
    /// Callers spell several statuses in more than one way; each status is one member under its
    /// fullest name, and the other spellings point at it.
    /// </summary>
    public enum EStatus
    {
        // Success (every spelling the callers use).
        CDB_ACK_SUCCESS = 0x00,
        Success = CDB_ACK_SUCCESS,
        NoError = CDB_ACK_SUCCESS,
        SUCCESS = CDB_ACK_SUCCESS,
        OK = CDB_ACK_SUCCESS,
        Ok = CDB_ACK_SUCCESS,
        ERR_OK = CDB_ACK_SUCCESS,

        // A request the board could not carry out.
        CDB_ACK_FAILURE = 0x01,
        ERR_NOT_OK = CDB_ACK_FAILURE,
        ERROR = CDB_ACK_FAILURE,

        // No confirmation within the request's timeout.
        CDB_ACK_TIMEOUT = 0x02,
        ETIMEOUT = CDB_ACK_TIMEOUT,

        // The API manager has not been initialized (or was uninitialized).
        ApiManagerNotInitialized = 0x03,
        ApiNotInitialized = ApiManagerNotInitialized,
        NotInitialized = ApiManagerNotInitialized,
        Uninitialized = ApiManagerNotInitialized,
        NOT_INITIALIZED = ApiManagerNotInitialized,
        EINITIALIZED = ApiManagerNotInitialized,
        CDB_E_NOT_INIT = ApiManagerNotInitialized,

        // The request could not be handed to the serial link.
        ApiCommunicationError = 0x04,
        TransmitUnsuccessful = ApiCommunicationError,
        TransmitFailed = ApiCommunicationError,
        Tx_Rx_Error = ApiCommunicationError,
        SEND_FAILURE = ApiCommunicationError,
        ETRANSMIT = ApiCommunicationError,
        CDB_E_SERIAL_COMM = ApiCommunicationError,

        // A measurement of the same object is still running.
        DiagOperationInProgress = 0x05,
        CurrentMeasurementInProgress = DiagOperationInProgress,

        // A hardware configuration is still running.
        ConfigInProgress = 0x06,
        ECONFIGURING = ConfigInProgress,

        NotEnoughBatteryCharge = 0x07,
        InvalidConfigPassed = 0x08,

        // Characterization data (XML or flash image) could not be parsed.
        XmlParsingFailed = 0x09,
        ParsingFailed = XmlParsingFailed,

        // No status known yet.
        CDB_STATUS_UKNOWN = 0x0A,
        NONE = CDB_STATUS_UKNOWN,

        // Characterization data.
        ERR_CHARACTERIZATION_FORMAT_NOT_SUPPORTED = 0x10,
        CharacterizationUnSupportedVersion = ERR_CHARACTERIZATION_FORMAT_NOT_SUPPORTED,
        ERR_CHARACTERIZATION_FORMAT_NOT_RECOGNIZED = 0x11,
        ERR_CHARACTERIZATION_FORMAT_FORWRONG_XML_FILE = 0x12,
        ERR_CHARACTERIZATION_DATA_NOT_UPDATED = 0x13,
        ERR_CHARACTERIZATION_REPORT_NOT_UPDATED = 0x14,
        ERR_CHARACTERIZATION_OVERALL_STATUS_FAILED = 0x15,
        ERR_INCOMPATIBLE_DATA = 0x16,
        ERR_CDB_DATA_NOT_PRESENT = 0x17,
        ERR_CDB_TEMP_ADJUST_FAIL = 0x18,
        CalCfgPointConstJsonSectNotFound = 0x19,
        CalCfgTempConstJsonSectNotFound = 0x1A,
        CalCfgCalculationError = 0x1B,
        CharUploadFailed = 0x1C,
        CharUploadIncorrectSegmentLength = 0x1D,

        // Failures the board reports in a set-mode confirmation. The members between
        // ErrorVerlRtryDvrBusy and ErrorInvldHstRtryDlrBusy are the read-back (range check)
        // failures; callers test for them by that ordering.
        ErrorHardware = 0x20,
        ErrorDegradedCommunication = 0x21,
        ErrorLimitedCommunication = 0x22,
        ErrorValveDetected = 0x23,
        ErrorVerlRtryDvrBusy = 0x24,
        ErrorVoltageReadBackOutOfRange = 0x25,
        ErrorCurrentReadBackOutOfRange = 0x26,
        ErrorInvldHstRtryDlrBusy = 0x27
    }
}
