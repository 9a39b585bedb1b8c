// Stand-in for Fdi.DeviceAccess.StatusCode (FDI host libraries): the status of each FDI device
// access result, with the codes the project's code names.
namespace Fdi.DeviceAccess
{
    public enum StatusCode : uint
    {
        Good = 0,
        Success = Good,
        GoodEdited = 0x00DC0000,
        GoodPostActionFailed = 0x00DD0000,
        GoodLocalOverride = 0x00960000,
        GoodDependentValueChanged = 0x00E00000,
        Uncertain = 0x40000000,
        Bad = 0x80000000,
        BadUnexpectedError = 0x80010000,
        UnexpectedError = BadUnexpectedError,
        BadOutOfService = 0x808D0000,
        BadNodeIdInvalid = 0x80330000,
        BadAttributeIdInvalid = 0x80350000,
        BadIndexRangeInvalid = 0x80360000,
        BadNotWritable = 0x803B0000,
        BadOutOfRange = 0x803C0000,
        BadNotSupported = 0x803D0000,
        BadTypeMismatch = 0x80740000,
        BadTooManyOperations = 0x80100000,
        BadDeviceFailure = 0x808B0000,
        BadDeviceNotResponding = 0x80D00000,
        BadConfigurationError = 0x80890000,
        UnknownMonitoredItemId = 0x80420000,
    }
}
