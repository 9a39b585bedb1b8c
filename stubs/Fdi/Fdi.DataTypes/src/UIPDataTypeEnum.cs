// Stand-in for Fdi.DataTypes.UIPDataTypeEnum (FDI host libraries): the numeric type codes a UIP
// reads for a variable's type.
namespace Fdi.DataTypes
{
    public enum UIPDataTypeEnum : uint
    {
        Unknown = 0,
        Integer,
        Unsigned,
        Float,
        Double,
        Enumerated,
        BitEnumerated,
        Index,
        Ascii,
        PackedAscii,
        Password,
        BitString,
        Date,
        Time,
        TimeValue,
        DateAndTime,
        Duration,
        Euc,
        OctetString,
        VisibleString,
        Boolean,
    }
}
