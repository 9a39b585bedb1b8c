/*
 * Serial link result codes stored as uint and numbered implicitly, from 0 for success up to 12 for
 * EicTxTransmitNackTimeout; GetSerialCommErrorString maps them to text.
 */
namespace Velledex.CdbServices.FfLib.Interfaces
{
    public enum SerialCommErrorCodes : uint
    {
        SerialCommSuccess = 0,
        SerialCommFailure,
        SerialCommXmitQueueFull,
        SerialCommXmitPortClosed,
        SerialCommRcvQueueOverflow,
        SerialCommRcvDataError,
        SerialCommLinkBroken,
        SerialCommLinkUnstable,
        SerialCommWaitForRspTimeout,
        SerialCommReject,
        SerialCommAbort,
        SerialCommUndefinedService,
        EicTxTransmitNackTimeout
    }
}
