/*
 * Defines the numeric codes exchanged with the wrapper for arguments, attributes, built-ins,
 * completion states, item and parameter types, protocols, status classes and errors. Many enums
 * rely on implicit numbering, so a member's value depends on its position after the last explicit
 * value, and inserting or reordering members shifts every later value. Alias members, where
 * present, give extra names to existing values and add none of their own. No enum here carries the
 * Flags attribute, even where the members are single bits.
 */
namespace Velledex.CCS.Configuration.EddWrapper.Interop
{
    using System;
    using System.Runtime.InteropServices;

    // TLBREFRec[2/21/2023, 6:41:52 PM]: Start of Enum WrapperArgumentTypeEnumerations 
    public enum WrapperArgumentTypeEnumerations
    {
        /// <summary>
        /// Values run 0 to 5 in declaration order, so WrapperArgumentTypeNone is the default;
        /// WRAPPER_ARG_TYPE_BUILTIN_REFERENCE aliases WrapperArgumentTypeReference, 2, and
        /// WRAPPER_ARG_TYPE_RESPONSE aliases WrapperArgumentTypeAcknowledgeCallback, 3.
        /// </summary>
        WrapperArgumentTypeNone,
        WrapperArgumentTypeVariant,
        WrapperArgumentTypeReference,
        WrapperArgumentTypeAcknowledgeCallback,
        WrapperArgumentTypeLONGLONG,
        WrapperArgumentTypeULONGLONG,

        // Other spellings of the members above.
        WrapperVariant = WrapperArgumentTypeVariant,
        WrapperLONGLONG = WrapperArgumentTypeLONGLONG,
        WrapperULONGLONG = WrapperArgumentTypeULONGLONG,
        WRAPPER_ARG_TYPE_VARIANT = WrapperArgumentTypeVariant,
        WRAPPER_ARG_TYPE_LONGLONG = WrapperArgumentTypeLONGLONG,
        WRAPPER_ARG_TYPE_ULONGLONG = WrapperArgumentTypeULONGLONG,
        WRAPPER_ARG_TYPE_BUILTIN_REFERENCE = WrapperArgumentTypeReference,
        WRAPPER_ARG_TYPE_RESPONSE = WrapperArgumentTypeAcknowledgeCallback,
    }

