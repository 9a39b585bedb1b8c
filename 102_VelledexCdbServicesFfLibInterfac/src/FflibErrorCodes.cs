/*
 * Library result codes stored as uint. Members without an explicit value number themselves from 0
 * upward in declaration order, and a set of short alias names follows that reuse existing values.
 * SetDeviceAddress, SetDeviceTag and StartStopFunctionBlockBackgroundReadTask return these codes
 * directly, and GetFfLibErrorString turns one into text.
 */
namespace Velledex.CdbServices.FfLib.Interfaces
{
    public enum FflibErrorCodes : uint
    {
        FflibEcSuccess = 0,
        /// <summary>
        /// Each member without a value is one more than the member above it, so FflibEcPtrOrLength
        /// is 1 and FflibEcDeviceIdNotFound is 26; inserting a member anywhere in the list shifts
        /// every later number, which changes any code that has been stored or exchanged.
        /// </summary>
        FflibEcPtrOrLength,
        FflibEcSerialCommUnavailable,
        FflibEcSerialCommQueueFull,
        FflibEcSerialCommError,
        FflibEcFmsError,
        FflibEcBadDeviceId,
        FflibEcDeviceUploadNotComplete,
        FflibEcUnknownVcrClass,
        FflibEcNoSelectorAvailable,
        FflibEcUnknownVcrType,
        FflibEcUnknownVcrRole,
        FflibEcUnknownVcrPriority,
        FflibEcNoAvailableHostVcrs,
        FflibEcResStringNotFound,
        FflibEcVcrNotOpen,
        FflibEcCouldNotOpenVcr,
        FflibEcCouldNotGetDmSyncObject,
        FflibEcCouldNotGetSeqIdSyncObject,
        FflibEcCouldNotGetWriteBufferSyncObject,
        FflibEcCouldNotGetReadBufferSyncObject,
        FflibEcCouldNotGetCreateVcrSyncObject,
        FflibEcCouldNotGetNmVcrSyncObject,
        FflibEcCouldNotGetSyncMessageSyncObject,
        FflibEcCouldNotGetRecThreadPostMessageSyncObject,
        FflibEcUnknownVfdType,
        FflibEcDeviceIdNotFound,
        FflibEcFbOutOfRange,
        FflibEcIncompatibleStaticDescription,
        FflibEcVcrDynamicListNotSupported,
        FflibEcIllegalOperationToHostStack,
        FflibEcDeviceIsNotOnline,
        FflibEcBlockSizeToLarge,
        FflibEcSmOperationAlreadyPending,
        FflibEcMustSetTagBeforeSettingAddress,
        FflibEcOnlyPermanentAddressWhenAtTemporaryAddress,
        FflibEcCannotChangeAddressOfVisitorDevice,
        FflibEcCannotChangeAddressOfStandardAddress,
        FflibEcCannotSetAddressToVisitorAddress,
        FflibEcCannotSetAddressToStandardAddress,
        FflibEcPermanentAddressAlreadyInUse,
        FflibEcVcrConnectionAborted,
        FflibEcFmsRequestRejected,
        FflibEcDeviceT2TooSmall,
        FflibEcFflibStackClosed,
        FflibEcMoreSchedThanFflibSupports,
        FflibEcMoreSchedThanDeviceSupports,
        FflibEcBlockStartTimeTooLarge,
        FflibEcDefineMe,
        FflibEcLocalVfunVnunError,
        FflibEcRemoteVfunVnunError,
        FflibEcSmprCreationFailed,
        FflibEcSmprNotFound,
        FflibEcNoFbInThisDevice,
        FflibEcNegDeviceResponse,
        FflibEcVcrNotConfigured,
        FflibEcAttemptToAccessUnreadVariable,
        FflibEcUnknownErrorCode,
        FflibEcTimeoutOnSyncMessage,
        FflibEcTooManyVcrs,
        FflibEcTooManyFbScheds,
        FflibEcTooManyVfds,
        FflibEcCalledCreateNewStaticTableTwice,
        FflibEcParameterNotDefinedInDdTables,
        FflibEcVariableNotWriteable,
        FflibEcLessDataInResponseThanExpected,
        FflibEcBadVcrId,
        FflibCannotSetAddressToHostAddress,
        FflibEcNoFreeVcrsInFieldDevice,
        FflibEcDeviceUploadNotAllowed,
        FflibEcDuringHostUpload,
        FflibEcDuringDeviceUpload,
        /// <summary>
        /// Its value, 72, equals the number of members declared above it.
        /// </summary>
        FflibEcLastEntry,

        // Short names the callers use for the codes above.
        Success = FflibEcSuccess,
        /// <summary>
        /// Aliases add no new values: Success and Ok are both 0, and CnfError and ResponseError are
        /// both 5, so a switch cannot use two aliases of the same value as case labels, and
        /// ToString on such a value may print any of its names.
        /// </summary>
        Ok = FflibEcSuccess,
        CnfError = FflibEcFmsError,
        ResponseError = FflibEcFmsError,
        AckNackFailed = FflibEcSerialCommError,
        DeviceNotFound = FflibEcDeviceIdNotFound,
        DeviceConsideredOffline = FflibEcDeviceIsNotOnline,
        CannotPerformOperationOnHandHeld = FflibEcIllegalOperationToHostStack,
        CannotRestartWithoutResourceBlock = FflibEcNoFbInThisDevice,
        InvalidSpecifier = FflibEcPtrOrLength
    }
}
