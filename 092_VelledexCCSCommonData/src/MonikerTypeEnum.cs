namespace Velledex.CCS.Common.Data
{
    /// <summary>
    /// Explicit numbers keep values stable; zero is the invalid type, so an unset value reads as
    /// invalid.
    /// </summary>
    public enum MonikerTypeEnum
    {
        InvalidType = 0,
        SimpleVariable = 1, // a variable that's not in an item array or a record
        BitVariable = 2,
        ElementOfValueArray = 3,
        MemberOfRecord = 4,
        ItemArray = 5,
        MemberOfMungedRecord = 6,

        // Other spellings of the members above.
        None = InvalidType,
        SimplyVariable = SimpleVariable,
    }
}
