// Stand-in for Fdi.DataTypes.DataType (FDI host libraries): the kind of a value the FDI device
// access hands over, with the kinds the project's code names.
namespace Fdi.DataTypes
{
    public enum DataType
    {
        Array,
        Date,
        DateTime,
        EnumeratedList,
        EUInfo,
        Float,
        Index,
        Null,
        Boolean,
        Byte,
        Int,
        UInt,
        Long,
        ULong,
        Double,
        String,
        ByteString,
        Range,
        SByte,
        Short,
        UShort,
        TimeSpan,
        Binary,
        LocalizedText,
        AccessRights,
    }
}
