namespace Velledex.CCS.Configuration.EddWrapper.Interop
{
    /// <summary>
    /// Different variable types.
    /// </summary>
    public enum WrapperVariableType
    {
        // ReSharper disable once InconsistentNaming
        /// <summary>
        /// Undefined type.
        /// </summary>
        WRAPPER_DDS_TYPE_UNUSED,

        /// <summary>
        /// Integer type.
        /// </summary>
        WRAPPER_INTEGER = 2,

        /// <summary>
        /// Unsigned integer type.
        /// </summary>
        WRAPPER_UNSIGNED,

        /// <summary>
        /// Float type.
        /// </summary>
        WRAPPER_FLOAT,

        /// <summary>
        /// Double type.
        /// </summary>
        WRAPPER_DOUBLE,

        /// <summary>
        /// Enumerated type.
        /// </summary>
        WRAPPER_ENUMERATED,

        /// <summary>
        /// Bit-enumerated type.
        /// </summary>
        WRAPPER_BIT_ENUMERATED,

        /// <summary>
        /// Index type.
        /// </summary>
        WRAPPER_INDEX,

        /// <summary>
        /// ASCII type.
        /// </summary>
        WRAPPER_ASCII,

        /// <summary>
        /// PackedASCII type.
        /// </summary>
        WRAPPER_PACKED_ASCII,

        /// <summary>
        /// Password type.
        /// </summary>
        WRAPPER_PASSWORD,

        /// <summary>
        /// Bitstring type.
        /// </summary>
        WRAPPER_BITSTRING,

        /// <summary>
        /// EDD Date type.
        /// </summary>
        WRAPPER_EDD_DATE,

        /// <summary>
        /// Time type.
        /// </summary>
        WRAPPER_TIME,

        /// <summary>
        /// Combination of Date & Time type.
        /// </summary>
        WRAPPER_DATE_AND_TIME,

        /// <summary>
        /// Duration type.
        /// </summary>
        WRAPPER_DURATION,

        /// <summary>
        /// EUC type.
        /// </summary>
        WRAPPER_EUC,

        /// <summary>
        /// OctetString type.
        /// </summary>
        WRAPPER_OCTETSTRING,

        /// <summary>
        /// VisibleString type.
        /// </summary>
        WRAPPER_VISIBLESTRING,

        /// <summary>
        /// TIME VALUE
        /// </summary>
        WRAPPER_TIME_VALUE,

        /// <summary>
        /// Implicit value follows WRAPPER_TIME_VALUE; adding, removing or reordering any member
        /// above shifts this and WRAPPER_BOOLEAN, breaking agreement with native codes.
        /// </summary>
        WRAPPER_OBJECT_REFERENCE,

        /// <summary>
        /// Boolean type.
        /// </summary>
        WRAPPER_BOOLEAN,
        WrapperBuiltinVariableIsList,
        WrapperBuiltinVariableIsPercent,

        // Other spellings of the members above.
        WrapperBuiltinVariableIsDate = WRAPPER_EDD_DATE,
        WrapperBuiltinVariableIsString = WRAPPER_ASCII,
        WrapperBuiltinVariableIsBitString = WRAPPER_BITSTRING,
        WrapperBuiltinVariableIsDouble = WRAPPER_DOUBLE,
        WrapperBuiltinVariableIsInteger = WRAPPER_INTEGER,
        WrapperBuiltinVariableIsUnsigned = WRAPPER_UNSIGNED,
        WrapperBuiltinVariableIsTime = WRAPPER_TIME,
        WrapperBuiltinVariableIsTimeValue = WRAPPER_TIME_VALUE,
        WrapperBuiltinVariableIsDateTime = WRAPPER_DATE_AND_TIME,
    }
}