    // TLBREFRec[2/21/2023, 6:41:52 PM]: Start of Enum WrapperAttributeEnum 
    public enum WrapperAttributeEnum
    {
        /// <summary>
        /// Members before Keywords count up from 0 to Identity at 24. Keywords restarts at 200 and
        /// each later member adds one, so KeywordMenuItems is 201, WRAPPER_ATTRIBUTE_EDIT_DISPLAY
        /// 258 and wrapperAttributeNameItem 315; inserting a member in that run shifts all of them.
        /// </summary>
        Attribute_None,
        Symbol,
        Label,
        Help,
        Validity,
        Style,
        ClassAttr,
        DefaultValue,
        VariableType,
        ScalingFactor,
        VariableSize,
        TypeDefinition,
        NumberOfElements,
        count,
        Capacity,
        TypeDefinitionName,
        Handling,
        Indexed,
        ConstantUnits,
        TimeScale,
        TimeFormat,
        DisplayFormat,
        EditFormat,
        Definition,
        Identity,
        Keywords = 200,
        KeywordMenuItems,
        KeywordMembers,
        KeywordElements,
        KeywordEnumerations,
        KeywordMinMaxValues,
        KeywordPreReadActions,
        KeywordPostReadActions,
        KeywordPreWriteActions,
        KeywordPostWriteActions,
        KeywordPreEditActions,
        KeywordPostEditActions,
        KeywordRefreshActions,
        KeywordInitActions,
        KeywordExithActions,
        KeywordYAxis,
        KeywordKeypointsXValues,
        KeywordKeypointsYValues,
        KeywordLink,
        KeywordVectors,
        KeywordXAxis,
        KeywordDatapointsXValues,
        KeywordDatapointsYValues,
        KeywordWaoItems,
        KeywordEditItems,
        KeywordDisplayItems,
        KeywordSource,
        KeywordOnUpdateActions,
        Height,
        Width,
        CycleTime,
        Emphasis,
        LineColor,
        LineType,
        MaxAxisValue,
        MinAxisValue,
        ChartType,
        ImagePath,
        ImageData,
        Length,
        NumberOfPoints,
        Orientation,
        Scaling,
        WaveformType,
        XIncrement,
        XInitial,
        KeywordMinAxisRef,
        KeywordMaxAxisRef,
        ViewMin,
        ViewMax,
        First,
        Last,
        DynamicCount,
        KeywordRelationDominantParameters,
        KeywordRelationDependentParameters,
        Visibility,
        Access,
        Guid,
        WRAPPER_ATTRIBUTE_EDIT_DISPLAY,
        WRAPPER_ATTRIBUTE_REF_ARRAY_ELEM,
        WRAPPER_ATTRIBUTE_UNIT,
        WRAPPER_ATTRIBUTE_TAG,
        WRAPPER_ATTRIBUTE_LIMITS,
        WRAPPER_ATTRIBUTE_MIN_VAL,
        WRAPPER_ATTRIBUTE_MAX_VAL,
        WRAPPER_ATTRIBUTE_INDEX_ITEM_ARRAY,
        WRAPPER_ATTRIBUTE_DECIMAL,
        WRAPPER_ATTRIBUTE_ESCAPE,
        WRAPPER_ATTRIBUTE_NULL,
        WRAPPER_ATTRIBUTE_VALUE_ARRAY,
        WRAPPER_ATTRIBUTE_OFFSET,
        WRAPPER_ATTRIBUTE_ARRAY_ELEM,
        WRAPPER_ATTRIBUTE_ARRAY_NAME,
        WRAPPER_ATTRIBUTE_COND_TYPE,
        WRAPPER_ATTRIBUTE_SELECTN,
        WRAPPER_ATTRIBUTE_SELECT_VAR,
        WRAPPER_ATTRIBUTE_SELECT_VAL,
        WRAPPER_ATTRIBUTE_BIT_ENUM,
        WRAPPER_ATTRIBUTE_BIT_MASK,
        WRAPPER_ATTRIBUTE_BIT_VALUE,
        WRAPPER_ATTRIBUTE_TRANS_CURVE,
        WRAPPER_ATTRIBUTE_TRANS_NUM_POINTS,
        WRAPPER_ATTRIBUTE_TRANS_VALUES,
        WRAPPER_ATTRIBUTE_CONTAINED_OBJ,
        WRAPPER_ATTRIBUTE_COMPLEX,
        WRAPPER_ATTRIBUTE_OBJ_INDEX,
        WRAPPER_ATTRIBUTE_VALUE,
        WRAPPER_ATTRIBUTE_ARRAY_TYPE,
        /// <summary>
        /// WRAPPER_ATTRIBUTE_ENUM_VALUE has its own value, 288, which is distinct from the alias
        /// WRAPPER_ATTRIBUTE_CHILDREN_ENUM_VALUE, equal to KeywordEnumerations at 204.
        /// </summary>
        WRAPPER_ATTRIBUTE_ENUM_VALUE,
        WRAPPER_ATTRIBUTE_RESP_CODES,
        WRAPPER_ATTRIBUTE_READ_HANDLING,
        WRAPPER_ATTRIBUTE_WRITE_HANDLING,
        WRAPPER_ATTRIBUTE_CHILDREN_METHOD,
        WRAPPER_ATTRIBUTE_CHILDREN_EDD,
        WRAPPER_ATTRIBUTE_CHILDREN_GRID_CELL,
        WRAPPER_ATTRIBUTE_CHILDREN_IMAGE,
        WRAPPER_ATTRIBUTE_CHILDREN_PACKAGE,
        WRAPPER_ATTRIBUTE_CHILDREN_RELATION,
        WRAPPER_ATTRIBUTE_CHILDREN_RESPONSE_CODE,
        WRAPPER_ATTRIBUTE_CHILDREN_TRANSFER_FUNCTION,
        WRAPPER_ATTRIBUTE_CHILDREN_MAP,
        WRAPPER_ATTRIBUTE_CHILDREN_OPTION_GRID,
        WRAPPER_ATTRIBUTE_CHILDREN_VALUE_REFERENCE,
        WRAPPER_ATTRIBUTE_CHILDREN_GRID_ELEMENT,
        WRAPPER_ATTRIBUTE_CHILDREN_CHART,
        WRAPPER_ATTRIBUTE_CHILDREN_GRAPH,
        WRAPPER_ATTRIBUTE_CHILDREN_COMPONENT_FOLDER,
        WRAPPER_ATTRIBUTE_CHILDREN_COMPONENT_REFERENCE,
        WRAPPER_ATTRIBUTE_CHILDREN_COMPONENT_RELATION,
        WRAPPER_ATTRIBUTE_CHILDREN_ROW,
        WRAPPER_ATTRIBUTE_CHILDREN_COLUMN,
        VAR_ATTR_NUMBER_MEM,
        MASTER_RID,
        ID,
        devSpecLang,
        wrapperAttributeNameItem,

        // Other spellings of the members above.
        WRAPPER_ATTRIBUTE_UNKNOWN = Attribute_None,
        /// <summary>
        /// Several aliases share one target: CHILDREN_MENU and CHILDREN_MENU2 are both 201,
        /// CHILDREN_ARRAY and CHILDREN_LIST both 203, and ENUMS and CHILDREN_ENUM_VALUE both 204. A
        /// switch cannot list two such names as separate cases.
        /// </summary>
        WRAPPER_ATTRIBUTE_LABEL = Label,
        WRAPPER_ATTRIBUTE_HELP = Help,
        WRAPPER_ATTRIBUTE_VALIDITY = Validity,
        WRAPPER_ATTRIBUTE_HANDLING = Handling,
        WRAPPER_ATTRIBUTE_CONSTANT_UNIT = ConstantUnits,
        WRAPPER_ATTRIBUTE_SCALE_FACTOR = ScalingFactor,
        WRAPPER_ATTRIBUTE_INDEX = Indexed,
        WRAPPER_ATTRIBUTE_NUM_ARRAY_ELEM = NumberOfElements,
        WRAPPER_ATTRIBUTE_LINE_TYPE = LineType,
        WRAPPER_ATTRIBUTE_ENUMS = KeywordEnumerations,
        WRAPPER_ATTRIBUTE_RANGE = KeywordMinMaxValues,
        WRAPPER_ATTRIBUTE_WAO = KeywordWaoItems,
        WRAPPER_ATTRIBUTE_POST_EDIT_ACTION = KeywordPostEditActions,
        WRAPPER_ATTRIBUTE_CHILDREN_MENU = KeywordMenuItems,
        WRAPPER_ATTRIBUTE_CHILDREN_MENU2 = KeywordMenuItems,
        WRAPPER_ATTRIBUTE_CHILDREN_MEMBERS = KeywordMembers,
        WRAPPER_ATTRIBUTE_CHILDREN_ARRAY = KeywordElements,
        WRAPPER_ATTRIBUTE_CHILDREN_LIST = KeywordElements,
        WRAPPER_ATTRIBUTE_CHILDREN_ENUM_VALUE = KeywordEnumerations,
        WRAPPER_ATTRIBUTE_CHILDREN_AXIS_X = KeywordXAxis,
        WRAPPER_ATTRIBUTE_CHILDREN_AXIS_Y = KeywordYAxis,
        WRAPPER_ATTRIBUTE_CHILDREN_VARIABLE = Keywords,
        MinimumValue = MinAxisValue,
        MaximumValue = MaxAxisValue,
        /// <summary>
        /// ELEMENT_COUNT maps to count, 13, while DIM_ELEMENT_COUNT maps to NumberOfElements, 12,
        /// so the two names stand for different values.
        /// </summary>
        ELEMENT_COUNT = count,
        DIM_ELEMENT_COUNT = NumberOfElements,
        VAR_ATTR_LIST_LIMIT = Capacity,
        members = KeywordMembers,
    }

