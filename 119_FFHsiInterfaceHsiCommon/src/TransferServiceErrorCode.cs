using System.ComponentModel;

namespace FFHsiInterface.Hsi.Common
{
    /// <summary>
    /// Result codes for a transfer service, each with Description text. 0 means success with the
    /// result in the reply, and failures run from -1 to -13.
    /// </summary>
    public enum TransferServiceErrorCode {
        [Description("OK / execution finished, Reply contains the result")]
        Success = 0,

        [Description("Transfer Failed / canceled by caller")]
        CancelledbyCaller = -1,
        
        /// <summary>
        /// Refers to an unknown service ID rather than to the transfer itself.
        /// </summary>
        [Description("Call Failed / unknown service ID")]
        FailedUnknownServiceId = -2,

        [Description("Transfer Failed / no existing communication relation")]
        NoExistingComRelation = -3,

        [Description("Transfer Failed / invalid communication relation identifier")]
        InvalidCommRelId = -4,

        [Description("Transfer Failed / invalid sendData content")]
        InvalidSendDataContent = -5,

        [Description("Transfer Failed / invalid receiveData format")]
        InvalidReceiveDataContent = -6,

        [Description("Transfer Failed / parameter Check")]
        ParameterCheck = -7,

        [Description("Transfer Failed / exceeds Parameter Limits")]
        ExceedParameterLimit = -8,

        [Description("Transfer Failed / wrong Mode for Request")]
        WrongModeForRequest = -9,

        /// <summary>
        /// Returned when a write lock switch, or a write lock function block on an SIS device,
        /// blocks the write.
        /// </summary>
        [Description("Transfer Failed / write is prohibited by write lock switch or write lock Function Block for SIS devices")]
        WriteProhibitedByLock = -10,

        [Description("Transfer Failed / data value is never writeable")]
        DataNeverWritable = -11,

        [Description("Transfer Failed / duplicate BlockTag detected")]
        DuplicateBlockTag = -12,

        /// <summary>
        /// Applies only to a VIEW_READ transfer given bad INDEX or SUB_INDEX values; the trailing
        /// comma after it is legal C#.
        /// </summary>
        [Description("Invalid INDEX, SUB_INDEX argument provided with a “VIEW_READ” transfer")]
        InvalidIndexSubIndexArg = -13,
        
    }
}
