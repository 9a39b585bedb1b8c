/*
 * Packs an FMS error class and a code into one uint. Each class starts 256 above the one before
 * it, so the high byte holds the class number (1 to 8, the same numbers FmsErrorClass uses) and
 * the low byte counts up from 0 within that class.
 */
namespace Velledex.CdbServices.FfLib.Interfaces
{
    public enum FmsErrorCodes : uint
    {
        FmsEcUnknown = 0x0000,
        FF_NO_ERROR = FmsEcUnknown,
        /// <summary>
        /// FmsEcVfdState is 0x100, while 0 itself, under both FmsEcUnknown and FF_NO_ERROR, belongs
        /// to no class.
        /// </summary>
        FmsEcVfdState = FmsEcUnknown + 256,
        FmsEcDappUnknownAppRef = FmsEcVfdState + 256,
        FmsEcDappAppUnreachable,
        FmsEcDdefUnknown = FmsEcDappUnknownAppRef + 256,
        FmsEcDdefObjectUndefined,
        FmsEcDdefObjectAttributesInconsistant,
        FmsEcDdefNameAlreadyExists,
        FmsEcDresUnknown = FmsEcDdefUnknown + 256,
        FmsEcDresMemoryUnavailable,
        FmsEcDservUnknown = FmsEcDresUnknown + 256,
        FmsEcDsrvObjectStateConflict,
        FmsEcDsrvPduSize,
        FmsEcDsrvObjectConstraintConflict,
        FmsEcDsrvParameterInconsistent,
        FmsEcDsrvIllegalParameter,
        FmsEcDaccUnknown = FmsEcDservUnknown + 256,
        FmsEcDaccObjectInvalidated,
        /// <summary>
        /// FmsEcDaccUnknown is 0x600, so FmsEcDaccHardwareFault, two places after it, is 0x602.
        /// </summary>
        FmsEcDaccHardwareFault,
        FmsEcDaccObjectAccessDenied,
        FmsEcDaccInvalidAddress,
        FmsEcDaccObjectAttributeInconsistent,
        FmsEcDaccObjectAccessUnsupported,
        FmsEcDaccObjectNonExistant,
        FmsEcDaccTypeConflict,
        FmsEcDaccNamedAccessUnsupported,
        FmsEcDaccAccessToElementUnsupported,
        FmsEcDodUnknown = FmsEcDaccUnknown + 256,
        FmsEcDodNameLengthOverflow,
        FmsEcDodOverDraft,
        FmsEcDodWriteProtected,
        FmsEcDodExtensionLengthOverflow,
        FmsEcDodOdDescriptionLengthOverflow,
        FmsEcDodOperationalProblem,
        FmsEcDotherUnknownFbServiceError = FmsEcDodUnknown + 256,
        FmsEcDotherParameterCheck,
        FmsEcDotherExceedsParameterLimits,
        FmsEcDotherWrongModeForRequest,
        FmsEcDotherWriteProhibited,
        FmsEcDotherDataValueIsNotWritable,
        FmsEcDotherInstantiateNotSupported,
        FmsEcDotherDeleteNotSupported,
        FmsEcDotherAlarmAlreadyAcknowlededged,
        FmsEcDotherDefaultValueSet,
        FmsEcDotherSetToNearestValue,
        FmsErrorDotherParameterNotImplemented,
        FmsEcDotherIncorrectFormat,
        FmsEcDotherInvalidDate,
        FmsEcDotherParameterChangedNotPermitted,
        FmsEcDotherProcessOutOfRange,
        FmsEcDotherAutomaticZeroFailure,
        FmsEcDotherDeviceBusy,
        FmsEcDotherUpdateFailed,
        FmsEcDotherInvalidConfiguration,
        FmsEcDotherExcessCorrection,
        FmsEcDotherCalibrationFailed,
        /// <summary>
        /// This last member is 0x800 + 22 = 0x816; a class can hold at most 256 codes before its
        /// numbers run into the range of the next class.
        /// </summary>
        FmsEcDotherCalibrationInProgress
    }
}
