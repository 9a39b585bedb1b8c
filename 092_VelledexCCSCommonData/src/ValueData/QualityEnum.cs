/*
 * Value quality states numbered by position from Good at 0 to GoodLocalOverride at 37. These are
 * not flags, so one value holds exactly one state.
 */
namespace Velledex.CCS.Common.Data.ValueData
{
    public enum QualityEnum
    {
        /// <summary>
        /// Good is 0, so default(QualityEnum) and any unassigned field read as Good.
        /// </summary>
        Good,
        DominantParameterValuePending,
        DependentParameterValuePending,
        RefreshPending,
        DdDefaultValue,
        HostDefaultValue,
        FileDefaultValue,
        UserModified,
        DeviceWarning,
        DeviceError,
        DeviceCommunicationError,
        StatusError,
        ConfigChanged,
        InvalidDataFromDevice,
        ExternalDefaultValue,
        ShuttingDown,
        Invalidated,
        FailedToExecuteVariableRefreshAction,
        ValueOutOfRange,
        /// <summary>
        /// Uncertain is 19, and Uncertain_NoSpecificReason has the same value.
        /// </summary>
        Uncertain,
        BadPending,
        BadDeviceConfigured,
        OutOfService,
        Substitute,
        SpecialRight,
        PendingDownload,
        Disturbed,
        InvalidConversionInProgress,
        Unavailable,
        NotAvailable,
        ValueNotInitialized,
        ConstantFtPos,
        GoodCascade,
        BadConfigError,
        BadSensorFailure,
        UncertainLastUsableValue,
        UncertainSensorNotAccurate,
        GoodLocalOverride,

        // Other spellings of the members above.
        Uncertain_NoSpecificReason = Uncertain,
        /// <summary>
        /// Has the same value as OutOfService, which is 22.
        /// </summary>
        OUTOFSERVICE = OutOfService,
    }
}