    // TLBREFRec[2/21/2023, 6:41:52 PM]: Start of Enum WrapperBuiltinEnumerations 
    public enum WrapperBuiltinEnumerations
    {
        /// <summary>
        /// Numbered from 0 in order with no aliases: Wrapper_GetCommError_Builtin is 27,
        /// WRAPPER_BUILTIN_NOT_VALID 28 and WRAPPER_BUILTIN_UI_INTERACTION 53.
        /// </summary>
        Wrapper_GetParamValue_Builtin,
        Wrapper_SetParamValue_Builtin,
        Wrapper_OnMethodExiting_Builtin,
        Wrapper_AbortRequested_Builtin,
        Wrapper_LogMessage_Builtin,
        Wrapper_SendCmdTrans_Builtin,
        Wrapper_GetMoreStatus_Builtin,
        Wrapper_ListInsert_Builtin,
        Wrapper_ListDeleteElementAt_Builtin,
        Wrapper_AssignParamValue_Builtin,
        Wrapper_ProcessChangedValues_Builtin,
        Wrapper_AcknowledgementRequest_Builtin,
        Wrapper_InfoRequest_Builtin,
        Wrapper_ParameterInputRequest_Builtin,
        Wrapper_InputRequest_Builtin,
        Wrapper_DelayMessageRequest_Builtin,
        Wrapper_SelectionRequest_Builtin,
        Wrapper_UIDRequest_Builtin,
        Wrapper_SendCommand_Builtin,
        Wrapper_GetListElement_Builtin,
        Wrapper_GetListElement2_Builtin,
        Wrapper_GetDynamicAttribute_Builtin,
        Wrapper_SetDynamicAttribute_Builtin,
        Wrapper_ReadValue_Builtin,
        Wrapper_WriteValue_Builtin,
        Wrapper_GetResponseCode_Builtin,
        Wrapper_IsOffline_Builtin,
        Wrapper_GetCommError_Builtin,
        WRAPPER_BUILTIN_NOT_VALID,
        WRAPPER_BUILTIN_INDEX_ITEM_ARRAY,
        WRAPPER_BUILTIN_VARIABLE_LIST,
        WRAPPER_BUILTIN_VARIABLE_ITEM_ARRAY,
        WRAPPER_BUILTIN_OLD_VAR_REF_COMPL,
        WRAPPER_BUILTIN_RESOLVE_RECORD_REFERENCE,
        WRAPPER_BUILTIN_RESOLVE_ARRAY_REFERENCE,
        WRAPPER_BUILTIN_RESOLVE_BLOCK_REFERENCE,
        WRAPPER_BUILTIN_FIND_RECORD_SELECTOR,
        WRAPPER_BUILTIN_FIND_ARRAY_SELECTOR,
        WRAPPER_BUILTIN_FIND_LOCAL_RECORD_SELECTOR,
        WRAPPER_BUILTIN_FIND_LOCAL_ARRAY_SELECTOR,
        WRAPPER_BUILTIN_FIND_BLOCK_SELECTOR,
        WRAPPER_BUILTIN_BLOCK_INSTANCE,
        WRAPPER_BUILTIN_RESOLVE_LOCAL_RECORD_REFERENCE,
        WRAPPER_BUILTIN_RESOLVE_LOCAL_ARRAY_REFERENCE,
        WRAPPER_BUILTIN_FIND_LOCAL_BLOCK_SELECTOR,
        WRAPPER_BUILTIN_DEVICE_INSTANCE,
        WRAPPER_BUILTIN_RESOLVE_LIST_REFERENCE,
        WRAPPER_BUILTIN_FIND_LIST_SELECTOR,
        WRAPPER_BUILTIN_RESOLVE_LOCAL_LIST_REFERENCE,
        WRAPPER_BUILTIN_FIND_LOCAL_LIST_SELECTOR,
        WRAPPER_BUILTIN_LIST_ITEM_ARRAY,
        WRAPPER_BUILTIN_RESOLVE_PARAM_REFERENCE,
        WRAPPER_BUILTIN_RESOLVE_PROGRAM_REFERENCE,
        WRAPPER_BUILTIN_UI_INTERACTION,
    }

