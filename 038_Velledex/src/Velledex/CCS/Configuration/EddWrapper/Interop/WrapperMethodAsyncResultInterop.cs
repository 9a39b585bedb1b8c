/*
 * Groups untyped pointers, one named after each IWrapperMethodAsynchResult operation, plus a self
 * pointer.
 */
using System;

namespace Velledex.CCS.Configuration.EddWrapper.Interop
{
    public unsafe struct WrapperMethodAsyncResultInterop
    {
        public IntPtr self;
        public IntPtr GetEndResult;
        public IntPtr GetAsyncState;
        public IntPtr GetActionValue;
        public IntPtr SetActionValue;
        public IntPtr HasActionValue;
    }
}
