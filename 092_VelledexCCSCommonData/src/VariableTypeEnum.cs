using System;
using System.Text;

namespace Velledex.CCS.Common.Data
{
    /// <summary>
    /// Undefined is last, so default(VariableTypeEnum) is Float rather than Undefined; check for
    /// Undefined explicitly where a type may be missing.
    /// </summary>
    public enum VariableTypeEnum
    {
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
        Last_type,
        Max_type,
        VarString,
        EditUnit,
        Signed,

        // Other spellings of the members above.
        VARIABLE_TYPE_BITSTRING = BitString,
        VARIABLE_TYPE_DATE_AND_TIME = DateTime,
        VARIABLE_TYPE_ENUMERATED = Enumerated,
        VARIABLE_TYPE_FLOAT = Float,
        VARIABLE_TYPE_HART_DATE = Date,
        VARIABLE_TYPE_INTEGER = Integer,
        VARIABLE_TYPE_OCTETSTRING = Octet,
        VARIABLE_TYPE_TIME = Time,
        VARIABLE_TYPE_TIME_VALUE = TimeValue,
        VARIABLE_TYPE_UNSIGNED = UnsignedInteger,
        Unsigned = UnsignedInteger,
        Enum = Enumerated,
        Packed = PackedAscii,
        Const = ConstantInteger,
        No_type = Undefined,
        None = Undefined,
        Bitstring = BitString,
        Time_Value = TimeValue,
        BitEnum = BitEnumerated,
        Date_And_Time = DateTime,
    }
}
