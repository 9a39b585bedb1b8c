/*
 * Pairs a self pointer with a pointer named for reading the argument type.
 */
using System;

namespace Velledex.CCS.Configuration.EddWrapper.Interop
{
    public unsafe struct WrapperValueArgumentInterop
    {
        public IntPtr self;
        public IntPtr GetArgumentType;
    }
}
