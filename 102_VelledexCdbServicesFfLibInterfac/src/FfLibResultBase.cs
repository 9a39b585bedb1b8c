/*
 * Base of the FF stack results in this namespace; each result type adds its own data and inherits
 * the status code, status text and derived error kind. Both status fields are settable, so the
 * kind is worked out again on every read.
 */
namespace Velledex.CdbServices.FfLib.Interfaces
{
    /// <summary>
    /// Status every FF stack result carries: the stack's error code, its text, and the kind of error it is.
    /// </summary>
    public class FfLibResultBase
    {
        public FfLibResultBase(FflibErrorCodes ffLibStatus, string ffLibStatusString)
        {
            FfLibStatus = ffLibStatus;
            FfLibStatusString = ffLibStatusString;
        }

        public FflibErrorCodes FfLibStatus { get; set; }

        public string FfLibStatusString { get; set; }

        public FflibErrorType FfLibStatusType
        {
            get
            {
                // Only the six codes named below map to a specific kind;
                // FflibEcSerialCommQueueFull, for example, gives FflibCommunicationError.
                switch (FfLibStatus)
                {
                    case FflibErrorCodes.FflibEcSuccess:
                        return FflibErrorType.FflibNoError;
                    case FflibErrorCodes.FflibEcFmsError:
                    case FflibErrorCodes.FflibEcFmsRequestRejected:
                    case FflibErrorCodes.FflibEcNegDeviceResponse:
                        return FflibErrorType.FflibResponseCodeError;
                    case FflibErrorCodes.FflibEcSerialCommUnavailable:
                    case FflibErrorCodes.FflibEcSerialCommQueueFull:
                    case FflibErrorCodes.FflibEcSerialCommError:
                        return FflibErrorType.FflibCommunicationError;
                    // Any other code counts as a stack error.
                    default:
                        return FflibErrorType.FflibFflibStackError;
                }
            }
        }
    }
}
