/*
 * Numbers each EDD variable type with a one-byte code, running consecutively from 0x01 for Boolean
 * to 0x13 for Visible.
 */
using System;

// ReSharper disable once CheckNamespace
namespace Velledex.CCS.Communication.Hsi.GenericHsiInterface.Hsi.Common
{
    /// <summary>
    /// No member has the value 0, so default(EddVariableType) or an unset field of this type names
    /// no member.
    /// </summary>
    public enum EddVariableType
    {
        Boolean = 0x01,

        Double = 0x02,

        Float = 0x03,

        Integer = 0x04,

        UnsignedInteger = 0x05,

        Date = 0x06,
        DateAndTime = 0x07,
        Duration = 0x08,
        Time = 0x09,
        TimeValue = 0x0A,

        BitEnumerated = 0x0B,

        Enumerated = 0x0C,

        Ascii = 0x0D,

        Bitstring = 0x0E,

        Euc = 0x0F,

        Octet = 0x10,

        PackedAscii = 0x11,

        Password = 0x12,

        Visible = 0x13
    }
}
