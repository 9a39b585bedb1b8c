/*
 * Defines a 64-bit enum whose members can be combined with bitwise OR.
 */
using System.IO.Ports;
using Velledex.CdbServices.CdbHrdwInterfaces;
using Velledex.CdbServices.LibSystemMxInterfaces;
using Velledex.CdbServices.SerialCommInterfaces;
using Velledex.Orthrus.Logger;

namespace Velledex.CdbServices.CdbHrdwImplementation
{
    /// <summary>
    /// NO_BITS is zero; the other members are POS and NEG pairs, each on its own bit from 0 through
    /// 9.
    /// </summary>
    public enum ETermSel : ulong
    {
        NO_BITS = 0,
        VF_POS = 0x00000001,
        VF_NEG = 0x00000002,
        F_POS = 0x00000004,
        F_NEG = 0x00000008,
        VH_POS = 0x00000010,
        VH_NEG = 0x00000020,
        H_POS = 0x00000040,
        H_NEG = 0x00000080,
        A_POS = 0x00000100,
        A_NEG = 0x00000200,
    }
}
