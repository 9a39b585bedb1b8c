/*
 * Bit flags for attribute handling, one bit each for Read, Write, RevertBy and Show; ReadWrite
 * sets both Read and Write, giving 3.
 */
using System;

namespace Velledex.CCS.Common.Data
{
    [Flags]
    public enum AttributeHandlingEnum
    {
        NotDefined = 0,
        Read = 1 << 0,
        Write = 1 << 1,
        RevertBy = 1 << 2,
        Show = 1 << 3,

        // Other spellings of the members above.
        ReadWrite = Read | Write,
        read_write = ReadWrite,
    }
}
