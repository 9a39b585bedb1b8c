namespace Velledex.CCS.Common.Data.ValueData
{
    /// <summary>
    /// Good is zero, so a value whose quality was never set reads as Good.
    /// </summary>
    public enum QualityEnum
    {
        Good,
        DominantParameterValuePending,
        DependentParameterValuePending,
        RefreshPending,
        DdDefaultValue,
        HostDefaultValue,
        FileDefaultValue,
        UserModified,
        /// <summary>
        /// Values from DeviceWarning on describe device or state problems rather than pending or
        /// default sources.
        /// </summary>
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

        // Other spellings of the members above.
        NoSpecificQualitySubstatus = Good,
        None = Good,
        OK = Good,
        Success = Good,
        Good_NonCascade = FileDefaultValue,
        NotApplicable = HostDefaultValue,
        Unknown = HostDefaultValue,
        ActionExecutionFailed = FailedToExecuteVariableRefreshAction,
        ActionFailed = FailedToExecuteVariableRefreshAction,
        GoodPending = FailedToExecuteVariableRefreshAction,
        OldDataPendingRefresh = FailedToExecuteVariableRefreshAction,
        OutOfRange = ValueOutOfRange,
        LocalOverride = ValueOutOfRange,
        DefaultValue = DdDefaultValue,
        Pending = RefreshPending,
        Bad = ShuttingDown,
        OperationalError = ShuttingDown,
        Bad_CannotYetBeRead_WorkspaceRetired = ShuttingDown,
        NonSpecific = StatusError,
        InternalError = StatusError,
        BadDevice_failure = DeviceError,
        Badout_of_servicesensor_failure = DeviceError,
        Poor_Uncertain_NotSpecificOrLimited_QuestionableValue_MaxConversionTimeExceeded = Invalidated,
        PendingPlausibilityCheck = Invalidated,
        UnknownQuality = Invalidated,
        Uncertain_NoSpecificReason = Uncertain,
    }
}
