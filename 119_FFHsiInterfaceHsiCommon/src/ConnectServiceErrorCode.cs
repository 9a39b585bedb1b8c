/*
 * Result codes for a connect service, each carrying readable text in a Description attribute that
 * callers can fetch through reflection. Success is 0 and every failure is negative, so checking
 * for a value below 0 is enough to spot a failure.
 */
using System.ComponentModel;

namespace FFHsiInterface.Hsi.Common
{
    public enum ConnectServiceErrorCode {
        [Description("OK / execution finished, connection established successfully")]
        Success = 0,

        [Description("Connect Failed / canceled by caller")]
        FailedCancelled = -1,
        
        /// <summary>
        /// CallFailed reports an unknown service ID rather than a failed connect.
        /// </summary>
        [Description("Call Failed / unknown service ID")]
        CallFailed = -2,

        [Description("Connect Failed / device not found")]
        FailedDeviceNotFound = -3,

        [Description("Connect Failed / invalid device node address")]
        FailedInvalidAddress = -4,

        [Description("Connect Failed / invalid device identification")]
        FailedInvalidDeviceIdentification = -5,

        [Description("Connect Failed / invalid LinkId Argument")]
        FailedInvalidLinkIdArg = -6,

        [Description("Connect Failed / invalid OrdinalNumber argument")]
        FailedInvalidOrdNumberArg = -7
    }
}
