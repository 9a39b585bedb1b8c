/*
 * Defines the enums shared by the serial-communication types: status codes, port and channel
 * identifiers, baud rates, client identifiers with aliases, and log priorities.
 */
namespace Velledex.CdbServices.SerialCommInterfaces
{
    /// <summary>
    /// Codes run from 0 to 11, with 0 for success; the uint base type matches the return type of
    /// XmitReq.
    /// </summary>
    public enum ESerialCommStatus : uint
    {
        SerialCommSuccess = 0x00000000,
        SerialCommFailure = 0x00000001,
        SerialCommXmitQueueFull = 0x00000002,
        SerialCommXmitPortClosed = 0x00000003,
        SerialCommRcvQueueOverflow = 0x00000004,
        SerialCommRcvDataError = 0x00000005,
        SerialCommLinkBroken = 0x00000006,
        SerialCommLinkUnstable = 0x00000007,
        SerialCommWaitForRspTimeout = 0x00000008,
        SerialCommReject = 0x00000009,
        SerialCommAbort = 0x0000000A,
        SerialCommUndefinedService = 0x0000000B
    }

   
    /// <summary>
    /// Members take implicit values 0 to 8, so SerialUsb is 8.
    /// </summary>
    public enum EPortId : byte
    {
        SerialPort1,
        SerialPort2,
        SerialPort3,
        SerialPort4,
        SerialPort5,
        SerialPort6,
        SerialPort7,
        SerialPort8,
        SerialUsb
    }

    /// <summary>
    /// Each member's value is the rate itself, so casting Br57600 to uint gives 57600.
    /// </summary>
    public enum EBaudRate : uint
    {
        Br19200 = 19200,
        Br38400 = 38400,
        Br57600 = 57600,
        Br115200 = 115200
    }

    public enum EScClient : byte
    {
        ScClientHstStk,       
        ScClientCdbHrdw,       
        ScClientDebug,
        ScClientUsbHostStk,
        ScClientUsbCdbHrdw,
        ScClientUsbImx,

        // Other spellings of the CDB hardware client used by its callers.
        Cdb = ScClientCdbHrdw,
        /// <summary>
        /// Every alias has the value 1, like ScClientCdbHrdw, so ToString may report any of these
        /// names, and a switch cannot list them as separate cases.
        /// </summary>
        CDB_CLIENT = ScClientCdbHrdw,
        CanEvent = ScClientCdbHrdw,
        ClientA = ScClientCdbHrdw,
        Application = ScClientCdbHrdw,
        DIAGNOSTICS = ScClientCdbHrdw,
        EM_SC_CLIENT_CDB2 = ScClientCdbHrdw
    }

    /// <summary>
    /// Result of a transmit request, as ESerialCommStatus (another spelling used by callers).
    /// </summary>
    public enum ETxReqStatus : uint
    {
        /// <summary>
        /// The only member equals 0, so a uint XmitReq result of 0 matches it after a cast.
        /// </summary>
        TX_REQ_STATUS_SUCCESS = ESerialCommStatus.SerialCommSuccess
    }

    

    /// <summary>
    /// Members 0 to 2 share values and name stems with the first three EScClient members; member 3
    /// differs.
    /// </summary>
    public enum EScChan : byte
    {
        ScChanHstStk,
        ScChanCdbHrdw,
        ScChanDebug,
        ScChanImxRouter
    }

    /// <summary>
    /// Values run from SILENT at 0 to VERBOSE at 6, the range that LogArgs casts its byte into.
    /// </summary>
    public enum ELogPriority : byte
    {
        SILENT,
        FATAL,
        ERROR,
        WARNING,
        INFO,
        DEBUG,
        VERBOSE
    }
}
