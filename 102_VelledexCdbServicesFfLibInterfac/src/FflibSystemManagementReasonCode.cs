/*
 * System management reason codes from 0 to 22, each given explicitly and grouped in runs: data
 * link errors 3 to 6, failed responder replies 7 to 12, mismatches 13 to 16, remote errors 17 to
 * 21 and a timeout at 22.
 */
namespace Velledex.CdbServices.FfLib.Interfaces
{
    /// <summary>
    /// Every value is written out, so reordering the members leaves their codes unchanged;
    /// GetSmErrorString takes this type.
    /// </summary>
    public enum FflibSystemManagementReasonCode : uint
    {
        SmRcNoError = 0,
        SmRcServiceNotSupported = 1,
        SmRcInvalidParameter = 2,
        SmRcDllErrorInsuficientResource = 3,
        SmRcDllErrorSendingQueueFull = 4,
        SmRcDllErrorTimeoutBeforeTransmission = 5,
        SmRcDllErrorReasonUnspecified = 6,
        SmRcFailedResponderSetPdTag = 7,
        SmRcFailedResponderWhoHasPdTag = 8,
        SmRcFailedResponderSetAddr = 9,
        SmRcFailedResponderIdentify = 10,
        SmRcFailedResponderEnableSmOp = 11,
        SmRcFailedResponderClearAddress = 12,
        SmRcMultipleResponderFromWhoHasPdTag = 13,
        SmRcNonMatchingPdTagWhoHasPdTag = 14,
        SmRcNonMatchingPdTagIdentify = 15,
        SmRcNonMatchingDevIdIdentify = 16,
        SmRcRemoteErrorInvalidState = 17,
        SmRcRemoteErrorPdTagDoesntMatch = 18,
        SmRcRemoteErrorDevIdDoesntMatch = 19,
        SmRcRemoteErrorSmibObjectWriteFailed = 20,
        SmRcRemoteErrorStartingSmOperational = 21,
        SmRcTimeout = 22,
    }
}
