// Stand-in for Fdi.DeviceAccess.AttributeType (FDI host libraries): the attribute of a node an
// FDI read, write or subscription addresses, with the names the project's code uses.
namespace Fdi.DeviceAccess
{
    public enum AttributeType
    {
        None,
        Value,
        LocalValue,
        Name,
        Label,
        Help,
        Units,
        Handling,
        Validity,
        VariableType,
        ValueRank,
        ArrayDimensions,
        ScalingFactor,
        ListOfRanges,
        EnumeratedItemSet,
        EnumeratedItemValue,
        BitEnumeratedItemSet,
        INPUT,
        TEXT,
        READ_ONLY,
        FDI_ATTRIBUTE_AS_CONTROL,
        READ_AND_WRITE_NOT_IN_OPERATE,
    }
}
