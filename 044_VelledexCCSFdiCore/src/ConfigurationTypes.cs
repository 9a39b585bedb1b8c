/*
 * Declares the shared enumerations used in configuration work: feature kinds, configuration
 * activities, builtin argument kinds, builtin identifiers, builtin return codes and communication
 * protocols. Each enum gives its main members values in declaration order, then adds alias members
 * that reuse those values. An alias and its target therefore compare equal and hash equal. They
 * cannot both appear as case labels in one switch. Turning such a value back into text yields only
 * one of its names.
 */
namespace Velledex.CCS.Fdi.Core
{
    /// <summary>
    /// Values are implicit and start at 0, so Description is 0 and is default(FeatureType), while
    /// None is 8. A field that was never set reads as Description, not None. Inserting a member
    /// anywhere shifts the value of every member after it.
    /// </summary>
    public enum FeatureType
    {
        Description,
        Help,
        /// <summary>
        /// Index (2) and INDEX (further down) are separate members with different values, although
        /// their names differ only by case.
        /// </summary>
        Index,
        MaxValue,
        MemberId,
        MemberName,
        MenuQualifiers,
        MinValue,
        None,
        ParameterName,
        SymbolName,
        Value,

        // Command related
        CmdNumber,
        CmdOperation,
        CmdDataItemMask,
        CmdDataItemWidth,
        CmdDataItemFlag,

        // Bit Functional class/Status class
        BitFunctionalClass,
        BitStatusClass,
        BitOutputClass,
        BitActions,

        // Time
        Type,

        // Profile Number Qualifiers
        ProfileNumber,

        //Banner
        Header,

        CompoundResolution,
        ViewStyle,
        ListElement,
        FeatureName,
        FeatureTypeFileReference,
        /// <summary>
        /// BlockName is 29 and BlockIndex is 30; the two alias members at the end reuse these
        /// numbers.
        /// </summary>
        BlockName,
        BlockIndex,
        BlockType,
        Result,
        MaxResultLength,
        DecPoint,
        EmphasisVar,
        Indent,
        Separator,
        XAxis,
        YAxisLabel,
        AppendChar,
        XUnit,
        YUnit,
        Format,
        ASCII,
        PACKED_ASCII,
        PASSWORD,
        BIT_ENUM,
        ENUM,
        INDEX,
        INTEGER,
        UNSIGNED,
        FLOAT,
        DOUBLE,
        DATE,
        EUC,
        TIME,
        TIME_VALUE,
        DATE_AND_TIME,
        DURATION,
        BIT_ENUM_STATUS_CLASS,
        BOOLEAN,
        BITSTRING,

        // Other spellings of the members above.
        BlockInstance = BlockName,
        BlockTag = BlockIndex,
    }

    /// <summary>
    /// The three distinct values are CommitChanges 0, ScanDevice 1 and ExecuteDdUserAction 2, so
    /// the default is CommitChanges.
    /// </summary>
    public enum ConfigActivity
    {
        CommitChanges,
        ScanDevice,
        ExecuteDdUserAction,

        // Other spellings of the members above.
        Upload = ScanDevice,
        Scan = ScanDevice,
        Scanning = ScanDevice,
        Download = CommitChanges,
        CommitChangesActivity = CommitChanges,
        Verify = ExecuteDdUserAction,
        Action = ExecuteDdUserAction,
        UserAction = ExecuteDdUserAction,
        BuiltInMethodConfiguration = ExecuteDdUserAction,
    }

    /// <summary>
    /// The values are 0 to 2 in declaration order, so
    /// default(ConfigurationArgumentTypeEnumerations) is the variant kind.
    /// </summary>
    public enum ConfigurationArgumentTypeEnumerations
    {
        ConfigurationArgumentTypeVariant, // var
        ConfigurationArgumentTypeReference, // ref:<type>
        ConfigurationArgumentTypeCallback, // cb

