namespace Velledex.CCS.Common.Actions
{
    /// <summary>
    /// Enenumeration of value type for an input request.
    /// </summary>
    public enum InputRequestValueType
    {
        /// <summary>
        /// Value Type Int Type.
        /// </summary>
        ValueTypeInteger,

        /// <summary>
        /// Value Type Unsigned Type.
        /// </summary>
        ValueTypeUnsigned,

        /// <summary>
        /// Value Type Float Data Type.
        /// </summary>
        ValueTypeFloat,

        /// <summary>
        /// Value Type String Type.
        /// </summary>
        ValueTypeString,
        DateType,
        EnumeratorListType,
        TimeType,

        // Other spellings of the members above.
        StringType = ValueTypeString,
    }
}