    // TLBREFRec[2/21/2023, 6:41:52 PM]: Start of Enum WrapperBuiltinCompletionReturnCode 
    public enum WrapperBuiltinCompletionReturnCode
    {
        /// <summary>
        /// WRAPPER_BUILTIN_SUCCESS is 0 and therefore the default, and COMPRETURN_FAILURE is a
        /// second name for WRAPPER_BUILTIN_OTHER, 7.
        /// </summary>
        WRAPPER_BUILTIN_SUCCESS,
        WRAPPER_BUILTIN_WRONG_DATA_TYPE,
        WRAPPER_BUILTIN_ABORTED,
        WRAPPER_BUILTIN_NO_DEVICE,
        WRAPPER_BUILTIN_FAIL_RESPONSE,
        WRAPPER_BUILTIN_FAIL_COMM,
        WRAPPER_BUILTIN_NO_LANGUAGE_STRING,
        WRAPPER_BUILTIN_OTHER,

        // Other spellings of the members above.
        COMPRETURN_FAILURE = WRAPPER_BUILTIN_OTHER,
    }

    // TLBREFRec[2/21/2023, 6:41:52 PM]: Start of Enum WrapperBuiltinCompletionState 
    public enum WrapperBuiltinCompletionState
    {
        /// <summary>
        /// WrapperBuiltinContinue is 0, with the aliases EddStateNormal and CompletedSuccessfully,
        /// so an unset value reads as normal completion; Abort is 1. The two Mask members are the
        /// plain sequential values 3 and 4, not single bits, and EddStateTimeout is 5.
        /// </summary>
        WrapperBuiltinContinue,
        WrapperBuiltinAbort,
        WrapperBuiltinVariableActionFailed,
        WrapperBuiltinUIOKButtonMask,
        WrapperBuiltinUIAbortOKButtonMask,
        EddStateTimeout,

        // Other spellings of the members above.
        EddStateNormal = WrapperBuiltinContinue,
        EddStateAbort = WrapperBuiltinAbort,
        CompletedSuccessfully = WrapperBuiltinContinue,
        Aborted = WrapperBuiltinAbort,
    }

    // TLBREFRec[2/21/2023, 6:41:52 PM]: Start of Enum WrapperChangedParamActionsEnumerations 
    public enum WrapperChangedParamActionsEnumerations
    {
        /// <summary>
        /// Values 0 to 4 in order, with Discard, 0, as the default.
        /// </summary>
        Discard,
        Save,
        Send,
        BuiltinActionChangeParam,
        BuiltinActionRepaintDisplay,
    }

    // TLBREFRec[2/21/2023, 6:41:52 PM]: Start of Enum WrapperDataItemFlagEnumerations 
    public enum WrapperDataItemFlagEnumerations
    {
        /// <summary>
        /// Each member is a distinct single bit and can be combined with |. With no Flags
        /// attribute, ToString on a combination such as InfoItem | IndexItem, which is 3, prints
        /// the number. WidthPresent keeps 0x8000 whatever its position in the list.
        /// </summary>
        InfoItem = 0x0001,
        IndexItem = 0x0002,
        WidthPresent = 0x8000,
        Start = 0x0004,
        EndOfMessage = 0x0008,
        Ignore = 0x0010,
    }

    // TLBREFRec[2/21/2023, 6:41:52 PM]: Start of Enum WrapperEndMethodEnumerations 
    public enum WrapperEndMethodEnumerations
    {
        /// <summary>
        /// MethodAborted is 0, so default(WrapperEndMethodEnumerations) reads as aborted;
        /// WE_METHOD_IN_PROGRESS aliases MethodStillRunning, 2.
        /// </summary>
        MethodAborted,
        MethodSuccess,
        MethodStillRunning,

        // Other spellings of the members above.
        WE_METHOD_IN_PROGRESS = MethodStillRunning,
    }

    // TLBREFRec[2/21/2023, 6:41:52 PM]: Start of Enum WrapperFeatureTypeEnum 
    public enum WrapperFeatureTypeEnum
    {
        /// <summary>
        /// The FeatureType members run 0 to 19, ending at FeatureType_BitEnumActions. The
        /// DD_ATTR_TYPE members continue the same count, from DD_ATTR_TYPE_ASCII at 20 to
        /// DD_ATTR_TYPE_BITSTRING at 38.
        /// </summary>
        FeatureType_None,
        FeatureType_SymbolName,
        FeatureType_Description,
        FeatureType_Help,
        FeatureType_Index,
        FeatureType_Value,
        FeatureType_MenuQualifiers,
        FeatureType_MemberName,
        FeatureType_MemberID,
        FeatureType_ParameterName,
        FeatureType_MinValue,
        FeatureType_MaxValue,
        FeatureType_CmdDataItemMask,
        FeatureType_CmdDataItemWidth,
        FeatureType_CmdDataItemFlag,
        FeatureType_Definition,
        FeatureType_BitEnumFunctionalClass,
        FeatureType_BitEnumStatus,
        FeatureType_BitEnumOutput,
        FeatureType_BitEnumActions,
        DD_ATTR_TYPE_ASCII,
        DD_ATTR_TYPE_PACKED_ASCII,
        DD_ATTR_TYPE_PASSWORD,
        DD_ATTR_TYPE_BIT_ENUM,
        DD_ATTR_TYPE_ENUM,
        DD_ATTR_TYPE_INDEX,
        DD_ATTR_TYPE_INTEGER,
        DD_ATTR_TYPE_UNSIGNED,
        DD_ATTR_TYPE_FLOAT,
        DD_ATTR_TYPE_DOUBLE,
        DD_ATTR_TYPE_DATE,
        DD_ATTR_TYPE_EUC,
        DD_ATTR_TYPE_TIME,
        DD_ATTR_TYPE_TIME_VALUE,
        DD_ATTR_TYPE_DATE_AND_TIME,
        DD_ATTR_TYPE_DURATION,
        DD_ATTR_TYPE_BIT_ENUM_STATUS_CLASS,
        DD_ATTR_TYPE_BOOLEAN,
        DD_ATTR_TYPE_BITSTRING,
    }

