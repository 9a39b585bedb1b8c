using System;
using System.Collections.Generic;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    /// <summary>
    /// Divides the attributes into three categories.
    /// </summary>
    public enum AttributeNameEnum
    {
        /// <summary>
        /// Attribute is not defined.
        /// </summary>
        NotDefined = 0,

        /// <summary>
        /// Common attributes shared by a broad range of DD item conceptual types.
        /// These attributes are derived to apply to such general categories as visual
        /// items (e.g., those attributes used for presentation of an item) and data
        /// interface items (e.g., those attributes used to retrieve device information).
        /// </summary>
        Label,

        /// <summary>
        /// This attribute can be specified in the DD Source.  It is an optional
        /// attribute.
        /// </summary>
        ShortLabel,

        /// <summary>
        /// This attribute can be specified in the DD Source.  It is an optional
        /// attribute.
        /// </summary>
        Help,

        /// <summary>
        /// Specific attributes shared or unique to a particular DD item conceptual type.
        /// These attributes are defined to apply to specific DD item types.
        /// </summary>
        VariableType,

        /// <summary>
        /// This attribute is associated with Variables and CommandArgument DD
        /// items.  It is optional in a DD Source.
        /// </summary>
        VariableSize,
        /// <summary>
        /// From NotDefined = 0 onward, members take implicit sequential values. Inserting or
        /// reordering a member here shifts the number of every later member. Code that stores or
        /// compares these as integers would then read the wrong attribute.
        /// </summary>
        TypeDefinition,
        TypeDefinitionName,

        /// <summary>
        /// This attribute is associated with Variable and CommandArgument DD
        /// items.  It is mandatory in a DD Source.
        /// </summary>
        ScalingFactor,
        /// <summary>
        /// There are three default value attributes. They are distinct members, so each is
        /// requested separately.
        /// </summary>
        DdDefaultValue,
        DefaultValue,
        HostDefaultValue,

        /// <summary>
        /// This attribute is associated with ValueItem (Variable, CommArgument, etc),
        /// ValueArray element DD items.  It can be included in a DD Source.
        /// It is mandatory in a DD Source.
        /// </summary>
        Validity,

        /// <summary>
        /// This attribute is associated with Array items.  It is mandatory in a DD Source.
        /// </summary>
        NumberOfElements,

        /// <summary>
        /// This attribute is associated with List items.  It is mandatory in a DD Source.
        /// </summary>
        Count,

        /// <summary>
        /// This attribute is associated with ValueItem DD items.  It is optional in a
        /// DD Source.
        /// </summary>
        Handling,

        /// <summary>
        /// This attribute is associated with ValueArray DD items.  It is optional in a
        /// DD Source.
        /// </summary>
        IndexedItemId,

        /// <summary>
        /// This attribute is associated with List items.  It is optional in a DD Source.
        /// </summary>
        Capacity,

        /// <summary>
        /// This attribute is associated with Menu DD items.  It is optional in a DD
        /// Source.
        /// </summary>
        MenuStyle,

        /// <summary>
        /// This attribute is associated with Variable DD items.  It is optional in a
        /// DD Source.
        /// </summary>
        Class,

        /// <summary>
        /// This attribute is associated with value attributes that have constant values
        /// (e.g., defined in DD Source only).
        /// </summary>
        ConstantUnits,

        /// <summary>
        /// This attribute is associated with ValueItem and ValueArray DD items.  It is
        /// optional in a DD Source.
        /// </summary>
        Units,

        /// <summary>
        /// This attribute is associated with variables that are scalar or arrays.  It is
        /// mandatory in a DD Source.
        /// </summary>
        MinMaxValues,

        /// <summary>
        /// This attribute is associated with ValueItem and ValueArray DD items.  It is
        /// mandatory in a DD Source.
        /// </summary>
        DisplayFormat,

        /// <summary>
        /// This attribute is associated with ValueItem and ValueArray DD items.  It is
        /// optional in a DD Source.
        /// </summary>
        EditFormat,
        /// <summary>
        /// The order matters: these members are numbered by position. Adding one between existing
        /// members renumbers everything after it.
        /// </summary>
        EnumeratedItem,
        EnumeratedItemSet,
        BitEnumeratedItemSet,
        BitEnumeratedItem,
        IndexedItemType,
        IndexedReferenceArrayDescriptionSet,

        /// <summary>
        /// This attribute is used with waveforms to define the scaling of time of X coordinate.
        /// It is optional in a DD Source.
        /// </summary>
        TimeScale,
        /// <summary>
        /// This member has no explicit value, so its number depends on the count of all members
        /// before it.
        /// </summary>
        TimeFormat,

        /// <summary>
        /// This attribute is associated with images (e.g., inline, link).  It is mandatory
        /// in a DD Source.
        /// </summary>
        Height,
        /// <summary>
        /// Width, ImagePath and ImageData take consecutive values directly after Height.
        /// </summary>
        Width,
        ImagePath,
        ImageData,

        /// <summary>
        /// This attribute is associated with Waveform, Chart, and etc.
        /// </summary>
        ChartType,

        /// <summary>
        /// This attribute is associated with Chart.  It is optional in a DD
        /// Source.
        /// </summary>
        Length,
        /// <summary>
        /// This member has no explicit value, so its number follows directly from Length.
        /// </summary>
        CycleTime,

        /// <summary>
        /// This attribute is associated with the Curve part of the DD Item.
        /// </summary>
        LineType,

        /// <summary>
        /// This attribute is associated with the Waveform and Curve part of the Chart.
        /// </summary>
        LineColor,

        /// <summary>
        /// These members are numbered by position, like the rest of the enum.
        /// </summary>
        Emphasis,
        Orientation,
        WaveFormType,

        /// <summary>
        /// This attribute is associated with Waveform.  It is mandatory in a DD
        /// Source.
        /// </summary>
        NumberOfPoints,
        /// <summary>
        /// XInitial and XIncrement take the values directly after NumberOfPoints.
        /// </summary>
        XInitial,
        XIncrement,

        /// <summary>
        /// This attribute is associated with Grid and Axis DD item type.  It is
        /// mandatory in a DD Source.
        /// </summary>
        MinValue,
        /// <summary>
        /// This attribute is associated with Grid and Axis DD item type.  It is
        /// mandatory in a DD Source.
        /// </summary>
        MaxValue,

        /// <summary>
        /// This attribute is associated with Axis DD item type.  It is mandatory
        /// in a DD Source.
        /// </summary>
        Scaling,

        /// <summary>
        /// This attribute is associated with Axis DD item type.  It is mandatory
        /// in a DD Source.
        /// </summary>
        Definition,
        /// <summary>
        /// ViewMin and ViewMax are separate members from MinValue and MaxValue, so each pair is
        /// requested on its own.
        /// </summary>
        ViewMin,
        ViewMax,

        /// <summary>
        /// This attribute is associated with List DD item type.  It is mandatory
        /// in a DD Source.
        /// </summary>
        First,
        /// <summary>
        /// New attributes are safest appended after IndexedItemName, which is the only place where
        /// existing numbers stay unchanged.
        /// </summary>
        Last,
        DynamicCount,
        ItemId,
        Uuid,
        Visibility,
        Access,
        ValueRank,
        ArrayDimensions,
        /// <summary>
        /// This is separate from MinMaxValues, so scaled and unscaled limits are requested as
        /// distinct attributes.
        /// </summary>
        UnscaledMinMaxValues,
        DataType,
        ChildPrefix,
        SymbolName,
        Description,
        /// <summary>
        /// This is the last member, so it has the highest implicit value.
        /// </summary>
        IndexedItemName,
        AccessorInformation,
        ArrayElementType,
        ArrayElements,
        ArrayNames,
        Autocollect,
        BitMask,
        BitValue,
        Block,
        Child,
        ChildCount,
        Complex,
        ConditionalType,
        DDLLineType,
        DdItemReferenceIdentifier,
        Decimal,
        EditDisplay,
        ElementCount,
        EnumValue,
        Escape,
        HandlingActions,
        Index,
        IndexItemArray,
        InitializedValueArray,
        InitializedValueNull,
        Limits,
        NumberOfValues,
        ObjectIndex,
        ObjectReference,
        Offset,
        Options,
        PostEditAction,
        PostEditActionCount,
        PostReadAction,
        PostReadActionCount,
        PreEditAction,
        PreEditActionCount,
        ReadHandling,
        ReferenceArrayElement,
        RefreshActions,
        RefreshItems,
        RefreshRelationCount,
        RelationRefreshlist,
        ResponseCodes,
        SelectValue,
        SelectVariable,
        Selection,
        StoreSize,
        Tag,
        TransferCurve,
        TransferValues,
        Type,
        Value,
        ValueArray,
        WriteAsOne,
        WriteHandling,
        AxisMinMaxLimitedValues,
        CollectionMinMaxValues,
        AuditTrailFlagKey,
        ClassKey,
        CollectAverageValueKey,
        CollectFirstValueKey,
        CollectMaxValueKey,
        CollectMinValueKey,
        CompletionStatus,
        ConstantUnitKey,
        DATE_FORMAT,
        DateFormatKey,
        DateSetTypeKey,
        DateStyle,
        Debug,
        Dependencies,
        DisplayValueKey,
        EVENT_OBJECT,
        EmphasisedKey,
        FormatKey,
        GRAPH_ANNOTATION,
        IndicatorsKey,
        InitialMaxValueKey,
        InitialMinValueKey,
        ItemsKey,
        LOCKED,
        LabelKey,
        LiveMenuKey,
        LocalOrNonLocal,
        LowPercentRangeAndScalingKey,
        LowerBoundKey,
        MaxValueKey,
        MemberId,
        NUMBER_FORMAT,
        NumberOfSamplesKey,
        OptionFilterKey,
        POST_FUNCTIONS,
        PROCESSVAR_DATAINDEX,
        PercentRangeUnitKey,
        PlotTypeKey,
        ReadTimeoutKey,
        Relations,
        STRING_ENCODING_FORMAT,
        ScalingFactorKey,
        ScanRateKey,
        SourceOptionsKey,
        TIME_LENGTH,
        TIME_VALUE_ARRAY,
        TimeFormatKey,
        TimeScaleKey,
        TimeSetTypeKey,
        TimeValue,
        TitleKey,
        UNIT_RELATION,
        UpperBoundKey,
        VariableName,
        VectorKey,
        VerticalZoomKey,
        Wrapper,
        WriteTimeoutKey,
        Xref,
        ModelName,

        // Other spellings of the members above.
        ValueType = ArrayElementType,
        RESPONSE_CODES = ResponseCodes,
        MASK = BitMask,
        EDIT_DISPLAY = EditDisplay,
        OFFSET_VALUES = Offset,
    }
}
