namespace Velledex.CCS.Fdi.Core
{
    /// <summary>
    /// Members take implicit values in declaration order, so inserting one shifts every later
    /// value.
    /// </summary>
    public enum FeatureType
    {
        Description,
        Help,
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
        Header
    }

    public enum ConfigActivity
    {
        CommitChanges,
        ScanDevice,
        ExecuteDdUserAction
    }

    /// <summary>
    /// The trailing comments give the token each argument kind is written as.
    /// </summary>
    public enum ConfigurationArgumentTypeEnumerations
    {
        ConfigurationArgumentTypeVariant, // var
        ConfigurationArgumentTypeReference, // ref:<type>
        ConfigurationArgumentTypeCallback // cb
    }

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
        Configuration_IsOffline_Builtin
    }

    /// <summary>
    /// Error is pinned to -1 and Success to 0; the later members count up from 1, so reordering
    /// them changes their values.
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
    }

    /// <summary>
    /// Member order sets the numeric values, FF being 0.
    /// </summary>
    public enum CommProtocolEnum
    {
        FF, // Foundation Fieldbus
        HART,
        PROFIBUS_DP,
        PROFIBUS_PA,
        PROFINET,
        GPE
    }
}