    // TLBREFRec[2/21/2023, 6:41:52 PM]: Start of Enum WrapperCommandOperation 
    public enum WrapperCommandOperation
    {
        CommandOperation,
        ReadOperation,
        WriteOperation,
        DataExOperation,
        Info,
        CmdOpRMW,

        // Other spellings of the members above.
        Read = ReadOperation,
        /// <summary>
        /// Read and Write alias ReadOperation and WriteOperation, 1 and 2. WrapperCommandType also
        /// has Read and Write, but as 0 and 1, so casting one enum to the other by number changes
        /// the meaning.
        /// </summary>
        Write = WriteOperation,
    }

    // TLBREFRec[2/21/2023, 6:41:52 PM]: Start of Enum WrapperCommandType 
    public enum WrapperCommandType
    {
        FDI_READ_COMMAND,
        FDI_WRITE_COMMAND,

        // Other spellings of the members above.
        Read = FDI_READ_COMMAND,
        Write = FDI_WRITE_COMMAND,
    }

    // TLBREFRec[2/21/2023, 6:41:52 PM]: Start of Enum WrapperEddProfile 
    public enum WrapperEddProfile
    {
        /// <summary>
        /// Values 0 to 7 are explicit, and PA continues implicitly at 8 through FF_V512 at 14. The
        /// alias FF equals ProfileFoundationFieldbus, 2, while CommProtocol.FF is 0.
        /// </summary>
        NoProfileSpecified = 0,
        ProfileHart = 1,
        ProfileFoundationFieldbus = 2,
        ProfileProfibus = 3,
        ProfileProfinet = 4,
        ProfileIsa100 = 5,
        ProfileGenericProtocolExtension = 6,
        ProfileCommServer = 7,
        PA,
        PNET_A,
        PNET_B,
        CC_LINK,
        AML,
        CYVOVAN,
        FF_V512,

        // Other spellings of the members above.
        FF = ProfileFoundationFieldbus,
    }

    // TLBREFRec[2/21/2023, 6:41:52 PM]: Start of Enum WrapperBitEnumStatusClass 
    public enum WrapperBitEnumStatusClass
    {
        /// <summary>
        /// FDI_NONE is 0 and the default, and the FDI members are single bits from 0x0001 to
        /// 0x1000000. The DD_BIT_ENUM members count on implicitly from FDI_ALL_STATUS:
        /// DD_BIT_ENUM_STATUS_CLASS_DEVICE is 0x1000001, PRIM_LOOP 0x1000002 and so on up to
        /// OUT_OF_SPECIFICATION at 0x1000014, so they are not single bits.
        /// </summary>
        FDI_NONE = 0x0000,
        FDI_HARDWARE_STATUS = 0x0001,
        FDI_SOFTWARE_STATUS = 0x0002,
        FDI_PROCESS_STATUS = 0x0004,
        FDI_MODE_STATUS = 0x0008,
        FDI_DATA_STATUS = 0x0010,
        FDI_MISC_STATUS = 0x0020,
        FDI_EVENT_STATUS = 0x0040,
        FDI_STATE_STATUS = 0x0080,
        FDI_SELF_CORRECTING_STATUS = 0x0100,
        FDI_CORRECTABLE_STATUS = 0x0200,
        FDI_UNCORRECTABLE_STATUS = 0x0400,
        FDI_SUMMARY_STATUS = 0x0800,
        FDI_DETAIL_STATUS = 0x1000,
        FDI_MORE_STATUS = 0x2000,
        FDI_COMM_ERROR_STATUS = 0x4000,
        FDI_IGNORE_IN_TEMPORARY_STATUS = 0x8000,
        FDI_BAD_OUTPUT_STATUS = 0x10000,
        FDI_IGNORE_IN_HOST_STATUS = 0x20000,
        FDI_ERROR_STATUS = 0x40000,
        FDI_WARNING_STATUS = 0x80000,
        FDI_INFO_STATUS = 0x100000,
        FDI_DV_STATUS = 0x200000,
        FDI_TV_STATUS = 0x400000,
        FDI_AO_STATUS = 0x800000,
        FDI_ALL_STATUS = 0x1000000,
        DD_BIT_ENUM_STATUS_CLASS_DEVICE,
        DD_BIT_ENUM_STATUS_CLASS_PRIM_LOOP,
        DD_BIT_ENUM_STATUS_CLASS_SEC_LOOP,
        DD_BIT_ENUM_STATUS_CLASS_MAINTENANCE,
        DD_BIT_ENUM_STATUS_CLASS_ALARM,
        DD_BIT_ENUM_STATUS_CLASS_MIRROR,
        DD_BIT_ENUM_STATUS_DEVICE_SPECIFIC_0,
        DD_BIT_ENUM_STATUS_DEVICE_SPECIFIC_1,
        DD_BIT_ENUM_STATUS_DEVICE_SPECIFIC_2,
        DD_BIT_ENUM_STATUS_DEVICE_SPECIFIC_3,
        DD_BIT_ENUM_CLASS_CONFIGURATION_CHANGED,
        DD_BIT_ENUM_CLASS_COLD_RESTART,
        DD_BIT_ENUM_CLASS_WARM_RESTART,
        DD_BIT_ENUM_CLASS_UPLOAD_TO_HOST,
        DD_BIT_ENUM_STATUS_NEEDS_MAINTENANCE,
        DD_BIT_ENUM_STATUS_DEVICE_VARIABLE_ALERT,
        DD_BIT_ENUM_STATUS_SIMULATION_ACTIVE,
        DD_BIT_ENUM_STATUS_FAILURE,
        DD_BIT_ENUM_STATUS_FUNCTION_CHECK,
        DD_BIT_ENUM_STATUS_OUT_OF_SPECIFICATION,