        // Other spellings of the members above.
        Variant = ConfigurationArgumentTypeVariant,
        CAT_BUILTIN_REFERENCE = ConfigurationArgumentTypeReference,
        UIResponse = ConfigurationArgumentTypeCallback,
    }

    /// <summary>
    /// The 26 Configuration_ members take 0 to 25 in order. The default value is therefore the
    /// GetParamValue builtin, not CBT_NOT_VALID.
    /// </summary>
    public enum ConfigurationBuiltinTypeEnums
    {
        Configuration_GetParamValue_Builtin,
        Configuration_SetParamValue_Builtin,
        Configuration_OnMethodExiting_Builtin,
        Configuration_AbortRequested_Builtin,
        Configuration_LogMessage_Builtin,
        Configuration_SendCmdTrans_Builtin,
        Configuration_GetMoreStatus_Builtin,
        Configuration_ListInsert_Builtin,
        Configuration_ListDeleteElementAt_Builtin,
        Configuration_AssignParamValue_Builtin,
        Configuration_ProcessChangedValues_Builtin,
        Configuration_AcknowledgementRequest_Builtin,
        Configuration_InfoRequest_Builtin,
        Configuration_ParameterInputRequest_Builtin,
        Configuration_InputRequest_Builtin,
        Configuration_DelayMessageRequest_Builtin,
        Configuration_SelectionRequest_Builtin,
        Configuration_UIDRequest_Builtin,
        Configuration_GetDynamicAttribute_Builtin,
        Configuration_SetDynamicAttribute_Builtin,
        Configuration_ReadValue_Builtin,
        Configuration_WriteValue_Builtin,
        Configuration_GetResponseCode_Builtin,
        Configuration_SendCommand_Builtin,
        Configuration_GetCommError_Builtin,
        Configuration_IsOffline_Builtin,
        /// <summary>
        /// CBT_NOT_VALID is 26, and this group runs on to CBT_UI at 51.
        /// </summary>
        CBT_NOT_VALID,
        CBT_INDEX_ITEM_ARRAY,
        CBT_VARIABLE_LIST,
        CBT_VARIABLE_ITEM_ARRAY,
        CBT_OLD_VAR_REF_COMPL,
        CBT_RESOLVE_RECORD_REFERENCE,
        CBT_RESOLVE_ARRAY_REFERENCE,
        CBT_RESOLVE_BLOCK_REFERENCE,
        CBT_FIND_RECORD_SELECTOR,
        CBT_FIND_ARRAY_SELECTOR,
        CBT_FIND_LOCAL_RECORD_SELECTOR,
        CBT_FIND_LOCAL_ARRAY_SELECTOR,
        CBT_FIND_BLOCK_SELECTOR,
        CBT_BLOCK_INSTANCE,
        CBT_RESOLVE_LOCAL_RECORD_REFERENCE,
        CBT_RESOLVE_LOCAL_ARRAY_REFERENCE,
        CBT_FIND_LOCAL_BLOCK_SELECTOR,
        CBT_DEVICE_INSTANCE,
        CBT_RESOLVE_LIST_REFERENCE,
        CBT_FIND_LIST_SELECTOR,
        CBT_RESOLVE_LOCAL_LIST_REFERENCE,
        CBT_FIND_LOCAL_LIST_SELECTOR,
        CBT_LIST_ITEM_ARRAY,
        CBT_RESOLVE_PARAM_REFERENCE,
        CBT_RESOLVE_PROGRAM_REFERENCE,
        CBT_UI,

