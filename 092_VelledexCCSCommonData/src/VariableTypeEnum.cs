/*
 * Variable data types numbered by position from Float at 0 to UnsignedLong at 42, so inserting a
 * member renumbers every member after it.
 */
using System;
using System.Text;

namespace Velledex.CCS.Common.Data
{
    public enum VariableTypeEnum
    {
        /// <summary>
        /// Float is 0, so a default-initialized VariableTypeEnum reads as Float, not Undefined,
        /// which is 22.
        /// </summary>
        Float,
        Double,
        Integer,
        UnsignedInteger,
        Index,
        Octet,
        BitString,
        Enumerated,
        BitEnumerated,
        Bit,
        PackedAscii,
        Ascii,
        Password,
        Euc,
        Visible,
        Date,
        DateTime,
        Time,
        Duration,
        TimeValue,
        ConstantInteger,
        Boolean,
        Undefined,
        F_Single,
        CustomInteger,
        CustomUnsigned,
        Data,
        Object,
        /// <summary>
        /// Last_type is 28 and Max_type is 29; the members after them take 30 to 42.
        /// </summary>
        Last_type,
        Max_type,
        VarString,
        EditUnit,
        Signed,
        TimeValueWithSeconds,
        ByteString,
        DdStructure,
        Backus1_0,
        Edd3_0,
        UserDefinedType,
        HartDate,
        TimeValueFormat,
        Decimal,
        UnsignedLong,
    }
}