        // Other spellings of the members above.
        DD_BIT_ENUM_STATUS_CLASS_PROCESS = FDI_PROCESS_STATUS,
        /// <summary>
        /// These aliases give DD names to FDI bits: CLASS_PROCESS is 0x0004, CLASS_CORRECTABLE
        /// 0x0200, CLASS_UNCORRECTABLE 0x0400, CLASS_SUMMARY 0x0800 and CLASS_DETAILS 0x1000.
        /// </summary>
        DD_BIT_ENUM_STATUS_CLASS_CORRECTABLE = FDI_CORRECTABLE_STATUS,
        DD_BIT_ENUM_STATUS_CLASS_UNCORRECTABLE = FDI_UNCORRECTABLE_STATUS,
        DD_BIT_ENUM_STATUS_CLASS_SUMMARY = FDI_SUMMARY_STATUS,
        DD_BIT_ENUM_STATUS_CLASS_DETAILS = FDI_DETAIL_STATUS,
    }

    // TLBREFRec[2/21/2023, 6:41:52 PM]: Start of Enum CommProtocol 
    public enum CommProtocol
    {
        /// <summary>
        /// FF is 0, HART 1, GPE 5 and UserDefined 9 in declaration order. The alias Hart differs
        /// from HART only by case, which C# treats as a separate name with the same value, and
        /// Generic aliases GPE.
        /// </summary>
        FF,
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

    // TLBREFRec[2/21/2023, 6:41:52 PM]: Start of Enum ItemType 
    public enum ItemType
    {
        /// <summary>
        /// Implicit runs count up from the explicit value before them, as Members is 102 after
        /// Index = 101. The explicit values leave gaps with no member at 18, 38 and 39, 44 to 46,
        /// 52 to 100, 103 to 151, 162 and 163, 184, and 187 to 199.
        /// </summary>
        NoValue,
        Variable,
        Command,
        Menu,
        EditDisplay,
        Method,
        Refresh,
        Unit,
        Wao,
        ItemArray,
        Collection,
        BlockB,
        BlockInstance,
        Block,
        Record,
        Array,
        VarList,
        RespCodes,
        Member = 19,
        File,
        Chart,
        Graph,
        Axis,
        Waveform,
        Source,
        List,
        Grid,
        Image,
        Blob,
        Plugin,
        Template,
        Reserved,
        Component,
        ComponentFolder,
        ComponentDescriptor,
        ComponentRelation,
        DefaultValues,
        Separator = 40,
        Rowbreak,
        Columnbreak,
        EnumBit,
        Const = 47,
        Selector,
        LocalParam,
        MethArgs,
        Attr,
        Index = 101,
        Members,
        Items = 152,
        Elements,
        Enumeration,
        MinMaxValues,
        PreEditActions,
        PostEditActions,
        PreReadActions,
        PostReadActions,
        PreWriteActions,
        PostWriteActions,
        RefreshActions = 164,
        InitActions,
        ExitActions,
        InlineMethod,
        DataPointsXValues,
        DataPointsYValues,
        DisplayItems,
        EditItems,
        KeyPointsXValues,
        KeyPointsYValues,
        Link,
        Vectors,
        XAxis,
        YAxis,
        WaoItems,
        MinAxisRef,
        MaxAxisRef,
        FFParameterCollection,
        FFBlockCollection,
        FFLocalParamCollection,
        RelationDominantParameters = 185,
        RelationDependentParameters,
        ValueElementRef = 200,
        /// <summary>
        /// Max and ValueElementRef are both 200, and the members after Max continue from it, from
        /// Components at 201 to YValues at 217.
        /// </summary>
        Max = 200,
        Components,
        ExplicitLib,
        ImplicitLib,
        Interface,
        Interfaces,
        KeyPoints,
        Lib,
        PostRequestActions,
        PostUserActions,
        Program,
        ReplyItems,
        RequestItems,
        Transaction,
        UpdateActions,
        Vector,
        XValues,
        YValues,

        // Other spellings of the members above.
        BLOCK_ITYPE = Block,
        /// <summary>
        /// BLOCK_ITYPE aliases Block, 13, not BlockB, 11, and E_IT_Command is Command, 2.
        /// </summary>
        E_IT_Command = Command,
        ResponseCodes = RespCodes,
        VariableList = VarList,
        WaO = Wao,
    }

