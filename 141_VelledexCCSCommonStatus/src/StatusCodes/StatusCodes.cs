namespace Velledex.CCS.Common.Status.StatusCodes
{
    /// <summary>
    /// Common status codes
    /// </summary>
    public enum CommonStatus
    {
        /// <summary>
        /// Zero is NotDefined, so a default or uninitialized CommonStatus reads as not defined
        /// rather than as a real condition.
        /// </summary>
        NotDefined = 0,
        /// <summary>
        /// Members after the first take consecutive values, so NoResponseTimeout is 1 and Cancelled
        /// is 5; inserting a member shifts every later value.
        /// </summary>
        NoResponseTimeout,
        NotSubscribable,
        SubscriptionNotFound,
        ShuttingDown,
        Cancelled
    }

    /// <summary>
    /// Communication Manager status codes.
    /// </summary>
    public enum CommunicationManagerStatus
    {
        /// <summary>
        /// Zero is UnspecifiedError and Success is 1, so a default value reads as an error, not as
        /// success.
        /// </summary>
        UnspecifiedError = 0,
        Success,
        LockedByOtherUser,
        ExternalDeviceLock,
        HostInterfaceError,
        ConfigurationError,
        ProviderError,
        InvalidRequestError,
        DeviceResolverError,
        OutOfWorkers,
        InvalidResponseError,
        HsiNotFound
    }

    /// <summary>
    /// Configuration datasource (CM, EDD wrapper) status codes
    /// </summary>
    public enum ConfigurationStatusCode
    {
        /// <summary>
        /// Here zero is Success, unlike CommunicationManagerStatus, so a default
        /// ConfigurationStatusCode reads as success.
        /// </summary>
        Success = 0,
        /// <summary>
        /// Values run on from 0 in declaration order; new codes belong at the end so existing
        /// numeric values stay the same.
        /// </summary>
        UnhandledCaseStatement,
        AttributeResultNotFound,
        UnexpectedExceptionCaught,
        UnexpectedValueTypeReceived,
        InvalidItemType,
        IndexOutOfRange,
        FailedGettingAttribute,
        UnexpectedVariableTypeReceived,
        AttributeResolverNotFound,
        UnexpectedItemId,
        ValidityFalse,
        InvalidVariableDataType,
        UndefinedVariable,
        UnsupportedAttribute,
        UnexpectedReturnedValue,
        IncorrectArgument,
        OperationNotAllowed,
        ValueOutOfRange,
        WrongObjectType,
        CommandNotFound,
        CommandBufferOverloaded,
        CommandBufferUnderSize,
        InvalidDataType,
        NoWriteHandling,
        NoReadHandling,
        VariableIsLocal,
        UndefinedCommandSelector,
        MessageParsingError,
        MessageEncodingError,
        CommunicationError,
        DeviceError,
        EmptyReferenceKey,
        InvalidCommandNumberInResponse,
        GetScaledValueFailed,
        InvalidValue,
        UnexpectedItemType,
        FailedToCommitChanges,
        PreReadActionAborted,
        PostReadActionAborted,
        PreWriteActionAborted,
        PostWriteActionAborted,
        DependencyLookupFailed,
        MethodExecutionFailed,
        InvalidOperation,
        Oversize,
        ItemNotExist,
        ActionNotFound,
        GetValueCircularDependencyDetected,
        DominantParameterValuePending,
        DependentParameterValuePending,
        UnexpectedVariableReferenceType,
        UnexpectedVariableReferenceClassification,
        CommandNotDefined,
        UnexpectedWriteError,
        DdParamValueProviderError,
        DynamicAttributeNotSupported,
        FailedSettingAttribute,
        DatasourceStorageNotExist,
        InvalidBlocks,
        InvalidProtocol,
        InvalidBitStringLength,
        FailedUpdatingListCount,
        FailedWritingToDevice,
        WarningResponseReceived,
        FailedGettingValueFromDatasource,
        SubscriptionShutdown,
        TranslateMonikerFailed,
        InvalidMoniker,
        ParameterNameNotFound,
        GetParameterSetFailed,
        ReferencedElementNotFound,
        CommittingChanges,
        ExecutingDdUserAction,
        ScanningDevice,
        TransferConfigFailedPreCheck,
        TransferConfigFailed,
        TransferConfigSuccessfulWithWarning,
        UnexpectedUiBuiltinAttempted
    }

    /// <summary>
    /// Information model status codes
    /// </summary>
    public enum InformationModelStatus
    {
        /// <summary>
        /// Zero is Unknown, so a default InformationModelStatus does not read as any specific
        /// failure.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Values are implicit and consecutive, so NodeNotFound is 1; add new members only at the
        /// end to keep existing numbers.
        /// </summary>
        NodeNotFound, 
        NodeAlreadyDeleted,
        NodeNotFoundInRegistry,
        ParentNodeAlreadyDeleted,
        ReferenceNotFound,
        InvalidBrowseName,
        NodeNotEditable,
        NodeNotInEditMode,
        NodeAlreadyInEditMode,
        ExitingEditMode,
        AbortingEditMode,
        InvalidAccessControlNode,
        AttributeNotFound,
        WritableAttributeNotFound,
        SubscribableAttributeNotFound,
        ReconcilableAttributeNotFound,
        BulkEditCachingServiceSubscribeError,
        BulkEditCachingServiceUnsubscribeError,
        OutBoundSubscribeError,
        OutBoundUnsubscribeError,
        NodeDeleted,
        LockAccessDenied,
        NodeAlreadyLocked,
        NodeNotLocked,
        UnlockNotAllowedInEditMode,
        UnsupportedDdItem,
        StyleResolverNotFound,
        UidGeneratorNotFound,
        UidAttributeGeneratorNotFound,
        UidGenerationError,         // Fail to generate UID for node
        VariableTypeNotSupported,    // The resolved variable type info is not supported
        AttributeNotReconcilable,
        OutboundSubscriptionNotFound,
        UnsupportedChildDdItem,
        ActionNotFound,
        AbortedQueuedAction,
        WorkspaceNotFound,
        WorkspaceInAbortingState,
        CurrentRunningActionIsAborting,
        WorkspaceMarkedForDeletion,
        QueuedSubActionsDeleted,
        MoreThanOneActionResponseNotAllowed,
        ActionInProgress,
        ScanDeviceInProgress,
        DuplicateDeviceView,
        DeviceViewNotFound,     // return current device view have gone missing
        NodeNotBookmarkable,
        BookmarkUidGeneratorNotFound,   // return if node does not any uid generator specified for itself
        UnsolicitedUiActionCallbackNotRegistered,
        NotBookmarkable,        // return if node is not supporting bookmark function
        NodeDoesNotSupportActivity, // Node does not support offline activity, ie to write it to DB etc
        AlreadyInDirectAccess,
        PendingEnterDirectAccess,
        DirectAccessInProgress,
        InvalidTransferRequest,
        InvalidState,
        TransferConfigInProgress,
        TransferConfigFailedUnexpectedly
    }
}
