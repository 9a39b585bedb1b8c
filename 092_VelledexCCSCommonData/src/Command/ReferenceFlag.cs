/*
 * Bit flags for command references; Unset and NotDefined are both 0.
 */
using System;

namespace Velledex.CCS.Common.Data.Command
{
    [Flags]
    public enum ReferenceFlag
    {
        NotDefined = 0,
        Info = 1 << 0,
        Index = 1 << 1,
        /// <summary>
        /// WidthPresent is bit 15, 0x8000, well above the other flags in bits 0 to 4.
        /// </summary>
        WidthPresent = 1 << 15,
        Start = 1 << 2,
        EndOfMessage = 1 << 3,
        Ignore = 1 << 4,

        // Other spellings of the members above.
        Unset = NotDefined,
    }
}