    // TLBREFRec[2/21/2023, 6:41:52 PM]: Start of Enum ParamType 
    public enum ParamType
    {
        /// <summary>
        /// Parameter type is unused
        /// </summary>
        vtUnused,
        /// <summary>
        /// Parameter type is integer
        /// </summary>
        vtInteger = 2,
        /// <summary>
        /// Parameter type is unsigned
        /// </summary>
        vtUnsigned,
        /// <summary>
        /// Parameter type is float
        /// </summary>
        vtFloat,
        /// <summary>
        /// Parameter type is double
        /// </summary>
        vtDouble,
        /// <summary>
        /// Parameter type is enumerated
        /// </summary>
        vtEnumerated,
        /// <summary>
        /// Parameter type is bitenumerated
        /// </summary>
        vtBitEnumerated,
        /// <summary>
        /// Parameter type is index type
        /// </summary>
        vtIndex,
        /// <summary>
        /// Parameter type is ascii
        /// </summary>
        vtAscii,
        /// <summary>
        /// Parameter type is packed ascii
        /// </summary>
        vtPackedAscii,
        /// <summary>
        /// Parameter type is password
        /// </summary>
        vtPassword,
        /// <summary>
        /// Parameter type is bitstring
        /// </summary>
        vtBitString,
        /// <summary>
        /// Value 1 is skipped, so vtInteger is 2 and later members count up by one:
        /// vtHartDateFormat is 13, vtBoolean 22 and MAX_TYPE 29. vtUnused, 0, is the default and
        /// also answers to NO_VALUE_TYPE.
        /// </summary>
        vtHartDateFormat,
        /// <summary>
        /// Parameter type is time format
        /// </summary>
        vtTime,
        /// <summary>
        /// Parameter type is Date and time format
        /// </summary>
        vtDateAndTime,
        vtDuration,
        vtEUC,
        vtOctetString,
        vtVisibleString,
        vtTimeValue,
        vtObjectReference,
        vtBoolean,
        ATTR_CONST_STRING,
        CUSTOM_INTEGER,
        CUSTOM_UNSIGNED_INTEGER,
        DATA,
        FLOAT_AS_SINGLE,
        LAST_TYPE,
        MAX_TYPE,

        // Other spellings of the members above.
        ASCII = vtAscii,
        /// <summary>
        /// The upper-case aliases map one to one onto vt members, for example FLOAT onto vtFloat,
        /// 4, and OBJECT onto vtObjectReference, 21.
        /// </summary>
        BITSTRING = vtBitString,
        BOOLEAN = vtBoolean,
        DOUBLE = vtDouble,
        ENUM = vtEnumerated,
        FLOAT = vtFloat,
        INTEGER = vtInteger,
        PACKED_ASCII = vtPackedAscii,
        PASSWORD = vtPassword,
        UNSIGNED_INTEGER = vtUnsigned,
        NO_VALUE_TYPE = vtUnused,
        OBJECT = vtObjectReference,
    }

    // TLBREFRec[2/21/2023, 6:41:52 PM]: Start of Enum OutputClass 
    public enum OutputClass
    {
        /// <summary>
        /// FDI_OC_NORMAL is 0 and FDI_OC_MANUAL 1, value 2 has no member, and BAD and MARGINAL are
        /// set explicitly to 3 and 4.
        /// </summary>
        FDI_OC_NORMAL,
        FDI_OC_MANUAL,
        FDI_OC_BAD = 3,
        FDI_OC_MARGINAL = 4
    }

    // TLBREFRec[2/21/2023, 6:41:52 PM]: Start of Enum OutputKind 
    public enum OutputKind
    {
        /// <summary>
        /// Numbering starts at 1, so default(OutputKind), which is 0, names no member; TV, AO and
        /// ALL follow as 2, 3 and 4.
        /// </summary>
        FDI_OC_DV = 1,
        FDI_OC_TV,
        FDI_OC_AO,
        FDI_OC_ALL
    }

    // TLBREFRec[2/21/2023, 6:41:52 PM]: Start of Enum EddWrapperErCode 
    public enum EddWrapperErCode
    {
        /// <summary>
        /// Negative codes are explicit. Er_Success is 0, and the codes after it count up from
        /// Er_WrapperGeneric at 1 to ResponseCodeNotDefined at 16 and Er_MaxErrorCode at 17.
        /// Er_NotImplemented is also set to 17, so those two names are one value.
        /// </summary>
        Er_NoUnitRelationId = -1735,
        Er_ItemNotFoundInTable = -1708,
        Er_ItemNotDefined = -1606,
        Er_SymbolNotFound = -932,
        Er_Success = 0,
        Er_WrapperGeneric,
        Er_NoMoreMemory,
        Er_InvalidItemType,
        Er_InvalidAttribute,
        Er_InvalidAttributeForItem,
        Er_NoValidAttributesInRequest,
        Er_UnableToAccessAttrValueStructure,
        Er_Unexpected,
        InvalidParameter,
        InvalidItemSpec,
        NoOperation,
        Er_UnableToGetBlockDir,
        Er_UnableToCreateInstance,
        Er_UnableToQueryInterface,
        Er_ItemIdItemTypeMismatch,
        ResponseCodeNotDefined,
        Er_MaxErrorCode,
        Er_NotImplemented = 17
    }

    // TLBREFRec[2/21/2023, 6:41:52 PM]: Start of Enum MenuItemQual 
    public enum MenuItemQual
    {
        /// <summary>
        /// The item is a read only item
        /// </summary>
        FDI_ReadOnlyItem = 0x0001,
        /// <summary>
        /// The item is a Display Value item
        /// </summary>
        FDI_DisplayValueItem = 0x0002,
        /// <summary>
        /// The item is a Review item
        /// </summary>
        FDI_ReviewItem = 0x0004,
        /// <summary>
        /// The item has no label attribute
        /// </summary>
        FDI_NoLabelItem = 0x0008,
        /// <summary>
        /// The item has no unit attribute
        /// </summary>
        FDI_NoUnitItem = 0x0010,
        /// <summary>
        /// This item has the inline attribute qualifier
        /// </summary>
        FDI_InlineItem = 0x0020,
        /// <summary>
        /// This item has the hidden attribute qualifier
        /// </summary>
        FDI_HiddenItem = 0x0040,
        /// <summary>
        /// The IQ_AUTOWRITE members continue the single-bit pattern from 0x0080 to 0x0800 after the
        /// seven FDI bits, so all twelve can be OR-ed. IQ_READ_ONLY and IQ_HIDDEN alias the 0x0001
        /// and 0x0040 bits.
        /// </summary>
        IQ_AUTOWRITE_MASTER = 0x0080,
        IQ_AUTOWRITE_ON_DCON = 0x0100,
        IQ_AUTOWRITE_ON_DELETE = 0x0200,
        IQ_AUTOWRITE_ON_EDIT = 0x0400,
        IQ_AUTOWRITE_ON_INSERT = 0x0800,

