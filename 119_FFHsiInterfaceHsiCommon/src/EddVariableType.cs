/*
 * EDD variable type codes stored as int and numbered from 1, so an uninitialized value (0) matches
 * none of the named members.
 */
namespace FFHsiInterface.Hsi.Common {
    public enum EddVariableType : int {
        Boolean = 1,
        Double = 2,
        Float = 3,
        Integer = 4,
        UnsignedInteger = 5,
        Date = 6,
        DateAndTime = 7,
        Duration = 8,
        Time = 9,
        TimeValue = 10,
        BitEnumerated = 11,
        Enumerated = 12,
        Ascii = 13,
        Bitstring = 14,
        Euc = 15,
        Octet = 16,
        PackedAscii = 17,
        Password = 18,
        Visible = 19
    }
}