        // Other spellings of the members above.
        GetValue = Configuration_GetParamValue_Builtin,
        SetValue = Configuration_SetParamValue_Builtin,
        OnMethodExiting = Configuration_OnMethodExiting_Builtin,
        AbortRequest = Configuration_AbortRequested_Builtin,
        LogMessage = Configuration_LogMessage_Builtin,
        SendCmdTrans = Configuration_SendCmdTrans_Builtin,
        GetMoreStatus = Configuration_GetMoreStatus_Builtin,
        ListInsert = Configuration_ListInsert_Builtin,
        ListDeleteElementAt = Configuration_ListDeleteElementAt_Builtin,
        AssignParamValue = Configuration_AssignParamValue_Builtin,
        ProcessChangedValues = Configuration_ProcessChangedValues_Builtin,
        Acknowledge = Configuration_AcknowledgementRequest_Builtin,
        InfoRequest = Configuration_InfoRequest_Builtin,
        ParameterInputRequest = Configuration_ParameterInputRequest_Builtin,
        InputRequest = Configuration_InputRequest_Builtin,
        DelayMessageRequest = Configuration_DelayMessageRequest_Builtin,
        SelectionRequest = Configuration_SelectionRequest_Builtin,
        UIDRequest = Configuration_UIDRequest_Builtin,
        GetDynamicAttribute = Configuration_GetDynamicAttribute_Builtin,
        SetDynamicAttribute = Configuration_SetDynamicAttribute_Builtin,
        ReadValue = Configuration_ReadValue_Builtin,
        WriteValue = Configuration_WriteValue_Builtin,
        GetResponseCode = Configuration_GetResponseCode_Builtin,
        SendCommand = Configuration_SendCommand_Builtin,
        GetCommError = Configuration_GetCommError_Builtin,
        IsOffline = Configuration_IsOffline_Builtin,
    }

    /// <summary>
    /// Error is set to -1 and Success to 0. The members after Success count up from there:
    /// WrongDataType 1, Abort 2, FailedNoDevice 3, FailedResponse 4, FailedComm 5, NoLanguageString
    /// 6, Other 7. The default value is Success.
    /// </summary>
    public enum ConfigurationBuiltinArgumentReturnValues
    {
        ConfigurationBuiltinError = -1,
        ConfigurationBuiltinSuccess = 0,
        ConfigurationBuiltinWrongDataType,
        ConfigurationBuiltinAbort,
        ConfigurationFailedNoDevice,
        ConfigurationFailedResponse,
        ConfigurationFailedComm,
        ConfigurationNoLanguageString,
        ConfigurationBuiltinOther,

        // Other spellings of the members above.
        ReturnSuccess = ConfigurationBuiltinSuccess,
        BuiltinArgumentValueIsValid = ConfigurationBuiltinSuccess,
        ReturnAbort = ConfigurationBuiltinAbort,
        BuiltinArgumentValueTypeMismatch = ConfigurationBuiltinWrongDataType,
        BuiltinArgumentValueUnknownError = ConfigurationBuiltinOther,
        BUILTIN_NO_ERR = ConfigurationBuiltinSuccess,
        Success = ConfigurationBuiltinSuccess,
        NoReturnValue = ConfigurationBuiltinSuccess,
        CONFIGURATION_BUILTIN_IGNORE_IF_NO_VALUE = ConfigurationBuiltinSuccess,
        Failure = ConfigurationBuiltinError,
        SetValueFailedReturn = ConfigurationBuiltinError,
        BUILTIN_COMMUNICATIONS_ERROR = ConfigurationFailedComm,
        SendRequestError = ConfigurationFailedComm,
        ContextInvalidReturn = ConfigurationBuiltinOther,
        Cancel = ConfigurationBuiltinAbort,
    }

    /// <summary>
    /// Values run from FF at 0 to UserDefined at 9, so the default protocol is FF.
    /// </summary>
    public enum CommProtocolEnum
    {
        FF, // Foundation Fieldbus
        HART,
        PROFIBUS_DP,
        PROFIBUS_PA,
        PROFINET,
        GPE,
        Bsc,
        Isa100,
        PpHdlc,
        UserDefined,

        // Other spellings of the members above.
        Hart = HART,
        Generic = GPE,
    }
}