        // Other spellings of the members above.
        IQ_READ_ONLY = FDI_ReadOnlyItem,
        IQ_HIDDEN = FDI_HiddenItem,
    }

    // TLBREFRec[2/21/2023, 6:41:52 PM]: Start of Enum ChartType 
    public enum ChartType
    {
        /// <summary>
        /// Values 0 to 11 in order, with Strip, 0, as the default.
        /// </summary>
        Strip,
        Sweep,
        Scope,
        HorizontalBar,
        VerticalBar,
        Gauge,
        ALGEBRAIC,
        CAM,
        CURVE,
        DEMAND,
        LOG_AXIS,
        SHEDDING,
    }

    // TLBREFRec[2/21/2023, 6:41:52 PM]: Start of Enum Orientation 
    public enum Orientation
    {
        /// <summary>
        /// Horizontal is 0 and Vertical 1, and the Wrapper-prefixed aliases share those values.
        /// </summary>
        Horizontal,
        Vertical,

        // Other spellings of the members above.
        WrapperHorizontal = Horizontal,
        WrapperVertical = Vertical,
    }

    // TLBREFRec[2/21/2023, 6:41:52 PM]: Start of Enum WaveformType 
    public enum WaveformType
    {
        /// <summary>
        /// Values 0 to 7 in order; NONE is 4, not 0, so default(WaveformType) is XYWaveform.
        /// </summary>
        XYWaveform,
        YTWaveform,
        HorizontalWaveform,
        VerticalWaveform,
        NONE,
        DATA_WAVEFORM,
        BURST_WAVEFORM,
        SAMPLE_WAVEFORM,
    }

    // TLBREFRec[2/21/2023, 6:41:52 PM]: Start of Enum LineType 
    public enum LineType
    {
        /// <summary>
        /// No member is 0 or 1, so default(LineType) names none. The WrapperEdd members continue
        /// implicitly after Data9, 0x19, from WrapperEddBlock at 26 (0x1A) to WrapperEddImage at
        /// 40.
        /// </summary>
        LowLowLimit = 0x0002,
        LowLimit = 0x0003,
        HighLimit = 0x0004,
        HighHighLimit = 0x0005,
        Transparent = 0x0006,
        Data0 = 0x0010,
        Data1 = 0x0011,
        Data2 = 0x0012,
        Data3 = 0x0013,
        Data4 = 0x0014,
        Data5 = 0x0015,
        Data6 = 0x0016,
        Data7 = 0x0017,
        Data8 = 0x0018,
        Data9 = 0x0019,
        WrapperEddBlock,
        WrapperEddDataItem,
        WrapperEddLine,
        WrapperEddList,
        WrapperEddMenu,
        WrapperEddVariableChart,
        WrapperEddCollection,
        WrapperEddMethod,
        WrapperEddRefresh,
        WrapperEddUnit,
        WrapperEddWao,
        WrapperEddItemArray,
        WrapperEddVariableGrid,
        WrapperEddWaveform,
        WrapperEddImage,
    }

    // TLBREFRec[2/21/2023, 6:41:52 PM]: Start of Enum DisplaySizeEnumerations 
    public enum DisplaySizeEnumerations
    {
        /// <summary>
        /// Values follow declaration order, not size: DisplaySizeXXXSmall is 7, after
        /// DisplaySizeXXLarge at 6, and the WrapperEdd members run from 8 to 15.
        /// </summary>
        DisplaySizeXXSmall,
        DisplaySizeXSmall,
        DisplaySizeSmall,
        DisplaySizeMedium,
        DisplaySizeLarge,
        DisplaySizeXLarge,
        DisplaySizeXXLarge,
        DisplaySizeXXXSmall,
        WrapperEddDisplaySizeDefault,
        WrapperEddDisplaySizeQVGA,
        WrapperEddDisplaySizeSVGA,
        WrapperEddDisplaySizeVGA,
        WrapperEddDisplaySize8x3,
        WrapperEddDisplaySize8x4,
        WrapperEddDisplaySize12x2,
        WrapperEddDisplaySize20x4,
    }

    // TLBREFRec[2/21/2023, 6:41:52 PM]: Start of Enum ErrorType 
    public enum ErrorType
    {
        /// <summary>
        /// ErType_None is 0 and carries the aliases ALL_OK and ExecutionStatus, so a zeroed
        /// EddWrapperErrorStruct holds no error type. WrapperError aliases ErType_EddWrapper, 1,
        /// and OTHER is 16.
        /// </summary>
        ErType_None,
        ErType_EddWrapper,
        ErType_EddEngine,
        ErType_EddOrphanAttributeErrorFromEngine,
        ErType_System,
        ErType_ExceptionCOM,
        ErType_ExceptionMFC,
        ErType_ExceptionOthers,
        ErType_MethodAborted,
        UNKNOWN_ERROR,
        BOUND_CHECK,
        OUT_OF_MEMORY,
        ITEM_NOT_FOUND,
        INVALID_ARGUMENT,
        INVALID_REF_ARGUMENT,
        INVALID_VALUE_ARGUMENT,
        OTHER,

        // Other spellings of the members above.
        ALL_OK = ErType_None,
        ExecutionStatus = ErType_None,
        WrapperError = ErType_EddWrapper,
    }
}
